/*
 * Drives the frame's write command into the DTM and checks the per-item answer lines it prints
 * (id, quality, then value or error text). It then reads the values back through DeviceGD88FrameUi
 * under their DPI names. xUnit runs the constructor once per test, so each test starts from a
 * fresh frame.
 */
using System.IO;
using System.Linq;
using DeviceGD88Series.UI;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Log;
using uDTM.DataTypes;
using Xunit;

namespace DeviceGD88Series.Tests
{
    public class WriteJobTests
    {
        private readonly StringWriter _Output = new StringWriter();
        private readonly FdtFrame.FdtFrame _Frame;

        public WriteJobTests()
        {
            _Frame = new FdtFrame.FdtFrame(new StringReader(string.Empty), _Output);
            _Frame.Start(UserLevel.Maintenance);
        }

        [Fact]
        public void Write_StringNumberAndEnumeration_AnswersGood_AndReadsBack()
        {
            // One command carries three id, type and value triples. Each item gets its own answer
            // line in the same order.
            _Frame.Execute("write Model String TELRANOR-K88 Damping Float 3.5 PressureUnit ENUMERATOR 2");

            Assert.Contains("  Model ValidAndOK TELRANOR-K88\n  Damping ValidAndOK 3.5\n  PressureUnit ValidAndOK 2\n", _Output.ToString().Replace("\r", ""));
            DpiList<ReadResult> readResults;
            new DeviceGD88FrameUi(_Frame.Dtm, new Logger("Tests", Path.GetTempPath())).Read(new OperationContext(),
                new DpiList<ReadSpecifier> { new ReadSpecifier("Model_data"), new ReadSpecifier("Damping_value"), new ReadSpecifier("PV_unit") }, out readResults);
            // The read-back values come in DPI types, not the written text: Model as a string,
            // Damping as a float 3.5, and the ENUMERATOR index 2 as the byte 2.
            Assert.Equal(new object[] { "TELRANOR-K88", 3.5f, (byte)2 }, readResults.Select(R => R.GetValue()));
        }

        [Fact]
        public void Write_UnparsableValueGivesErrorItem_UnexportedIdGivesItemNotFound()
        {
            _Frame.Execute("write Damping Float abc");
            _Frame.Execute("write Model String TELRANOR-K88 Serial String 42");

            // "abc" cannot be turned into a Float, so Damping is answered with the
            // communication-error quality and the device's Bad status message instead of a value.
            Assert.Contains("  Damping ValueNotValidAndGeneralCommunicationError Device return statusCode Bad, Message No value to write to Damping_value", _Output.ToString());
            // Model is still written, and the unknown Serial id is answered Bad with "Item not
            // found". EndsWith after Trim also shows that Serial's line is the last output.
            Assert.EndsWith("  Model ValidAndOK TELRANOR-K88\n  Serial Bad Item not found", _Output.ToString().Replace("\r", "").Trim());
        }
    }
}
