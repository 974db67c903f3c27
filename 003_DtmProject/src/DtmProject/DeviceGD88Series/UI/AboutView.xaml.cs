using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DeviceGD88Series.Controls;
using uDPI.Device;
using uDPI.Log;

namespace DeviceGD88Series.UI
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : UserControl, IDeviceUIView
    {
        #region Constructor

        /// <summary>
        /// An initializing method.
        /// </summary>
        public AboutView(IClientDevice device, ILogger log)
        {
            // Named elements such as deviceName, version and image exist only after this call, so
            // it must run before ApplyLabel or Dispose touches them.
            InitializeComponent();

            _Log = log;
            _Device = device;
        }

        #endregion

        #region Events

        /// <summary>
        /// An event to compose Device DDU with Dtm UIFrame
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
            bool initialized = false;

            // The result of ApplyLabel alone decides what Initialize returns.
            initialized = ApplyLabel();

            if (!initialized)
            {
                _Log.Error(string.Format("AboutView::Initialize: Failed to initialize About View, failed to get string for {0} and {1}", LABEL_HEADER, LABEL_VERSION));
                return initialized;
            }

            return initialized;
        }

        /// <summary>
        /// Applies text/label to button, description and title.
        /// </summary>
        private bool ApplyLabel()
        {
            // Requires a non-null device with a ResourceProvider. The displayed text comes from
            // the resource keys below, so it follows whatever language the provider currently
            // serves.
            deviceName.Text = _Device.ResourceProvider.GetString(LABEL_HEADER);
            version.Text = _Device.ResourceProvider.GetString(LABEL_VERSION);
            return true;
        }

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.OnOnlineStateChanged(bool)"/>
        /// </summary>
        public void OnOnlineStateChanged(bool state)
        {
            // Nothing in this view depends on the online state, so the notification is ignored.
            return;
        }

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.Refresh()"/>
        /// </summary>
        public void Refresh()
        {

        }

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.PrepareToRelease()"/>
        /// </summary>
        public bool PrepareToRelease()
        {
            // The view holds nothing that must be released first, so it never blocks release.
            return true;
        }

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.Dispose()"/>
        /// </summary>
        public void Dispose()
        {
            // Managed cleanup runs through Dispose(bool), which clears the image.
            Dispose(true);
          
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// <see cref="DeviceGD88Series.Controls.IDeviceUIView.Dispose(bool)"/>
        /// </summary>
        protected void Dispose(bool isDisposable)
        {
            // Setting image to null afterwards makes a second Dispose call do nothing. Clearing
            // Source first drops the view's reference to the displayed bitmap.
            if ((isDisposable) && (image != null))
            {
                if (image.Source != null)
                {
                    image.Source = null;
                }
                image = null;
            }
        }
        #endregion       
        #region Button Event Handler

        /// <summary>
        /// Occurs when the Cancel button is clicked.
        /// </summary>
        /// <param name="sender">This parameter gives information about Object.</param>
        /// <param name="e">This parameter gives required information about event.</param>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // With no subscriber attached, clicking Cancel does nothing instead of throwing.
            if(_OnClose != null)
            {
                _OnClose();
            }
        }
        #endregion

        #region Private Variable

        /// <summary>
        /// Resource key of the device name header.
        /// </summary>
        private const string LABEL_HEADER = "res_headerDevice";

        /// <summary>
        /// Resource key of the device version header.
        /// </summary>
        private const string LABEL_VERSION = "res_headerDeviceVersion";

        /// <summary>
        /// A private variable needed to log GD88 DDU
        /// </summary>
        private ILogger _Log;

        /// <summary>
        /// A private variable needed to communicate with GD88 Device
        /// </summary>
        private IClientDevice _Device;

        /// <summary>
        /// Holds reference to <see cref="DeviceGD88Series.Controls.IDeviceUIView.Close"/>.
        /// </summary>
        private CloseEventDelegate _OnClose;

        /// <summary>
        /// A private member variable that holds InvokeId for the active session.
        /// </summary>
        private string _InvokeId = string.Empty;
        #endregion
    }
}
