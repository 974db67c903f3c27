/*
 * Turns the device UI's requests into calls on the DTM frame connector. Dialogs, progress bars,
 * audit trail entries, method and popup overlays, and parameter reads and writes are serialized to
 * strings and passed to the connector given to the constructor; the string replies are then
 * deserialized or parsed back into typed results. The connector and logger are kept from
 * construction until Dispose clears them. The launch methods check a DTM state fetched fresh from
 * the connector, while the observer check uses the DtmInfo snapshot taken once in the constructor.
 * Progress calls share one transaction Guid, set by ShowProgress.
 */
using System;
using System.Collections.Generic;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Delegates;
using uDPI.Interfaces;
using uDPI.Log;
using uDTM.DataTypes;
using uDTM.Core;
using uDTMBase.Common;
namespace DeviceGD88Series.UI
{
    /// <summary>
    /// A class that implements the IFrameUi interfaces. It uses the callbacks being provided 
    /// while creating an instance of this class to provide functionalities needed by the individual device UI view.
    /// </summary>
    public class DeviceGD88FrameUi : IFrameUi
    {
        /// <summary>
        /// Constructor to create device frame UI
        /// </summary>
        /// <param name="uDtmUIConnector">IUDtmUIConnector object</param>
        /// <param name="logger">An object of log to log info, error and debug messages </param>
        public DeviceGD88FrameUi(IUDtmUIConnector uDtmUIConnector, ILogger logger)
        {
            _UDtmUIConnector = uDtmUIConnector;
            _Log = logger;
            // Without a connector no DtmInfo is fetched, so _DtmInfo stays null and IsObserver
            // will report false.
            if (this._UDtmUIConnector != null)
            {
                string strDtmInfo = this._UDtmUIConnector.GetDtmInfo();
                // A null info string ends construction early and leaves _DtmInfo null.
                if (strDtmInfo == null)
                {
                    _Log.Error("DeviceDtmGD88FrameUi:DtmInfo is null");
                    return;
                }
                // This snapshot is read only by IsObserver; LaunchMethod and LaunchPopup fetch
                // their own current copy.
                _DtmInfo = Serializer<DtmInfo>.Deserialize(strDtmInfo);
                if (_DtmInfo == null)
                {
                    _Log.Error("DeviceDtmGD88FrameUi:DtmInfo is null.Failed to get DTM State");
                }
            }
        }

        #region IFrameUICallbacks methods implementation
        /// <summary>
        /// A delegate to launch the popup view in the device DDU.
        /// <see cref="IFrameUi.ShowPopup"/>
        /// </summary>
        public event ShowPopupDelegate ShowPopup
        {
            // Subscribers are combined into the protected _ShowPopup delegate, which LaunchPopup
            // invokes and Dispose clears; derived classes can reach it directly.
            add { _ShowPopup += value; }
            remove { _ShowPopup -= value; }
        }

        /// <summary>
        /// A delegate to launch the method view in the device DDU.
        /// <see cref="IFrameUi.ShowMethod"/>
        /// </summary>
        public event ShowMethodDelegate ShowMethod
        {
            // Subscribers are combined into the protected _ShowMethod delegate, which LaunchMethod
            // invokes with the method name and Dispose clears.
            add { _ShowMethod += value; }
            remove { _ShowMethod -= value; }
        }

        /// <summary>
        /// Method to log audit trail events
        /// <see cref="IFrameUi.NotifyAuditTrailEvents(DpiList<AuditTrailNotification>, string, bool)"/>
        /// </summary>
        /// <param name="auditTrailNotifications">Collection containing list of audit trail notifications</param>
        /// <param name="additionalDescription">Any extra information that user wants to post with the audit trail notification</param>
        /// <param name="isOnlineNotification">Specifies whether the audit trail notification received is online or offline</param>       
        public void NotifyAuditTrailEvents(DpiList<AuditTrailNotification> auditTrailNotifications, string additionalDescription, bool isOnlineNotification)
        {
            // One container is reused for every notification, and its event is overwritten on each
            // pass, so each notification is converted and sent on its own rather than as a batch.
            // The list itself must not be null, because enumerating it would throw.
            FdtAuditTrail fdtAuditTrail = new FdtAuditTrail();

            foreach (AuditTrailNotification auditTrailNotification in auditTrailNotifications)
            {
                // Null entries are skipped without logging.
                if (auditTrailNotification != null)
                {
                    AuditTrailEvent auditTrailEvent = new AuditTrailEvent();
                    // The same additional description is attached to every event this call
                    // produces.
                    auditTrailEvent.Descriptor = additionalDescription;

                    AuditTrailVariableEvent auditTrailVariableEvent = null;
                    AuditTrailFunctionEvent auditTrailFunctionEvent = null;

                    // Parameter changes become variable events with before and after displays, and
                    // function notifications become function events. Any other notification type
                    // yields an event with neither part set, and that event is still sent.
                    if (auditTrailNotification is ParameterChangeNotification)
                    {
                        auditTrailVariableEvent = new AuditTrailVariableEvent();

                        // The as cast cannot fail after the is check, so the null test only guards
                        // the type pattern.
                        ParameterChangeNotification parameterChangeNotification = auditTrailNotification as ParameterChangeNotification;
                        if (parameterChangeNotification != null)
                        {
                            auditTrailVariableEvent.Name = parameterChangeNotification.BeforeChange.Name;

                            auditTrailVariableEvent.ChangedFrom = new ChangedFrom();
                            auditTrailVariableEvent.ChangedFrom.AuditTrailVariable = new AuditTrailVariable();

                            // The display pairs name and value. For example, a parameter named
                            // Level going from 3 to 5 gives "Name: Level & Value: 3" here and
                            // "Name: Level & Value: 5" on the changed-to side; a null value prints
                            // as empty text.
                            auditTrailVariableEvent.ChangedFrom.AuditTrailVariable.Display = string.Format("Name: {0} & Value: {1}",
                                                                                                parameterChangeNotification?.BeforeChange?.Name,
                                                                                                parameterChangeNotification?.BeforeChange?.Value);

                            auditTrailVariableEvent.ChangedTo = new ChangedTo();
                            auditTrailVariableEvent.ChangedTo.AuditTrailVariable = new AuditTrailVariable();

                            auditTrailVariableEvent.ChangedTo.AuditTrailVariable.Display = string.Format("Name: {0} & Value: {1}",
                                                                                                parameterChangeNotification?.AfterChange?.Name,
                                                                                                parameterChangeNotification?.AfterChange?.Value);
                        }
                        // The variable event is attached even when it was left empty, so a
                        // variable event always accompanies a parameter change.
                        auditTrailEvent.AuditTrailVariableEvent = auditTrailVariableEvent;
                    }
                    else if (auditTrailNotification is FunctionNotication)
                    {
                        auditTrailFunctionEvent = new AuditTrailFunctionEvent();

                        // A function notification that is neither a start nor an end keeps an
                        // event with no Display text.
                        if (auditTrailNotification is FunctionStartNotification)
                        {
                            FunctionStartNotification functionStartNotification = auditTrailNotification as FunctionStartNotification;
                            auditTrailFunctionEvent.Display = string.Format("Function Name: {0} & Descriptor: {1}", functionStartNotification?.Name, functionStartNotification?.Descriptor);
                        }
                        else if (auditTrailNotification is FunctionEndNotification)
                        {
                            FunctionEndNotification functionEndNotification = auditTrailNotification as FunctionEndNotification;
                            // End events add the execution result and failure info to the name and
                            // descriptor used for start events, each formatted through its
                            // ToString value.
                            auditTrailFunctionEvent.Display = string.Format("Function Name: {0} & Descriptor: {1} & Result {2} & FailureInfo {3}", functionEndNotification?.Name, functionEndNotification?.Descriptor, functionEndNotification?.ExecutionResult, functionEndNotification?.FailureInfo);
                        }

                        auditTrailEvent.AuditTrailFunctionEvent = auditTrailFunctionEvent;
                    }

                    fdtAuditTrail.AuditTrailEvent = auditTrailEvent;
                    // The container's string form is the text handed to the connector.
                    string strAuditTrailEvents = fdtAuditTrail.ToString();

                    // An empty string stops the whole loop, so notifications after this one are
                    // not logged.
                    if (string.IsNullOrEmpty(strAuditTrailEvents))
                    {
                        _Log.Error("DeviceDtmGD88FrameUi::NotifyAuditTrailEvents:Unable to invoke audit trail event, failed to serialize the fdtAuditTrailEvent");
                        return;
                    }
                    // Because of the null-conditional call, a notification is dropped without a
                    // message when there is no connector.
                    _UDtmUIConnector?.LogAuditTrailEvent(strAuditTrailEvents);
                }
            }
        }

        /// <summary>
        /// <see cref="IFrameUi.ShowMessageBox(string)"/>
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText)
        {
            // Builds an info-type, OK-only user message with no title. The later overloads add a
            // caption, then chosen buttons, then a chosen type, then a default result.
            FDTUserMessage messageBoxDetail = new FDTUserMessage();
            messageBoxDetail.TextLine = new List<TextLine> { new TextLine { String = messageBoxText } };
            messageBoxDetail.MessageButtons = uDTM.DataTypes.MessageButtons.OK;
            messageBoxDetail.MessageType = uDTM.DataTypes.MessageType.Info;
            messageBoxDetail.ResultStatus = ResultStatus.NoStatus;

            // Both a serialization failure and an empty reply from the host are reported as
            // SystemError.
            string strMessageBoxDetail = Serializer<FDTUserMessage>.Serialize(messageBoxDetail);

            if (string.IsNullOrEmpty(strMessageBoxDetail))
            {
                _Log.Error("DeviceDtmGD88FrameUi::ShowMessaageBox:Unable to show an user dialog, failed to serialize the fdtUserMessage");
                return uDPI.Common.MessageBoxResult.SystemError;
            }

            // The connector is called without a null check, so this overload must not be used
            // after Dispose has cleared it.
            string result = this._UDtmUIConnector.ShowUserDialog(strMessageBoxDetail);
            if (string.IsNullOrEmpty(result))
            {
                return uDPI.Common.MessageBoxResult.SystemError;
            }
            // Enum.Parse accepts a member name or a numeric string and is case-sensitive here. A
            // reply that is neither a number nor a member name throws ArgumentException instead of
            // returning a result.
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), result);
        }

        /// <summary>
        /// <see cref="IFrameUi.ShowMessageBox(string, string)"/>
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption)
        {
            FDTUserMessage messageBoxDetail = new FDTUserMessage();
            messageBoxDetail.Title = caption;
            messageBoxDetail.TextLine = new List<TextLine> { new TextLine { String = messageBoxText } };
            messageBoxDetail.MessageButtons = uDTM.DataTypes.MessageButtons.OK;
            messageBoxDetail.MessageType = uDTM.DataTypes.MessageType.Info;
            messageBoxDetail.ResultStatus = ResultStatus.NoStatus;

            string strMessageBoxDetail = Serializer<FDTUserMessage>.Serialize(messageBoxDetail);

            if (string.IsNullOrEmpty(strMessageBoxDetail))
            {
                _Log.Error("DeviceDtmGD88FrameUi::ShowMessaageBox:Unable to show an user dialog, failed to serialize the fdtUserMessage");
                return uDPI.Common.MessageBoxResult.SystemError;
            }

            string result = this._UDtmUIConnector.ShowUserDialog(strMessageBoxDetail);
            if (string.IsNullOrEmpty(result))
            {
                return uDPI.Common.MessageBoxResult.SystemError;
            }
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), result);
        }

        /// <summary>
        /// <see cref="IFrameUi.ShowMessageBox(string, string, MessageButtons)"/>
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, uDPI.Common.MessageButtons button)
        {
            FDTUserMessage messageBoxDetail = new FDTUserMessage();
            messageBoxDetail.Title = caption;
            messageBoxDetail.TextLine = new List<TextLine> { new TextLine { String = messageBoxText } };
            // The numeric cast keeps the underlying value, so the two MessageButtons enums must
            // number their members alike for the host to show the intended buttons.
            messageBoxDetail.MessageButtons = (uDTM.DataTypes.MessageButtons)button;
            messageBoxDetail.MessageType = uDTM.DataTypes.MessageType.Info;
            messageBoxDetail.ResultStatus = ResultStatus.NoStatus;

            string strMessageBoxDetail = Serializer<FDTUserMessage>.Serialize(messageBoxDetail);

            if (string.IsNullOrEmpty(strMessageBoxDetail))
            {
                _Log.Error("DeviceDtmGD88FrameUi::ShowMessaageBox:Unable to show an user dialog, failed to serialize the fdtUserMessage");
                return uDPI.Common.MessageBoxResult.SystemError;
            }

            string result = this._UDtmUIConnector.ShowUserDialog(strMessageBoxDetail);
            if (string.IsNullOrEmpty(result))
            {
                return uDPI.Common.MessageBoxResult.SystemError;
            }
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), result);
        }
        /// <summary>
        /// Adds a caller-chosen message type to the buttons overload. That type is cast numerically
        /// into the DTM enum, so the same numbering rule applies.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, uDPI.Common.MessageButtons button, uDPI.Common.MessageType messageType)
        {
            FDTUserMessage messageBoxDetail = new FDTUserMessage();
            messageBoxDetail.Title = caption;
            messageBoxDetail.TextLine = new List<TextLine> { new TextLine { String = messageBoxText } };
            messageBoxDetail.MessageButtons = (uDTM.DataTypes.MessageButtons)button;
            // As with the buttons, only the underlying number of the message type crosses over.
            messageBoxDetail.MessageType = (uDTM.DataTypes.MessageType)messageType;
            messageBoxDetail.ResultStatus = ResultStatus.NoStatus;

            string strMessageBoxDetail = Serializer<FDTUserMessage>.Serialize(messageBoxDetail);

            if (string.IsNullOrEmpty(strMessageBoxDetail))
            {
                _Log.Error("DeviceDtmGD88FrameUi::ShowMessaageBox:Unable to show an user dialog, failed to serialize the fdtUserMessage");
                return uDPI.Common.MessageBoxResult.SystemError;
            }

            string result = this._UDtmUIConnector.ShowUserDialog(strMessageBoxDetail);
            if (string.IsNullOrEmpty(result))
            {
                return uDPI.Common.MessageBoxResult.SystemError;
            }
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), result);
        }

        /// <summary>
        /// Extends the message type overload with a default result, which is both preselected in
        /// the dialog and returned on failure.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, uDPI.Common.MessageButtons button, uDPI.Common.MessageType messageType, uDPI.Common.MessageBoxResult defaultResult)
        {
            FDTUserMessage messageBoxDetail = new FDTUserMessage { Title = caption};
            messageBoxDetail.TextLine = new List<TextLine>() { new TextLine() { String = messageBoxText } };
            messageBoxDetail.MessageButtons = (uDTM.DataTypes.MessageButtons)button;
            messageBoxDetail.MessageType = (uDTM.DataTypes.MessageType)messageType;
            // The default result is written both as the preselected button and as the initial
            // result, each through a numeric enum cast.
            messageBoxDetail.MessageDefault = (ResultMessage)defaultResult;
            messageBoxDetail.ResultMessage = (ResultMessage)defaultResult;
            messageBoxDetail.ResultStatus = ResultStatus.NoStatus;

            string strMessageBoxDetail = Serializer<FDTUserMessage>.Serialize(messageBoxDetail);

            if (string.IsNullOrEmpty(strMessageBoxDetail))
            {
                _Log.Error("DeviceDtmGD88FrameUi::ShowMessaageBox:Unable to show an user dialog, failed to serialize the fdtUserMessage");
                // Unlike the other overloads, failures here return the caller's default result. A
                // default of OK therefore reads the same as a user confirming the dialog.
                return defaultResult;
            }

            string result = this._UDtmUIConnector.ShowUserDialog(strMessageBoxDetail);
            if (string.IsNullOrEmpty(result))
            {
                return defaultResult;
            }
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), result);
        }

        /// <summary>
        /// <see cref="IFrameUi.ShowProgress(string, CancelEventHandler)"/>
        /// </summary>
        public Guid ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            // The cancel callback and message are stored, and the bar is shown starting at zero
            // percent.
            _CancelCallback = cancelCallback;
            _ProgressMessage = message;
            _UDtmUIConnector.DisplayProgressBar(0, message, true);
            // A new Guid replaces any previous one, so from now on updates carrying an older
            // transaction id are rejected.
            return _ProgressId = Guid.NewGuid();
        }

        /// <summary>
        /// <see cref="IFrameUi.UpdateProgress(ProgressInfo)"/>
        /// </summary>
        public void UpdateProgress(ProgressInfo progressInfo)
        {
            if (progressInfo == null)
            {
                _Log.Error("DeviceDtmGD88FrameUi::UpdateProgress:Failed to update progress, invalid input arguments");
                return;
            }
            // Only the progress started by the latest ShowProgress is updated; a mismatched id is
            // logged and ignored.
            if (_ProgressId != progressInfo.TransactionId)
            {
                _Log.Error("DeviceDtmGD88FrameUi::UpdateProgress:Failed to update progress, TransactionId is mismatched");
                return;
            }
            // The percentage is narrowed to short for the connector.
            _UDtmUIConnector.DisplayProgressBar((short)progressInfo.PercentComplete, progressInfo.Message, true);
        }

        /// <summary>
        /// <see cref="IFrameUi.EndShowProgress(ProgressInfo)"/>
        /// </summary>
        public void EndShowProgress(ProgressInfo progressInfo)
        {
            if (progressInfo == null)
            {
                _Log.Error("DeviceDtmGD88FrameUi::EndShowProgress:Failed to endShow progress, invalid input arguments");
                return;
            }
            if (_ProgressId != progressInfo.TransactionId)
            {
                _Log.Error("DeviceDtmGD88FrameUi::EndShowProgress:Failed to update progress, TransactionId is mismatched");
                return;
            }
            // The final state is sent through the same display call as an update, using the
            // percentage and message in the given info.
            _UDtmUIConnector.DisplayProgressBar((short)progressInfo.PercentComplete, progressInfo.Message, true);
        }

        /// <summary>
        /// Method to launch a method in the device UI
        /// <see cref="IFrameUi.LaunchMethod(string)"/>
        /// </summary>
        /// <param name="methodName">Name of the method view that needs to be launched</param>
        public void LaunchMethod(string methodName)
        {
            // The handler check comes first, so no DTM info is fetched when no subscriber is
            // listening.
            if (_ShowMethod == null)
            {
                _Log.Error("DeviceDtmGD88FrameUi::LaunchMethod: methodOverlay is null.failed to Launch method overlay.");
                return;
            }
            // State is fetched here so the decision follows the connector's current state rather
            // than the constructor's snapshot.
            string strDtmInfo = _UDtmUIConnector.GetDtmInfo();
            if (strDtmInfo == null)
            {
                _Log.Error("DeviceDtmGD88FrameUi::LaunchMethod:DtmInfo is null");
                return;
            }
            DtmInfo dtmInfo = Serializer<DtmInfo>.Deserialize(strDtmInfo);
            if (dtmInfo == null)
            {
                _Log.Error("DeviceDtmGD88FrameUi::LaunchMethod:DtmInfo is null.Failed to get DTM State");
                return;
            }

            // Methods open only in the Ready state. In any other state the request is logged at
            // info level and dropped.
            if (dtmInfo.StateMachine == uDTM.DataTypes.DTMState.Ready)
            {
                _ShowMethod(methodName);
            }
            else
            {
                _Log.Info(string.Format("DeviceDtmGD88FrameUi::LaunchMethod:current dtm state is {0}", dtmInfo.StateMachine));
            }
        }

        /// <summary>
        /// Method to launch a method in the device UI
        /// <see cref="IFrameUi.LaunchPopup(string)"/>
        /// </summary>
        /// <param name="popupName">Name of the method view that needs to be launched</param>
        public void LaunchPopup(string popupName)
        {
            if (_ShowPopup == null)
            {
                _Log.Error("DeviceDtmGD88FrameUi::LaunchPopup: Failed to load ShowOverlay event.");
                return;
            }
            string strDtmInfo = _UDtmUIConnector.GetDtmInfo();
            if (strDtmInfo == null)
            {
                _Log.Error("DeviceDtmGD88FrameUi::LaunchPopup:DtmInfo is null");
                return;
            }
            DtmInfo dtmInfo = Serializer<DtmInfo>.Deserialize(strDtmInfo);
            if (dtmInfo == null)
            {
                _Log.Error("DeviceDtmGD88FrameUi::LaunchPopup:DtmInfo is null.Failed to get DTM State");
                return;
            }

            // Popups are allowed in Ready and also in Uninitialized, so a popup can open in a
            // state where a method request would be refused.
            if (dtmInfo.StateMachine == uDTM.DataTypes.DTMState.Ready || dtmInfo.StateMachine == uDTM.DataTypes.DTMState.Uninitialized)
            {
                _ShowPopup(popupName);
            }
            else
            {
                _Log.Info(string.Format("DeviceDtmGD88FrameUi::LaunchPopup:current dtm state is {0}", dtmInfo.StateMachine));
            }
        }

        /// <summary>
        /// Method to Read DPI parameters
        /// <see cref="IFrameUi.Read(OperationContext, DpiList{ReadSpecifier}, out DpiList{ReadResult})"/>
        /// </summary>
        /// <param name="context">Specifies the context information whoch needs to be validated before the read operation</param>
        /// <param name="itemsToRead">Collection of read criteria</param>
        /// <param name="readResults">Collection of read results</param>
        public void Read(OperationContext context, DpiList<ReadSpecifier> itemsToRead, out DpiList<ReadResult> readResults)
        {
            // readResults is null on every failure path, so callers must check it before use.
            readResults = null;

            string strItemsToRead = Serializer<DpiList<ReadSpecifier>>.Serialize(itemsToRead);
            string strReadContext = Serializer<OperationContext>.Serialize(context);
            // The connector and both serialized inputs are checked together, and logging goes
            // through the null-conditional logger, so after Dispose the call returns with a null
            // result.
            if (string.IsNullOrEmpty(strItemsToRead) || string.IsNullOrEmpty(strReadContext) || _UDtmUIConnector == null)
            {
                _Log?.Error("DeviceDtmGD88FrameUi::Read: Serialization Failed, IUDtmUIConnector or dataList and operationContext pointers are NULL, Returning Bad StatusCode");
                return;
            }

            string readResultString = string.Empty;
            // The connector writes its reply into the ref string, which starts empty.
            _UDtmUIConnector.Read(strReadContext, strItemsToRead, ref readResultString);
            DpiList<ReadResult> result = Serializer<DpiList<ReadResult>>.Deserialize(readResultString);
            if(result != null)
            {
                readResults = result;
            }
            else
            {
                _Log?.Error("DeviceDtmGD88FrameUi::Read: Failed to Deserialize the replyData, Values attribute Contains NULL data");
                readResults = null;
            }      
        }

        /// <summary>
        /// Method to Write DPI parameters
        /// <see cref="IFrameUi.Write(OperationContext, DpiList{WriteSpecifier}, out DpiList{WriteResult})"/>
        /// </summary>
        /// <param name="context">Specifies the context information whoch needs to be validated before the write operation</param>
        /// <param name="itemsToWrite">Collection of write criteria</param>
        /// <param name="resultCollection">Collection of write results</param>
        public void Write(OperationContext context, DpiList<WriteSpecifier> itemsToWrite, out DpiList<WriteResult> resultCollection)
        {
            // resultCollection stays null when serialization fails, when there is no connector, or
            // when the reply cannot be deserialized; only the last case is logged.
            resultCollection = null;

            string strWriteContext = Serializer<OperationContext>.Serialize(context);
            string strItemsToWrite = Serializer<DpiList<WriteSpecifier>>.Serialize(itemsToWrite);
            if (string.IsNullOrEmpty(strWriteContext) || string.IsNullOrEmpty(strItemsToWrite))
            {
                return;
            }
            string writeResultString = string.Empty;
            if (_UDtmUIConnector == null)
            {
                return;
            }
            // The null check just above means the connector is always present at this call.
            _UDtmUIConnector?.Write(strWriteContext, strItemsToWrite, ref writeResultString);
            DpiList<WriteResult> result = Serializer<DpiList<WriteResult>>.Deserialize(writeResultString);
            if (result != null)
            {
                resultCollection = result;
            }
            else
            {
                _Log?.Error("DeviceDtmGD88FrameUi::Write: Failed to Deserialize the writeResults");
            }

        }
#endregion

#region IDisposable method implementaiton

        /// <summary>
        /// <see cref="IFrameUi.Dispose()"/>
        /// </summary>
        public void Dispose()
        {
            // Calls the protected overload with true so the references held by this instance are
            // released.
            Dispose(true);
        }

        /// <summary>
        /// <see cref="IFrameUi.Dispose(bool)"/>
        /// </summary>
        /// <param name="isDisposable">if true then only resources can be released otherwise never.</param>
        protected virtual void Dispose(bool isDisposable)
        {
            // Once the connector is cleared, the dialog and progress calls, which use it without
            // null checks, throw. Read and Write instead return with null results.
            if (isDisposable)
            {
                _UDtmUIConnector = null;
                _Log = null;
                _CancelCallback = null;
                _ShowMethod = null;
                // Clearing the overlay delegates drops every subscriber added through the Show
                // events.
                _ShowPopup = null;
            }
        }
        #endregion

        /// <summary>
        /// <see cref="uDPI.Interfaces.IFrameUi.IsObserver()"/>
        /// <returns>true on observer user level else returns false.</returns>
        /// </summary>
        public bool IsObserver()
        {
            // No DtmInfo at all, or any missing link in the chain, compares unequal to Observer
            // and yields false. The value comes from the constructor snapshot, so later user
            // changes are not reflected.
            if (_DtmInfo?.UserInfo?.FDTUserInformation?.UserLevel == uDTM.DataTypes.UserLevel.Observer)
            {
                return true;
            }
            return false;
        }
        #region Private Variables
        /// <summary>
        /// Member variable to interface with .NET FDT UIFrame for Display,Diagnostics and Audit trail service Functionalities
        /// </summary>
        private IUDtmUIConnector _UDtmUIConnector;
        /// <summary>
        /// Memeber variable of type log for Diagnostic and Logging messages
        /// </summary>
        private ILogger _Log;
        /// <summary>
        /// Member variable to store CancelEventHandler delegate for updating progress
        /// </summary>
        private CancelEventHandler _CancelCallback;
        /// <summary>
        /// Member variable to store the progress message
        /// </summary>
        private string _ProgressMessage;
        /// <summary>
        /// Member variable to store the Guid associated with Progress info
        /// </summary>
        private Guid _ProgressId;
        /// <summary>
        /// Member variable to store dtminfo properties which holds userinfo,dtmstate etc.
        /// </summary>
        private DtmInfo _DtmInfo;
        /// <summary>
        /// Member variable to handle overlay popup requests created by the client device user view or dtm.
        /// </summary>
        protected ShowPopupDelegate _ShowPopup;
        /// <summary>
        /// Member variable to handle overlay method requests created by the client device user view or dtm.
        /// </summary>
        protected ShowMethodDelegate _ShowMethod;
        #endregion
    }
}
