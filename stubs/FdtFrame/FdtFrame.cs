// Stand-in for the FDT frame application: creates the GD88 series DTM business object, gives it its environment and
// user, runs the commands given one per line on its input and shows what the DTM asks of the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DeviceGD88Series.DTMBO;
using DeviceGD88Series.UI;
using Jigfdt.Fdt100;
using uDPI.Common;
using uDTM.DataTypes;

namespace FdtFrame
{
    /// <summary>
    /// The frame: its commands and its services to the DTM.
    /// </summary>
    public class FdtFrame : IFdtContainer, IFdtActiveX, IFdtDialog, IDtmEvents
    {
        private readonly TextReader _Input;
        private readonly TextWriter _Output;
        private Form _Window;

        public FdtFrame(TextReader input, TextWriter output)
        {
            _Input = input;
            _Output = output;
        }

        public DeviceGD88Dtm Dtm { get; private set; }

        [STAThread]
        public static int Main(string[] args)
        {
            UserLevel userLevel = args.Length > 0 ? (UserLevel)Enum.Parse(typeof(UserLevel), args[0], true) : UserLevel.Maintenance;
            FdtFrame frame = new FdtFrame(Console.In, Console.Out);
            if (!frame.Start(userLevel))
            {
                return 1;
            }
            frame.Run();
            return 0;
        }

        /// <summary>
        /// Creates the DTM and gives it its environment and user.
        /// </summary>
        public bool Start(UserLevel userLevel)
        {
            Dtm = new DeviceGD88Dtm();
            UserInformation user = new UserInformation { FDTUserInformation = new FDTUserInformation { UserLevel = userLevel } };
            bool started = Dtm.Environment("GD88", this) && Dtm.Config(Serializer<UserInformation>.Serialize(user));
            _Output.WriteLine(started ? "DTM ready, user " + userLevel : "DTM failed to start");
            return started;
        }

        /// <summary>
        /// Runs the commands of the input until it ends.
        /// </summary>
        public void Run()
        {
            string line;
            while ((line = _Input.ReadLine()) != null)
            {
                Execute(line);
            }
        }

        public void Execute(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words.Length == 0 ? string.Empty : words[0])
            {
                case "":
                    break;
                case "write":
                    Write(words.Skip(1).ToArray());
                    break;
                case "connect":
                    Dtm.Connect();
                    _Output.WriteLine("connect: online");
                    break;
                case "disconnect":
                    Dtm.Disconnect();
                    _Output.WriteLine("disconnect: offline");
                    break;
                case "linklost":
                    Dtm.OnAbort();
                    _Output.WriteLine("linklost: device link lost");
                    break;
                case "upload":
                    _Output.WriteLine("upload: " + (Dtm.Upload() ? "done" : "failed"));
                    break;
                case "language":
                    int languageId;
                    _Output.WriteLine(words.Length == 2 && int.TryParse(words[1], out languageId) && Dtm.SetLanguage(languageId) ? "language: " + languageId : "usage: language <id>");
                    break;
                case "open":
                    Open(words.Length == 2 ? words[1] : "About");
                    break;
                default:
                    _Output.WriteLine("commands: write <id> <type> <value> ..., connect, disconnect, linklost, upload, language <id>, open <menu>");
                    break;
            }
        }

        #region Frame services

        public string UserDialog(string userMessage)
        {
            FDTUserMessage message = Serializer<FDTUserMessage>.Deserialize(userMessage);
            if (message == null)
            {
                return null;
            }
            _Output.WriteLine("dialog: " + message.Title);
            message.TextLine?.ForEach(T => _Output.WriteLine("  " + T.String));
            _Output.WriteLine("  buttons: " + message.MessageButtons);
            _Output.Write("answer: ");
            return _Input.ReadLine();
        }

        public void OnProgress(string systemTag, short percent, string statusMessage, bool showProgress)
        {
            _Output.WriteLine(string.Format("progress: {0}% {1}", percent, statusMessage));
        }

        public void OnAuditTrailEvent(string systemTag, string auditTrail)
        {
            AuditTrailEvent entry = Serializer<FdtAuditTrail>.Deserialize(auditTrail)?.AuditTrailEvent;
            if (entry == null)
            {
                return;
            }
            AuditTrailVariableEvent variable = entry.AuditTrailVariableEvent;
            _Output.WriteLine("audit trail: " + entry.Descriptor);
            if (variable != null)
            {
                _Output.WriteLine(string.Format("  {0}: {1} -> {2}", variable.Name, variable.ChangedFrom.AuditTrailVariable.Display, variable.ChangedTo.AuditTrailVariable.Display));
            }
            if (entry.AuditTrailFunctionEvent != null)
            {
                _Output.WriteLine("  " + entry.AuditTrailFunctionEvent.Display);
            }
        }

        public bool CloseActiveXControlRequest(string invokeId)
        {
            _Output.WriteLine("close: " + invokeId);
            _Window?.Close();
            return _Window != null;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Writes the items given as id, FDT data type and value, and prints the answer of each.
        /// </summary>
        private void Write(string[] words)
        {
            FdtDataType dataType = FdtDataType.String;
            if (words.Length == 0 || words.Length % 3 != 0 || Enumerable.Range(0, words.Length / 3).Any(I => !Enum.TryParse(words[I * 3 + 1], true, out dataType)))
            {
                _Output.WriteLine("usage: write <id> <" + string.Join("|", Enum.GetNames(typeof(FdtDataType))) + "> <value> ...");
                return;
            }
            DtmItemList request = new DtmItemList { DtmItem = new List<DtmItem>() };
            for (int i = 0; i < words.Length; i += 3)
            {
                request.DtmItem.Add(new DtmItem { Id = words[i], Variant = Variant.GetVariant((FdtDataType)Enum.Parse(typeof(FdtDataType), words[i + 1], true), words[i + 2]) });
            }

            DtmItemList response = Serializer<DtmItemList>.Deserialize(Dtm.WriteRequest(Serializer<DtmItemList>.Serialize(request)));
            if (response == null)
            {
                _Output.WriteLine("write: request refused");
                return;
            }
            foreach (DtmItem item in response.DtmItem)
            {
                Variant value = item.Variant;
                string text = string.IsNullOrEmpty(item.ErrorText) ? value?.StringData?.String ?? value?.NumberData?.Number ?? value?.EnumeratorVariable?.Variable?.EnumeratorEntry?.Index.ToString() : item.ErrorText;
                _Output.WriteLine(string.Format("  {0} {1} {2}", item.Id, item.Quality, text));
            }
        }

        /// <summary>
        /// Opens the DTM UI for the menu in a window; the ActiveX control needs WPF, so only on Windows.
        /// </summary>
        private void Open(string menu)
        {
            if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                _Output.WriteLine("open: the DTM UI needs WPF, which runs only on Windows");
                return;
            }
            ShowActiveXControl(menu);
        }

        private void ShowActiveXControl(string menu)
        {
            string invokeId = Guid.NewGuid().ToString();
            using (DeviceGD88ActivexControl control = new DeviceGD88ActivexControl { Dock = DockStyle.Fill })
            using (_Window = new Form { Text = menu, ClientSize = control.Size })
            {
                _Window.Controls.Add(control);
                if (control.Init(invokeId, menu, Dtm))
                {
                    _Output.WriteLine("open: " + menu);
                    _Window.ShowDialog();
                    control.PrepareToRelease();
                }
                else
                {
                    _Output.WriteLine("open: the DTM UI failed for the menu " + menu);
                }
            }
            _Window = null;
        }
        #endregion
    }
}
