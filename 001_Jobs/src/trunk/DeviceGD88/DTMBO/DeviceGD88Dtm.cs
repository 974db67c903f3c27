/*
 * Connects an FDT frame to a GD88 series device through a server device and forwards frame and UI
 * requests to it. Environment must run first: it creates the logger, the job manager and the
 * device, and builds the item map. Until then, the requests that check for the device log an error
 * and return null or false. Connect, Disconnect and OnAbort only change the online flag, which
 * Upload and OnActiveXInit read. Open UIs register a BO connector in OnActiveXInit, and
 * NotifyDtmEvent sends every DTM event to each registered connector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DeviceGD88Series.DTMBO.Jobs;
using Jigfdt.Fdt100;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Device;
using uDPI.Log;
using uDTM.Common;
using uDTM.Common.JobManager;
using uDTM.Core;
using uDTM.DataTypes;
using uDTMBase.Common;

namespace DeviceGD88Series.DTMBO
{
    /// <summary>
    /// The DTM business object of the GD88 series devices, created by the FDT frame.
    /// </summary>
    public class DeviceGD88Dtm : IDtm, IUDtmUIConnector
    {
        #region Members
        private ILogger _Log = null;

        /// <summary>
        /// Runs the write jobs that WriteRequest starts and waits for.
        /// </summary>
        private IJobManager _JobManager = null;

        private IServerDevice _Device = null;

        /// <summary>
        /// Maps each variable's DtmItemId to its Name; variables with a null or empty DtmItemId are
        /// left out.
        /// </summary>
        private Dictionary<string, string> _ExportItemMap = null;

        private IFdtContainer _FdtContainer = null;

        private string _SystemTag = null;

        /// <summary>
        /// Set by Connect and cleared by Disconnect and OnAbort; it selects the UI's operation mode
        /// and gates Upload.
        /// </summary>
        private bool _IsConnected = false;

        /// <summary>
        /// Stays Uninitialized unless Environment creates the device; GetDtmInfo serializes this
        /// object in whatever state it is in.
        /// </summary>
        private DtmInfo _DtmInfo = new DtmInfo { Name = "DeviceGD88Series", LanguageID = 1033, StateMachine = DTMState.Uninitialized };

        /// <summary>
        /// Keyed by the UI's invokeId and locked on every access, because UIs open and close while
        /// events are sent out.
        /// </summary>
        private Dictionary<string, IUDtmBOConnector> _BOConnectors = new Dictionary<string, IUDtmBOConnector>();
        #endregion //Members

        #region IDtm

        /// <summary>
        /// Keeps the frame's container and creates the logger, the job manager and the server device of the package in the DTM's folder.
        /// </summary>
        public bool Environment(string systemTag, IFdtContainer container)
        {
            _SystemTag = systemTag;
            _FdtContainer = container;

            // Logs go to a DeviceGD88Series folder under the user's local application data.
            string logFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "DeviceGD88Series");
            _Log = new Logger("DTMBO", logFolder);
            _JobManager = new AsyncJobManager();

            // CodeBase is a URI, so it goes through Uri.LocalPath to get a file path before taking
            // the assembly's directory.
            string dtmFolder = Path.GetDirectoryName(new Uri(typeof(DeviceGD88Dtm).Assembly.CodeBase).LocalPath);
            _Device = DeviceFactory.CreateServerDevice(new AssemblyPackageInformation("DeviceGD88Series.Package", "1.0.0.0", "FA0B4E829BD7C69C", dtmFolder), _Log);
            if (_Device == null)
            {
                // The system tag, container, logger and job manager set above are kept, but the
                // state stays Uninitialized.
                _Log.Error("DeviceGD88Dtm::Environment: Failed to create the server device, devicefactory return null", LogType.Error);
                return false;
            }

            // ToDictionary throws if two variables share a DtmItemId. For example, a variable
            // named Temp with DtmItemId T1 gives the entry T1 → Temp.
            _ExportItemMap = _Device.FDADeviceConfiguration.Variables.Where(V => !string.IsNullOrEmpty(V.DtmItemId)).ToDictionary(V => V.DtmItemId, V => V.Name);
            _DtmInfo.Path = dtmFolder;
            _DtmInfo.StateMachine = DTMState.Ready;
            return true;
        }

        /// <summary>
        /// Keeps the user that the frame gives.
        /// </summary>
        public bool Config(string userInformation)
        {
            // If the text does not deserialize, false is returned and any user kept earlier stays
            // in place.
            UserInformation user = Serializer<UserInformation>.Deserialize(userInformation);
            if (user == null)
            {
                return false;
            }
            _DtmInfo.UserInfo = user;
            return true;
        }

        /// <summary>
        /// Switches the DTM and its open UI to another language.
        /// </summary>
        public bool SetLanguage(int languageId)
        {
            _DtmInfo.LanguageID = languageId;
            // Connectors receive the new id as a decimal string.
            NotifyDtmEvent(EventTypes.LanguageChanged, languageId.ToString());
            return true;
        }
        #endregion //IDtm

        #region Frame requests

        /// <summary>
        /// Writes the DTM items of the DtmItemList XML to the device; returns the answer DtmItemList XML, or null when the request fails.
        /// </summary>
        public string WriteRequest(string itemList)
        {
            DtmItemList writeRequests = Serializer<DtmItemList>.Deserialize(itemList);
            if (writeRequests == null || writeRequests.DtmItem == null || _Device == null)
            {
                _Log?.Error("DeviceGD88Dtm::WriteRequest: Invalid item list or DTM without environment", LogType.Error);
                return null;
            }

            // The job gets the item-id-to-name map built in Environment and the parsed request.
            JobWriteDeviceInstanceParameters job = new JobWriteDeviceInstanceParameters(_JobManager, _ExportItemMap, _Device, _Log, writeRequests);
            AsyncOperation<object> result = _JobManager.StartJob(job) as AsyncOperation<object>;
            // Blocks the calling thread until the job completes, so the frame gets its answer from
            // this call.
            result.AsyncWaitHandle.WaitOne();
            if (result.Error != null)
            {
                _Log.Error(string.Format("DeviceGD88Dtm::WriteRequest: Write job failed, {0}", result.Error.Message), LogType.Error);
                return null;
            }

            DtmItemList response = result.Result as DtmItemList;
            // A result that is not a DtmItemList also yields null, just as a failed job does.
            return response == null ? null : Serializer<DtmItemList>.Serialize(response);
        }

        /// <summary>
        /// Goes online with the device.
        /// </summary>
        public void Connect()
        {
            _IsConnected = true;
            // Connectors get "True" here and "False" from Disconnect.
            NotifyDtmEvent(EventTypes.OnlineStateChanged, bool.TrueString);
        }

        /// <summary>
        /// Goes offline.
        /// </summary>
        public void Disconnect()
        {
            _IsConnected = false;
            NotifyDtmEvent(EventTypes.OnlineStateChanged, bool.FalseString);
        }

        /// <summary>
        /// The frame reports that the link to the device is lost.
        /// </summary>
        public void OnAbort()
        {
            _IsConnected = false;
            // Unlike Disconnect, this sends OnlineProtocolDisconnect with "True" and not an
            // OnlineStateChanged event.
            NotifyDtmEvent(EventTypes.OnlineProtocolDisconnect, bool.TrueString);
        }

        /// <summary>
        /// Reads the device's variables.
        /// </summary>
        public bool Upload()
        {
            // Upload needs both Environment and Connect to have run.
            if (!_IsConnected || _Device == null)
            {
                _Log?.Error("DeviceGD88Dtm::Upload: Device is not connected", LogType.Error);
                return false;
            }

            NotifyDtmEvent(EventTypes.UploadStarted, string.Empty);
            DpiList<ReadSpecifier> itemsToRead = new DpiList<ReadSpecifier>();
            // One ReadSpecifier per configured variable, taken by name in configuration order.
            itemsToRead.AddRange(_Device.FDADeviceConfiguration.Variables.Select(V => new ReadSpecifier(V.Name)));
            // Starts false, so Upload reports false unless the callback has set the flag by the
            // time Read returns.
            bool uploaded = false;
            _Device.Read(new OperationContext { OperationMode = uDPI.Common.OperationMode.Normal }, itemsToRead, delegate (DpiList<ReadResult> readResults)
            {
                // TrueForAll is true on an empty list, so a device with no variables counts as
                // uploaded once the callback runs.
                uploaded = readResults.TrueForAll(R => !R.IsStatusBad());
                readResults.ForEach(R => _Log.Info(string.Format("DeviceGD88Dtm::Upload: {0} = {1}", R.Name, R.Value)));
            }, null, null);
            NotifyDtmEvent(EventTypes.UploadFinished, uploaded.ToString());
            return uploaded;
        }
        #endregion //Frame requests

        #region IUDtmUIConnector

        /// <summary>
        /// Keeps the BO connector of the opening UI, gives it the frame's container and the mode, and returns its menu.
        /// </summary>
        public string OnActiveXInit(string invokeId, string functionCall, IUDtmBOConnector boConnector, ref IFdtContainer container, ref int operationMode)
        {
            lock (_BOConnectors)
            {
                // The indexer replaces any connector already stored under the same invokeId and
                // does not throw.
                _BOConnectors[invokeId] = boConnector;
            }
            container = _FdtContainer;
            // The mode is Normal while connected and Offline otherwise, passed back as an int.
            operationMode = Convert.ToInt32(_IsConnected ? uDPI.Common.OperationMode.Normal : uDPI.Common.OperationMode.Offline);
            // The function call is returned unchanged as the menu.
            return functionCall;
        }

        public void OnActiveXRelease(string invokeId)
        {
            lock (_BOConnectors)
            {
                // Removing an unknown invokeId does nothing.
                _BOConnectors.Remove(invokeId);
            }
        }

        public string GetDtmInfo()
        {
            return Serializer<DtmInfo>.Serialize(_DtmInfo);
        }

        /// <summary>
        /// Asks the frame's dialog; returns the user's answer as the MessageBoxResult name.
        /// </summary>
        public string ShowUserDialog(string userMessage)
        {
            IFdtDialog dialog = _FdtContainer as IFdtDialog;
            MessageBoxResult answer;
            // Parsing ignores case, so "systemerror" matches too. A missing dialog interface or an
            // unrecognised answer falls back to SystemError.
            if (dialog == null || !Enum.TryParse(dialog.UserDialog(userMessage), true, out answer))
            {
                answer = MessageBoxResult.SystemError;
            }
            return answer.ToString();
        }

        /// <summary>
        /// If the container does not implement IDtmEvents, the progress call is skipped without
        /// error. The system tag identifies this DTM to the frame.
        /// </summary>
        public void DisplayProgressBar(short percent, string message, bool show)
        {
            (_FdtContainer as IDtmEvents)?.OnProgress(_SystemTag, percent, message, show);
        }

        /// <summary>
        /// Like DisplayProgressBar, this does nothing when the container lacks IDtmEvents.
        /// </summary>
        public void LogAuditTrailEvent(string auditTrail)
        {
            (_FdtContainer as IDtmEvents)?.OnAuditTrailEvent(_SystemTag, auditTrail);
        }

        public void Read(string context, string itemsToRead, ref string readResults)
        {
            OperationContext operationContext = Serializer<OperationContext>.Deserialize(context);
            DpiList<ReadSpecifier> items = Serializer<DpiList<ReadSpecifier>>.Deserialize(itemsToRead);
            if (operationContext == null || items == null || _Device == null)
            {
                _Log?.Error("DeviceGD88Dtm::Read: Invalid read request or DTM without environment", LogType.Error);
                // On invalid input the caller's readResults is left as it was.
                return;
            }
            string results = null;
            _Device.Read(operationContext, items, R => results = Serializer<DpiList<ReadResult>>.Serialize(R), null, null);
            // Overwrites the ref value even when no results were produced, in which case it
            // becomes null.
            readResults = results;
        }

        public void Write(string context, string itemsToWrite, ref string writeResults)
        {
            OperationContext operationContext = Serializer<OperationContext>.Deserialize(context);
            DpiList<WriteSpecifier> items = Serializer<DpiList<WriteSpecifier>>.Deserialize(itemsToWrite);
            if (operationContext == null || items == null || _Device == null)
            {
                _Log?.Error("DeviceGD88Dtm::Write: Invalid write request or DTM without environment", LogType.Error);
                // On invalid input the caller's writeResults is left unchanged, as in Read.
                return;
            }
            string results = null;
            _Device.Write(operationContext, items, R => results = Serializer<DpiList<WriteResult>>.Serialize(R), null, null);
            // Becomes null if the write callback has not run by the time Write returns.
            writeResults = results;
        }
        #endregion //IUDtmUIConnector

        #region Private Methods

        /// <summary>
        /// Tells the open UIs an event of the DTM.
        /// </summary>
        private void NotifyDtmEvent(EventTypes eventType, string eventArg)
        {
            List<IUDtmBOConnector> connectors;
            lock (_BOConnectors)
            {
                // The copy is taken under the lock so callbacks run outside it. A UI that opens or
                // closes during a callback therefore cannot change the collection being
                // enumerated.
                connectors = _BOConnectors.Values.ToList();
            }
            connectors.ForEach(C => C.NotifyDtmEvent(eventType, eventArg));
        }
        #endregion //Private Methods
    }
}
