// Stand-in for the maker's uDTM and uDTMBase frameworks (FDT data types, job manager, DTM connectors, DTM info):
// only the types and members that the GD88 series DTM calls, written from those calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml.Serialization;
using uDPI.Common;
using uDTM.DataTypes;
using uDTM.DataTypes.ErrorMgmt;
using uDTM.Hart;

namespace uDTM.Common
{
    /// <summary>
    /// The async result of an operation, completed once with its result or its error.
    /// </summary>
    public class AsyncOperation<T> : IAsyncResult
    {
        private readonly ManualResetEvent _WaitHandle = new ManualResetEvent(false);

        public AsyncOperation(object state = null)
        {
            AsyncState = state;
        }

        public T Result { get; private set; }

        public System.Exception Error { get; private set; }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle { get { return _WaitHandle; } }

        public bool CompletedSynchronously { get { return false; } }

        public bool IsCompleted { get; private set; }

        public void Complete(T result)
        {
            End(result, null);
        }

        public void Fail(System.Exception error)
        {
            End(default(T), error);
        }

        private void End(T result, System.Exception error)
        {
            lock (_WaitHandle)
            {
                if (IsCompleted)
                {
                    return;
                }
                Result = result;
                Error = error;
                IsCompleted = true;
                _WaitHandle.Set();
            }
        }
    }
}

namespace uDTM.Common.JobManager
{
    public interface IJobManager
    {
        IAsyncResult StartJob(Job job);
    }

    /// <summary>
    /// A job of the DTM, run by the job manager; it completes its async result itself.
    /// </summary>
    public abstract class Job
    {
        protected IAsyncResult _AsyncResult = new AsyncOperation<object>();

        protected Job(IJobManager jobManager)
        {
        }

        protected Job(Guid jobId, IJobManager jobManager)
        {
        }

        internal IAsyncResult AsyncResult { get { return _AsyncResult; } }

        protected abstract void Execute();

        /// <summary>
        /// Runs the job; a job that ends without completing its result completes it with null, one that throws fails it.
        /// </summary>
        internal void Run()
        {
            AsyncOperation<object> operation = (AsyncOperation<object>)_AsyncResult;
            try
            {
                Execute();
                operation.Complete(null);
            }
            catch (System.Exception e)
            {
                operation.Fail(e);
            }
        }
    }

    /// <summary>
    /// Runs each job's Execute off the caller's thread.
    /// </summary>
    public class AsyncJobManager : IJobManager
    {
        public IAsyncResult StartJob(Job job)
        {
            ThreadPool.QueueUserWorkItem(state => job.Run());
            return job.AsyncResult;
        }
    }
}

namespace uDTM.DataTypes.ErrorMgmt
{
    public enum ItemErrorDescriptionEnum
    {
        GOOD_NO_ERROR,
        ITEM_NOT_FOUND
    }
}

namespace uDTM.Hart
{
    public class EnumeratorEntry
    {
        public string Name { get; set; }

        public uint Index { get; set; }
    }

    public class EnumeratorEntries
    {
        [XmlElement("EnumeratorEntry")]
        public List<EnumeratorEntry> EnumeratorEntry { get; set; }
    }

    public class FdtVariable
    {
        public EnumeratorEntry EnumeratorEntry { get; set; }
    }

    /// <summary>
    /// An enumerator value: the selected entry and all entries.
    /// </summary>
    public class EnumeratorVariable
    {
        public FdtVariable Variable { get; set; }

        public EnumeratorEntries EnumeratorEntries { get; set; }
    }
}

namespace uDTM.DataTypes
{
    public enum OperationMode
    {
        Normal,
        Offline
    }

    public enum FdtDataType
    {
        Byte,
        Int,
        Unsigned,
        Float,
        Double,
        String,
        Enumeraion,
        ENUMERATOR
    }

    public enum QualityBitsEnum
    {
        ValidAndOK,
        Bad,
        ValueNotValidAndGeneralCommunicationError
    }

    public enum LimitBitsEnum
    {
        None
    }

    public enum EventTypes
    {
        OnlineStateChanged,
        LanguageChanged,
        OnlineProtocolDisconnect,
        UploadStarted,
        UploadFinished
    }

    public enum DTMState
    {
        Uninitialized,
        Ready
    }

    public enum UserLevel
    {
        Observer,
        Operator,
        Maintenance,
        PlanningEngineer,
        Administrator
    }

    public enum MessageButtons
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }

    public enum MessageType
    {
        Info,
        Warning,
        Error,
        Question
    }

    public enum ResultMessage
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        SystemError
    }

    public enum ResultStatus
    {
        NoStatus
    }

    public class TimeData
    {
        public DateTime Time { get; set; }
    }

    public class NumberData
    {
        public string Number { get; set; }
    }

    public class StringData
    {
        public string String { get; set; }
    }

    /// <summary>
    /// An FDT value: number, string, time or enumerator by its data type.
    /// </summary>
    public class Variant
    {
        public FdtDataType DataType { get; set; }

        public NumberData NumberData { get; set; }

        public StringData StringData { get; set; }

        public TimeData TimeData { get; set; }

        public EnumeratorVariable EnumeratorVariable { get; set; }

        public static Variant GetVariant(FdtDataType dataType, object value)
        {
            Variant variant = new Variant { DataType = dataType };
            if (value is EnumeratorVariable)
            {
                variant.EnumeratorVariable = (EnumeratorVariable)value;
            }
            else if (value is DateTime)
            {
                variant.TimeData = new TimeData { Time = (DateTime)value };
            }
            else if (dataType == FdtDataType.String)
            {
                variant.StringData = new StringData { String = Convert.ToString(value, CultureInfo.InvariantCulture) };
            }
            else
            {
                variant.NumberData = new NumberData { Number = Convert.ToString(value, CultureInfo.InvariantCulture) };
            }
            return variant;
        }
    }

    /// <summary>
    /// A DTM item: its id and value, and in an answer its time, quality and error.
    /// </summary>
    public class DtmItem
    {
        public string Id { get; set; }

        public Variant Variant { get; set; }

        public TimeData TimeData { get; set; }

        public QualityBitsEnum Quality { get; set; }

        public LimitBitsEnum Limit { get; set; }

        public string ErrorText { get; set; }

        public ItemErrorDescriptionEnum ErrorDescription { get; set; }

        public static DtmItem GetDtmItem(string id, TimeData timeData, QualityBitsEnum quality, LimitBitsEnum limit, string errorText, ItemErrorDescriptionEnum errorDescription, Variant variant)
        {
            return new DtmItem { Id = id, TimeData = timeData, Quality = quality, Limit = limit, ErrorText = errorText, ErrorDescription = errorDescription, Variant = variant };
        }
    }

    public class DtmItemList
    {
        [XmlElement("DtmItem")]
        public List<DtmItem> DtmItem { get; set; }
    }

    public class TextLine
    {
        public string String { get; set; }
    }

    /// <summary>
    /// A dialog that the DTM asks of the frame.
    /// </summary>
    public class FDTUserMessage
    {
        public string Title { get; set; }

        [XmlElement("TextLine")]
        public List<TextLine> TextLine { get; set; }

        public MessageButtons MessageButtons { get; set; }

        public MessageType MessageType { get; set; }

        public ResultMessage MessageDefault { get; set; }

        public ResultMessage ResultMessage { get; set; }

        public ResultStatus ResultStatus { get; set; }
    }

    public class FDTUserInformation
    {
        public UserLevel UserLevel { get; set; }
    }

    public class UserInformation
    {
        public FDTUserInformation FDTUserInformation { get; set; }
    }

    public class AuditTrailVariable
    {
        public string Display { get; set; }
    }

    public class ChangedFrom
    {
        public AuditTrailVariable AuditTrailVariable { get; set; }
    }

    public class ChangedTo
    {
        public AuditTrailVariable AuditTrailVariable { get; set; }
    }

    public class AuditTrailVariableEvent
    {
        public string Name { get; set; }

        public ChangedFrom ChangedFrom { get; set; }

        public ChangedTo ChangedTo { get; set; }
    }

    public class AuditTrailFunctionEvent
    {
        public string Display { get; set; }
    }

    public class AuditTrailEvent
    {
        public string Descriptor { get; set; }

        public AuditTrailVariableEvent AuditTrailVariableEvent { get; set; }

        public AuditTrailFunctionEvent AuditTrailFunctionEvent { get; set; }
    }

    /// <summary>
    /// An audit trail entry; ToString gives its XML.
    /// </summary>
    public class FdtAuditTrail
    {
        public AuditTrailEvent AuditTrailEvent { get; set; }

        public override string ToString()
        {
            return Serializer<FdtAuditTrail>.Serialize(this);
        }
    }
}

namespace uDTM.Core
{
    /// <summary>
    /// The open UI's side of the DTM: the DTM tells it its events.
    /// </summary>
    public interface IUDtmBOConnector
    {
        bool NotifyDtmEvent(EventTypes eventType, string eventArg);
    }

    /// <summary>
    /// The DTM business object's services to its UI.
    /// </summary>
    public interface IUDtmUIConnector
    {
        string OnActiveXInit(string invokeId, string functionCall, IUDtmBOConnector boConnector, ref Jigfdt.Fdt100.IFdtContainer container, ref int operationMode);

        void OnActiveXRelease(string invokeId);

        string GetDtmInfo();

        string ShowUserDialog(string userMessage);

        void DisplayProgressBar(short percent, string message, bool show);

        void LogAuditTrailEvent(string auditTrail);

        void Read(string context, string itemsToRead, ref string readResults);

        void Write(string context, string itemsToWrite, ref string writeResults);
    }
}

namespace uDTMBase.Common
{
    /// <summary>
    /// What the DTM tells of itself: name, folder, language, state and user.
    /// </summary>
    public class DtmInfo
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public int LanguageID { get; set; }

        public DTMState StateMachine { get; set; }

        public UserInformation UserInfo { get; set; }
    }
}

namespace uDTMBase.DeviceDtm.DeviceModel
{
    public delegate void LoadViewCallback(object view);

    /// <summary>
    /// The UI model of a device DTM.
    /// </summary>
    public interface IUDeviceDtmUIModel
    {
    }
}
