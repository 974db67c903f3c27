// Stand-in for the maker's uDPI framework (logging, common types, data types, delegates, interfaces, utilities):
// only the types and members that the GD88 series DTM calls, written from those calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using uDPI.DataTypes;
using uDPI.DataTypes.DataValues;
using uDPI.Exception;

namespace uDPI.Log
{
    /// <summary>
    /// Where a log entry goes.
    /// </summary>
    public enum LogType
    {
        Error,
        CONSOLE_AND_LOGFILE
    }

    /// <summary>
    /// Logs the messages of the DTM.
    /// </summary>
    public interface ILogger
    {
        void Error(string message, LogType logType = LogType.Error);

        void Info(string message);
    }

    /// <summary>
    /// Writes the log file "name.log" in its folder; CONSOLE_AND_LOGFILE entries also go to the error console.
    /// </summary>
    public class Logger : ILogger
    {
        private static readonly object _Lock = new object();
        private readonly string _LogFile;

        public Logger(string name, string logFolder)
        {
            Directory.CreateDirectory(logFolder);
            _LogFile = Path.Combine(logFolder, name + ".log");
        }

        public void Error(string message, LogType logType = LogType.Error)
        {
            Write("ERROR", message);
            if (logType == LogType.CONSOLE_AND_LOGFILE)
            {
                Console.Error.WriteLine(message);
            }
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        private void Write(string level, string message)
        {
            lock (_Lock)
            {
                File.AppendAllText(_LogFile, string.Format("{0:O} {1} {2}{3}", DateTime.Now, level, message, System.Environment.NewLine));
            }
        }
    }
}

namespace uDPI.Common
{
    public enum OperationMode
    {
        Normal,
        Inquiry,
        Offline
    }

    public enum Priorities
    {
        Normal,
        Admin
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

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        SystemError
    }

    /// <summary>
    /// The context of a read or write.
    /// </summary>
    public class OperationContext
    {
        public Priorities Priority { get; set; }

        public OperationMode OperationMode { get; set; }
    }

    /// <summary>
    /// XML serialization; null or "" on failure.
    /// </summary>
    public static class Serializer<T> where T : class
    {
        private static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(T));

        public static string Serialize(T value)
        {
            try
            {
                using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
                {
                    _Serializer.Serialize(writer, value);
                    return writer.ToString();
                }
            }
            catch (InvalidOperationException)
            {
                return string.Empty;
            }
        }

        public static T Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                using (StringReader reader = new StringReader(xml))
                {
                    return _Serializer.Deserialize(reader) as T;
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}

namespace uDPI.Exception
{
    public class ErrorText
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// The device's diagnostic of a bad status.
    /// </summary>
    public class DiagnosticInfo
    {
        public ErrorText ErrorText { get; set; }
    }
}

namespace uDPI.DataTypes.DataValues
{
    public enum DataType
    {
        Bool,
        Byte,
        Int32,
        UInt16,
        UInt32,
        String,
        Packed,
        Float,
        Double,
        Time,
        Date
    }

    /// <summary>
    /// A typed value of a variable.
    /// </summary>
    public class DataValue
    {
        public DataType DataType { get; set; }

        public object Value { get; set; }

        public static DataValue GetDataValue(DataType dataType, object value)
        {
            return value == null ? null : new DataValue { DataType = dataType, Value = value };
        }
    }
}

namespace uDPI.DataTypes
{
    public enum StatusCode
    {
        Good,
        Bad
    }

    /// <summary>
    /// A list of DPI items.
    /// </summary>
    public class DpiList<T> : List<T>
    {
    }

    public class ReadSpecifier
    {
        public ReadSpecifier()
        {
        }

        public ReadSpecifier(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class WriteSpecifier
    {
        public WriteSpecifier()
        {
        }

        public WriteSpecifier(string name, DataValue value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public DataValue Value { get; set; }
    }

    /// <summary>
    /// The device's answer for one item.
    /// </summary>
    public class ItemResult
    {
        public string Name { get; set; }

        public StatusCode StatusCode { get; set; }

        public DiagnosticInfo DiagnosticInfo { get; set; }

        public bool IsStatusBad()
        {
            return StatusCode != StatusCode.Good;
        }
    }

    public class WriteResult : ItemResult
    {
    }

    public class ReadResult : ItemResult
    {
        public object Value { get; set; }

        public object GetValue()
        {
            return Value;
        }
    }

    public class ProgressInfo
    {
        public Guid TransactionId { get; set; }

        public double PercentComplete { get; set; }

        public string Message { get; set; }
    }

    public abstract class AuditTrailNotification
    {
    }

    public class ParameterChangeNotification : AuditTrailNotification
    {
        public ReadResult BeforeChange { get; set; }

        public ReadResult AfterChange { get; set; }
    }

    public abstract class FunctionNotication : AuditTrailNotification
    {
        public string Name { get; set; }

        public string Descriptor { get; set; }
    }

    public class FunctionStartNotification : FunctionNotication
    {
    }

    public class FunctionEndNotification : FunctionNotication
    {
        public bool ExecutionResult { get; set; }

        public string FailureInfo { get; set; }
    }
}

namespace uDPI.Delegates
{
    public delegate void ShowPopupDelegate(string popupName);

    public delegate void ShowMethodDelegate(string methodName);

    public delegate void CancelEventHandler();

    /// <summary>
    /// The result of a widget's read.
    /// </summary>
    public class ReadResultItemsEventArgs : EventArgs
    {
        public DpiList<ReadResult> Response { get; set; }
    }
}

namespace uDPI.Util
{
    public static class DPIUtility
    {
        public static DataType GetDataType(string dataType)
        {
            return (DataType)Enum.Parse(typeof(DataType), dataType);
        }
    }
}

namespace uDPI.Interfaces
{
    /// <summary>
    /// The frame's services to the client device.
    /// </summary>
    public interface IFrameUi : IDisposable
    {
        void Read(uDPI.Common.OperationContext context, DpiList<ReadSpecifier> itemsToRead, out DpiList<ReadResult> readResults);

        uDPI.Common.MessageBoxResult ShowMessageBox(string messageBoxText);
    }
}
