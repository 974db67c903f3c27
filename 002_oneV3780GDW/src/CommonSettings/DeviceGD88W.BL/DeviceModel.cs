/*
 * Holds the model strings that the mediators compare Model_data values against.
 */
namespace DeviceGD88Series.BL
{
    internal class DeviceModel
    {
    public const string F88Model = "TELRANOR-F88";
    public const string K88Model = "TELRANOR-K88";
    }
}
