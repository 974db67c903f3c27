/*
 * Exercises DeviceGD88FrameUi's services to the device against a real DTM and frame: dialogs,
 * progress, method and popup launching, audit trail and user level, plus the DTM forwarding its
 * events to an open UI. Each frame reads its scripted answers from a StringReader and writes to
 * the shared _Output, which the tests search. The class implements IUDtmBOConnector so it can hand
 * itself to OnActiveXInit. _Events therefore collects both DTM events and the ShowMethod and
 * ShowPopup calls of the launch test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DeviceGD88Series.DTMBO;
using DeviceGD88Series.UI;
using Jigfdt.Fdt100;
using uDPI.DataTypes;
using uDPI.Log;
using uDTM.Core;
using uDTM.DataTypes;
using Xunit;
using MessageBoxResult = uDPI.Common.MessageBoxResult;

namespace DeviceGD88Series.Tests
{
    public class FrameServicesTests : IUDtmBOConnector
    {
        private readonly StringWriter _Output = new StringWriter();
        private readonly ILogger _Log = new Logger("Tests", Path.GetTempPath());
        private readonly List<string> _Events = new List<string>();

        /// <summary>
        /// Each input line is one answer the frame reads when asked. Users default to Maintenance
        /// unless a test passes another level.
        /// </summary>
        private FdtFrame.FdtFrame CreateFrame(string input, UserLevel userLevel = UserLevel.Maintenance)
        {
            FdtFrame.FdtFrame frame = new FdtFrame.FdtFrame(new StringReader(input), _Output);
            frame.Start(userLevel);
            return frame;
        }

        /// <summary>
        /// Records "type arg"; for an empty argument this keeps a trailing space, as in
        /// "UploadStarted ".
        /// </summary>
        public bool NotifyDtmEvent(EventTypes eventType, string eventArg)
        {
            _Events.Add(eventType + " " + eventArg);
            return true;
        }

        [Fact]
        public void Dialog_ReturnsAnswerTypedOnFrame()
        {
            // Two scripted answers for two dialogs, taken in order. The second is lower case, yet
            // the test still expects No.
            DeviceGD88FrameUi frameUi = new DeviceGD88FrameUi(CreateFrame("Yes\nno\n").Dtm, _Log);

            Assert.Equal(MessageBoxResult.Yes, frameUi.ShowMessageBox("Write the setup?", "GD88", uDPI.Common.MessageButtons.YesNo));
            Assert.Equal(MessageBoxResult.No, frameUi.ShowMessageBox("Reset?"));
            // Removing carriage returns lets this match the same text whatever NewLine the
            // platform writes.
            Assert.Contains("dialog: GD88\n  Write the setup?\n  buttons: YesNo", _Output.ToString().Replace("\r", ""));
        }

        [Fact]
        public void Progress_OfAnotherTransactionIsNotShown()
        {
            DeviceGD88FrameUi frameUi = new DeviceGD88FrameUi(CreateFrame(string.Empty).Dtm, _Log);

            // ShowProgress prints 0% with its title and returns the transaction id. An update
            // carrying a fresh Guid must print nothing, and only the matching id shows 50%.
            Guid progressId = frameUi.ShowProgress("Writing", null);
            frameUi.UpdateProgress(new ProgressInfo { TransactionId = Guid.NewGuid(), PercentComplete = 30, Message = "other" });
            frameUi.UpdateProgress(new ProgressInfo { TransactionId = progressId, PercentComplete = 50, Message = "half" });

            Assert.Contains("progress: 0% Writing", _Output.ToString());
            Assert.Contains("progress: 50% half", _Output.ToString());
            Assert.DoesNotContain("other", _Output.ToString());
        }

        [Fact]
        public void LaunchMethod_RefusedBeforeEnvironment_LaunchPopupAllowed()
        {
            // The DTM has no environment yet, so the first LaunchMethod must give no event while
            // LaunchPopup already works. The expected list has a single "method Zero", which shows
            // the early call is dropped, not replayed after Environment.
            DeviceGD88Dtm dtm = new DeviceGD88Dtm();
            DeviceGD88FrameUi frameUi = new DeviceGD88FrameUi(dtm, _Log);
            frameUi.ShowMethod += name => _Events.Add("method " + name);
            frameUi.ShowPopup += name => _Events.Add("popup " + name);

            frameUi.LaunchMethod("Zero");
            frameUi.LaunchPopup("Info");
            dtm.Environment("GD88", new FdtFrame.FdtFrame(new StringReader(string.Empty), _Output));
            frameUi.LaunchMethod("Zero");
            frameUi.LaunchPopup("Info");

            Assert.Equal(new[] { "popup Info", "method Zero", "popup Info" }, _Events);
        }

        [Fact]
        public void AuditTrail_OfEachParameterChangeReachesFrame()
        {
            DeviceGD88FrameUi frameUi = new DeviceGD88FrameUi(CreateFrame(string.Empty).Dtm, _Log);

            // Two changes under one descriptor must give two separate audit trail entries. The
            // values are formatted plainly: 2f as "2", 3.5f as "3.5", byte 0 as "0".
            frameUi.NotifyAuditTrailEvents(new DpiList<AuditTrailNotification> { new ParameterChangeNotification {
                BeforeChange = new ReadResult { Name = "Damping_value", Value = 2f },
                AfterChange = new ReadResult { Name = "Damping_value", Value = 3.5f } }, new ParameterChangeNotification {
                BeforeChange = new ReadResult { Name = "PV_unit", Value = (byte)0 },
                AfterChange = new ReadResult { Name = "PV_unit", Value = (byte)1 } } }, "Setup changed", true);

            Assert.Contains("audit trail: Setup changed\n  Damping_value: Name: Damping_value & Value: 2 -> Name: Damping_value & Value: 3.5\n" +
                "audit trail: Setup changed\n  PV_unit: Name: PV_unit & Value: 0 -> Name: PV_unit & Value: 1", _Output.ToString().Replace("\r", ""));
        }

        [Theory]
        [InlineData(UserLevel.Observer, true)]
        [InlineData(UserLevel.Operator, false)]
        public void IsObserver_FollowsFrameUser(UserLevel userLevel, bool isObserver)
        {
            Assert.Equal(isObserver, new DeviceGD88FrameUi(CreateFrame(string.Empty, userLevel).Dtm, _Log).IsObserver());
        }

        [Fact]
        public void IsObserver_FalseBeforeFrameGivesUser()
        {
            // A DTM that was never given a frame has no user level, and the check must then answer
            // false rather than throw.
            Assert.False(new DeviceGD88FrameUi(new DeviceGD88Dtm(), _Log).IsObserver());
        }

        [Fact]
        public void DtmEvents_ReachOpenUi_UntilReleased()
        {
            FdtFrame.FdtFrame frame = CreateFrame(string.Empty);
            // The start values null and -1 let the asserts prove that OnActiveXInit really set
            // both ref arguments.
            IFdtContainer container = null;
            int mode = -1;

            Assert.Equal("BasicSetup", frame.Dtm.OnActiveXInit("1", "BasicSetup", this, ref container, ref mode));
            Assert.Same(frame, container);
            // The frame is not yet connected, so the UI starts in Offline mode.
            Assert.Equal((int)uDPI.Common.OperationMode.Offline, mode);
            frame.Execute("connect");
            frame.Execute("language 1031");
            frame.Execute("upload");
            frame.Dtm.OnActiveXRelease("1");
            frame.Execute("disconnect");

            // After OnActiveXRelease, the disconnect must not reach this connector, so no
            // "OnlineStateChanged False" appears.
            Assert.Equal(new[] { "OnlineStateChanged True", "LanguageChanged 1031", "UploadStarted ", "UploadFinished True" }, _Events);
        }
    }
}
