// Stand-in for the maker's uDPI device layer: the package's definitions, the device factory, the client device that
// runs a package's widgets and mediators over the frame, and the server device, which also stands in for the device
// itself by keeping its values in memory. Only the members that the GD88 series DTM calls, written from those calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using uDPI.Common;
using uDPI.Core;
using uDPI.DataTypes;
using uDPI.DataTypes.DataValues;
using uDPI.Delegates;
using uDPI.Exception;
using uDPI.Interfaces;
using uDPI.Log;
using uDPI.UI;
using uDPI.UI.Mediators;
using uDTM.Common;

namespace uDPI.Core
{
    public interface IConfigurationElement
    {
    }

    /// <summary>
    /// A variable of the package; Value is its first value on the device.
    /// </summary>
    public class VariableDefinition
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string DataType { get; set; }

        [XmlAttribute]
        public string DtmItemId { get; set; }

        public object Value { get; set; }
    }

    public class EnumVariableDefinition : VariableDefinition
    {
        [XmlAttribute]
        public string Enum { get; set; }
    }

    public class EnumItemDefinition : IConfigurationElement
    {
        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string Label { get; set; }
    }

    public class EnumerationDefinition
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Item")]
        public List<EnumItemDefinition> Children { get; set; }
    }
}

namespace uDPI.Device
{
    public class Language
    {
        [XmlAttribute]
        public string Code { get; set; }

        [XmlAttribute]
        public string Culture { get; set; }
    }

    public class SupportedLanguages
    {
        [XmlElement("Language")]
        public List<Language> Lanuguages { get; set; }
    }

    public class ResourceString
    {
        [XmlAttribute]
        public string Culture { get; set; }

        [XmlAttribute]
        public string Key { get; set; }

        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// The package's data, read from the package assembly's resource "name.xml".
    /// </summary>
    [XmlRoot("Package")]
    public class DeviceDefinition
    {
        [XmlArrayItem("Variable", typeof(VariableDefinition))]
        [XmlArrayItem("EnumVariable", typeof(EnumVariableDefinition))]
        public List<VariableDefinition> Variables { get; set; }

        [XmlArrayItem("Enumeration")]
        public List<EnumerationDefinition> Enumerations { get; set; }

        [XmlArrayItem("Widget")]
        public List<Widget> Widgets { get; set; }

        public SupportedLanguages SupportedLanguages { get; set; }

        [XmlArrayItem("String")]
        public List<ResourceString> Strings { get; set; }

        public VariableDefinition GetVariableDefinition(string name)
        {
            return Variables.Find(V => V.Name == name);
        }

        public EnumerationDefinition GetEnumeration(string name)
        {
            return Enumerations.Find(E => E.Name == name);
        }
    }

    /// <summary>
    /// Where the package assembly is; the stand-in loads it by name from its path.
    /// </summary>
    public class AssemblyPackageInformation
    {
        public AssemblyPackageInformation(string name, string version, string publicKeyToken, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; private set; }

        public string Path { get; private set; }
    }

    /// <summary>
    /// Gives the strings of the package for the loaded culture.
    /// </summary>
    public class ResourceProvider
    {
        private readonly List<ResourceString> _Strings;
        private string _Culture;

        public ResourceProvider(List<ResourceString> strings)
        {
            _Strings = strings;
        }

        public void LoadLanguageCulture(string culture)
        {
            _Culture = culture;
        }

        public string GetString(string key)
        {
            ResourceString resource = _Strings.Find(S => S.Key == key && S.Culture == _Culture);
            return resource == null ? null : resource.Text;
        }
    }

    public interface IClientDevice : IDisposable
    {
        ResourceProvider ResourceProvider { get; }

        DeviceDefinition DeviceDefinition { get; }

        bool Initialize();

        IWidgetController GetWidgetController(string name);

        void OnOnlineStateChange(bool online);

        MessageBoxResult ShowMessageBox(string messageBoxText);
    }

    public interface IServerDevice
    {
        DeviceDefinition FDADeviceConfiguration { get; }

        IAsyncResult Read(OperationContext context, DpiList<ReadSpecifier> itemsToRead, Action<DpiList<ReadResult>> readCallback, AsyncCallback callback, object state);

        IAsyncResult Write(OperationContext context, DpiList<WriteSpecifier> itemsToWrite, Action<DpiList<WriteResult>> writeCallback, AsyncCallback callback, object state);
    }

    /// <summary>
    /// Builds the client device and the server device from a package.
    /// </summary>
    public static class DeviceFactory
    {
        private static readonly object _LoadLock = new object();

        public static IClientDevice CreateDevice(int languageId, string name, AssemblyPackageInformation package, IFrameUi frameUi)
        {
            if (package == null || frameUi == null)
            {
                return null;
            }
            string logFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), name ?? package.Name);
            return new ClientDevice(languageId, package, frameUi, new Logger(package.Name, logFolder));
        }

        public static IServerDevice CreateServerDevice(AssemblyPackageInformation package, ILogger logger)
        {
            Assembly assembly;
            DeviceDefinition definition = LoadDeviceDefinition(package, logger, out assembly);
            return definition == null ? null : new ServerDevice(definition, logger);
        }

        internal static DeviceDefinition LoadDeviceDefinition(AssemblyPackageInformation package, ILogger logger, out Assembly assembly)
        {
            assembly = null;
            try
            {
                lock (_LoadLock)
                {
                    assembly = Assembly.LoadFrom(Path.Combine(package.Path, package.Name + ".dll"));
                }
                using (Stream stream = assembly.GetManifestResourceStream(package.Name + ".xml"))
                using (StreamReader reader = new StreamReader(stream))
                {
                    return Serializer<DeviceDefinition>.Deserialize(reader.ReadToEnd());
                }
            }
            catch (System.Exception e)
            {
                logger.Error(string.Format("DeviceFactory::LoadDeviceDefinition: Failed to load the package {0} from {1}, {2}", package.Name, package.Path, e.Message));
                return null;
            }
        }
    }

    /// <summary>
    /// The device of the UI: the package's widgets and mediators, reading through the frame.
    /// </summary>
    internal class ClientDevice : IClientDevice
    {
        private readonly int _LanguageId;
        private readonly AssemblyPackageInformation _Package;
        private IFrameUi _FrameUi;
        private readonly ILogger _Log;
        private readonly List<WidgetController> _Controllers = new List<WidgetController>();

        public ClientDevice(int languageId, AssemblyPackageInformation package, IFrameUi frameUi, ILogger logger)
        {
            _LanguageId = languageId;
            _Package = package;
            _FrameUi = frameUi;
            _Log = logger;
        }

        public ResourceProvider ResourceProvider { get; private set; }

        public DeviceDefinition DeviceDefinition { get; private set; }

        public bool Initialize()
        {
            Assembly assembly;
            DeviceDefinition = DeviceFactory.LoadDeviceDefinition(_Package, _Log, out assembly);
            if (DeviceDefinition == null)
            {
                return false;
            }

            ResourceProvider = new ResourceProvider(DeviceDefinition.Strings);
            Language language = DeviceDefinition.SupportedLanguages.Lanuguages.Find(L => L.Code == _LanguageId.ToString());
            ResourceProvider.LoadLanguageCulture(language == null ? null : language.Culture);

            foreach (Widget widget in DeviceDefinition.Widgets)
            {
                WidgetController controller = new WidgetController(widget, _FrameUi);
                _Controllers.Add(controller);
                Type mediatorType = assembly.GetType(widget.Mediator);
                if (mediatorType == null)
                {
                    _Log.Error(string.Format("ClientDevice::Initialize: Mediator {0} of the widget {1} is not in the package", widget.Mediator, widget.Name));
                    return false;
                }
                Activator.CreateInstance(mediatorType, widget.Name, controller, _Log);
            }
            return true;
        }

        public IWidgetController GetWidgetController(string name)
        {
            return _Controllers.Find(C => C.Widget.Name == name);
        }

        public void OnOnlineStateChange(bool online)
        {
            foreach (WidgetController controller in _Controllers)
            {
                controller.Widget.Mode = online ? OperationMode.Normal : OperationMode.Offline;
                if (!online)
                {
                    continue;
                }
                DpiList<ReadSpecifier> itemsToRead = new DpiList<ReadSpecifier>();
                itemsToRead.AddRange(controller.Widget.Variables.Select(V => new ReadSpecifier(V)));
                controller.ReadAsync(new OperationContext { OperationMode = OperationMode.Normal }, itemsToRead,
                    readResults => controller.RaisePostReadAction(new ReadResultItemsEventArgs { Response = readResults }));
            }
        }

        public MessageBoxResult ShowMessageBox(string messageBoxText)
        {
            return _FrameUi.ShowMessageBox(messageBoxText);
        }

        public void Dispose()
        {
            foreach (WidgetController controller in _Controllers)
            {
                controller.Dispose();
            }
            _Controllers.Clear();
            _FrameUi?.Dispose();
            _FrameUi = null;
        }
    }

    /// <summary>
    /// The device stand-in: keeps the device's values in memory, starting from the package's first values.
    /// </summary>
    internal class ServerDevice : IServerDevice
    {
        private readonly Dictionary<string, object> _Values;
        private readonly ILogger _Log;

        public ServerDevice(DeviceDefinition definition, ILogger logger)
        {
            FDADeviceConfiguration = definition;
            _Log = logger;
            _Values = definition.Variables.ToDictionary(V => V.Name, V => V.Value);
        }

        public DeviceDefinition FDADeviceConfiguration { get; private set; }

        public IAsyncResult Read(OperationContext context, DpiList<ReadSpecifier> itemsToRead, Action<DpiList<ReadResult>> readCallback, AsyncCallback callback, object state)
        {
            DpiList<ReadResult> results = new DpiList<ReadResult>();
            lock (_Values)
            {
                foreach (ReadSpecifier item in itemsToRead)
                {
                    object value;
                    ReadResult result = new ReadResult { Name = item.Name };
                    if (_Values.TryGetValue(item.Name, out value))
                    {
                        result.Value = value;
                    }
                    else
                    {
                        SetBadStatus(result, "Unknown variable " + item.Name);
                    }
                    results.Add(result);
                }
            }
            return Complete(results, readCallback, callback, state);
        }

        public IAsyncResult Write(OperationContext context, DpiList<WriteSpecifier> itemsToWrite, Action<DpiList<WriteResult>> writeCallback, AsyncCallback callback, object state)
        {
            DpiList<WriteResult> results = new DpiList<WriteResult>();
            lock (_Values)
            {
                foreach (WriteSpecifier item in itemsToWrite)
                {
                    WriteResult result = new WriteResult { Name = item.Name };
                    if (!_Values.ContainsKey(item.Name))
                    {
                        SetBadStatus(result, "Unknown variable " + item.Name);
                    }
                    else if (item.Value == null || item.Value.Value == null)
                    {
                        SetBadStatus(result, "No value to write to " + item.Name);
                    }
                    else
                    {
                        _Values[item.Name] = item.Value.Value;
                    }
                    results.Add(result);
                }
            }
            return Complete(results, writeCallback, callback, state);
        }

        private void SetBadStatus(ItemResult result, string errorText)
        {
            _Log.Error("ServerDevice::" + errorText);
            result.StatusCode = StatusCode.Bad;
            result.DiagnosticInfo = new DiagnosticInfo { ErrorText = new ErrorText { Text = errorText } };
        }

        private static IAsyncResult Complete<T>(T results, Action<T> resultCallback, AsyncCallback callback, object state)
        {
            AsyncOperation<T> operation = new AsyncOperation<T>(state);
            resultCallback?.Invoke(results);
            operation.Complete(results);
            callback?.Invoke(operation);
            return operation;
        }
    }
}

namespace uDPI.UI
{
    /// <summary>
    /// A control of a widget.
    /// </summary>
    public class UIControl
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool Visible { get; set; }
    }

    /// <summary>
    /// A widget of the package: its controls, the variables that it reads and its mediator class.
    /// </summary>
    public class Widget
    {
        public Widget()
        {
            Mode = OperationMode.Offline;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Mediator { get; set; }

        [XmlElement("Control")]
        public List<UIControl> Controls { get; set; }

        [XmlElement("Variable")]
        public List<string> Variables { get; set; }

        [XmlIgnore]
        public OperationMode Mode { get; set; }
    }

    public interface IWidgetController
    {
        Widget Widget { get; }

        void RegisterMediator(WidgetMediatorBase mediator);

        void Activate();

        void ReadAsync(OperationContext context, DpiList<ReadSpecifier> itemsToRead, Action<DpiList<ReadResult>> readCallback);

        UIControl GetControl(string name);
    }

    /// <summary>
    /// Runs a widget: its mediators, its controls and its reads through the frame.
    /// </summary>
    internal class WidgetController : IWidgetController, IDisposable
    {
        private readonly IFrameUi _FrameUi;
        private readonly List<WidgetMediatorBase> _Mediators = new List<WidgetMediatorBase>();

        public WidgetController(Widget widget, IFrameUi frameUi)
        {
            Widget = widget;
            _FrameUi = frameUi;
        }

        public Widget Widget { get; private set; }

        public void RegisterMediator(WidgetMediatorBase mediator)
        {
            _Mediators.Add(mediator);
        }

        public void Activate()
        {
            _Mediators.ForEach(M => M.OnWidgetActivate());
        }

        public void ReadAsync(OperationContext context, DpiList<ReadSpecifier> itemsToRead, Action<DpiList<ReadResult>> readCallback)
        {
            DpiList<ReadResult> readResults;
            _FrameUi.Read(context, itemsToRead, out readResults);
            readCallback(readResults);
        }

        public UIControl GetControl(string name)
        {
            return Widget.Controls.Find(C => C.Name == name);
        }

        internal void RaisePostReadAction(ReadResultItemsEventArgs eventArgs)
        {
            _Mediators.ForEach(M => M.OnPostReadAction(this, eventArgs));
        }

        public void Dispose()
        {
            _Mediators.ForEach(M => M.Dispose());
            _Mediators.Clear();
        }
    }
}

namespace uDPI.UI.Mediators
{
    public interface IWidgetMediator : IDisposable
    {
        string Name { get; }
    }

    /// <summary>
    /// Base of the package's widget mediators; registers the mediator with its widget controller.
    /// </summary>
    public abstract class WidgetMediatorBase
    {
        protected ILogger _Log;
        protected IWidgetController _WidgetController;

        protected WidgetMediatorBase(string name, IWidgetController widgetController, ILogger logger)
        {
            Name = name;
            _WidgetController = widgetController;
            _Log = logger;
            _WidgetController?.RegisterMediator(this);
        }

        public string Name { get; private set; }

        public virtual void OnWidgetActivate()
        {
        }

        public virtual void OnPostReadAction(object source, ReadResultItemsEventArgs eventArgs)
        {
        }

        public virtual void Dispose()
        {
            _WidgetController = null;
        }
    }
}
