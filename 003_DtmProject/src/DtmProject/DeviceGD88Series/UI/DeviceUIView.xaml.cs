using System;
using System.Windows;
using System.Windows.Controls;
using uDPI.Device;
using uDPI.Log;
using uDPI.UI;

namespace DeviceGD88Series.Controls
{
    /// <summary>
    /// Interaction logic for DeviceUIView.xaml: the page of a menu, showing the controls of the device's widget for it.
    /// </summary>
    public partial class DeviceUIView : UserControl, IDeviceUIView
    {
        #region Constructor

        /// <summary>
        /// An initializing method.
        /// </summary>
        public DeviceUIView(IClientDevice device, ILogger log)
        {
            InitializeComponent();

            _Log = log;
            _Device = device;
        }

        #endregion

        #region Events

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.Close"/>
        /// </summary>
        public event CloseEventDelegate Close
        {
            add { _OnClose += value; }
            remove { _OnClose -= value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.Initialize(string)"/>
        /// </summary>
        public bool Initialize(string menuName)
        {
            _WidgetController = _Device?.GetWidgetController(menuName);
            if (_WidgetController == null)
            {
                _Log.Error(string.Format("DeviceUIView::Initialize: Failed to initialize the view, the device has no widget for the menu {0}", menuName));
                return false;
            }

            Refresh();
            return true;
        }

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.OnOnlineStateChanged(bool)"/>
        /// </summary>
        public void OnOnlineStateChanged(bool state)
        {
            Refresh();
        }

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.Refresh()"/>
        /// </summary>
        public void Refresh()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                controls.ItemsSource = null;
                controls.ItemsSource = _WidgetController?.Widget.Controls;
            }));
        }

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.PrepareToRelease()"/>
        /// </summary>
        public bool PrepareToRelease()
        {
            return true;
        }

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.Dispose()"/>
        /// </summary>
        public void Dispose()
        {
            controls.ItemsSource = null;
            _WidgetController = null;
        }
        #endregion

        #region Button Event Handler

        /// <summary>
        /// Occurs when the Cancel button is clicked.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            _OnClose?.Invoke();
        }
        #endregion

        #region Private Variable

        /// <summary>
        /// A private variable needed to log GD88 DDU
        /// </summary>
        private ILogger _Log;

        /// <summary>
        /// A private variable needed to communicate with GD88 Device
        /// </summary>
        private IClientDevice _Device;

        /// <summary>
        /// The widget of the view's menu.
        /// </summary>
        private IWidgetController _WidgetController;

        /// <summary>
        /// Holds reference to <see cref="DeviceGD88Series.Controls.IDeviceUIView.Close"/>.
        /// </summary>
        private CloseEventDelegate _OnClose;
        #endregion
    }
}
