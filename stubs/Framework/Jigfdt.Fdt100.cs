// Stand-in for the FDT 1.x interfaces of Jigfdt.Fdt100 between the frame application, the DTM and its ActiveX control:
// only the interfaces and members that the GD88 series DTM and the frame stand-in call, written from those calls.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// The frame application, as the DTM holds it.
    /// </summary>
    public interface IFdtContainer
    {
    }

    /// <summary>
    /// The frame's hosting of the DTM's ActiveX controls.
    /// </summary>
    public interface IFdtActiveX
    {
        bool CloseActiveXControlRequest(string invokeId);
    }

    /// <summary>
    /// The frame's dialog: shows an FDTUserMessage and gives the user's answer.
    /// </summary>
    public interface IFdtDialog
    {
        string UserDialog(string userMessage);
    }

    /// <summary>
    /// The frame's side of the DTM's events: progress and audit trail.
    /// </summary>
    public interface IDtmEvents
    {
        void OnProgress(string systemTag, short percent, string statusMessage, bool showProgress);

        void OnAuditTrailEvent(string systemTag, string auditTrail);
    }

    /// <summary>
    /// The DTM, as the frame creates it.
    /// </summary>
    public interface IDtm
    {
        bool Environment(string systemTag, IFdtContainer container);

        bool Config(string userInformation);

        bool SetLanguage(int languageId);
    }

    /// <summary>
    /// The DTM's ActiveX control, as the frame hosts it.
    /// </summary>
    public interface IDtmActiveXControl
    {
        bool Init(string invokeId, string functionCall, IDtm dtm);

        bool PrepareToRelease();
    }
}
