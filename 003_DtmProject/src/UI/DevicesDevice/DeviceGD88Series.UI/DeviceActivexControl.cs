using Jigfdt.Fdt100;
using System;
using System.ComponentModel;
using System.Drawing;
using uDTM.Core;
using System.Linq;
using uDPI.Log;
using uDPI.Core;
using uDTM.Common;
using uDTMBase.Common;
using uDPI.Util;
using System.Runtime.InteropServices;
using DeviceGD88Series.Controls;
using uDPI.Common;

namespace DeviceGD88Series.UI
{
    /// <summary>
    /// ActiveX Container class to load the UI in DTM Framework.
    /// </summary>
    [ProgId("TalvoTix-DeviceGD88Series.UI.V10")]
    [Guid("576b5fdb-16b9-4aa1-bdac-f7b9d49ffdd9")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DeviceGD88ActivexControl : System.Windows.Forms.UserControl, IDtmActiveXControl
    {
        #region -- Properties --
        /// <summary>
        /// XAML view user control and its hosting element
        /// </summary>
        private DTMUIElementHost _ElementHost;
        protected IDeviceUIView _View;
        private string _InvokeID;
        private IUDtmUIConnector _DtmUIConnector;
        protected ILogger _Log;
        private DtmInfo _DtmInfo;
        /// <summary>
        /// variables to hold FDT Container IFdtContainer COM Interface pointer.
        /// </summary>
        private IFdtContainer _FdtContainer;
        private UIDeviceModel _UIDeviceModel;
        private OperationMode _OperationMode;
        private System.Windows.Forms.Panel panel;

        #endregion

        #region -- Constructor --
        /// <summary>
        /// Constructor of this instance.
        /// </summary>
        public DeviceGD88ActivexControl()
        {

            InitializeComponent();
        }

        #endregion


        #region -- IDtmActiveXControl  --

        /// <summary>
        /// This method first loads client device DLL and initialize its reference 
        /// into Menu class so that its available across all other classes.
        /// Initialize ActiveX controls.
        /// </summary>
        /// <param name="invokeId">Invoke ID of activeX</param>
        /// <param name="functionCall">available menu name</param>
        /// <param name="dtm">The controlling DTM object</param>
        public bool Init(string invokeId, string functionCall, IDtm dtm)
        {
            bool result = false;

            // The `as` cast yields null for a dtm that is not an IUDtmUIConnector, and the model
            // is built with that value before the checks below run. Those checks need the logger,
            // so it is created first.
            this._DtmUIConnector = (dtm) as IUDtmUIConnector;
            this._InvokeID = invokeId;
            _UIDeviceModel = new UIDeviceModel(_DtmUIConnector);

            //Initialize logger for the DTM. 
            //DTM can use their own logger.
            _Log = _UIDeviceModel.InitializeLogger();
            if (_Log == null)
            {
                return result;
            }

            // Error handling
            if (dtm == null)
            {
                return result;
            }

            if (!(dtm is IUDtmUIConnector))
            {
                return result;
            }

            var dtmBOConnector = this._UIDeviceModel.GetDtmBOConnector();

            // This seeds the ref argument with Offline. Whatever value OnActiveXInit leaves in
            // nMode becomes the operation mode.
            int nMode = Convert.ToInt32(OperationMode.Offline);

            //to get the available menu names
            string availableMenus = _DtmUIConnector.OnActiveXInit(invokeId, functionCall, dtmBOConnector, ref _FdtContainer, ref nMode);

            if (string.IsNullOrEmpty(availableMenus))
            {
                this._Log.Error("DeviceGD88ActivexControl::Init:Menu not available", LogType.Error);
                return false;
            }

            // nMode is parsed from its decimal string. Enum.Parse accepts any integer string, so a
            // number with no named OperationMode member still yields a value rather than an
            // exception.
            this._OperationMode = (OperationMode)Enum.Parse(typeof(OperationMode), nMode.ToString());
            // to get the DTMInfo
            string dtmInfo = _DtmUIConnector.GetDtmInfo();
            if (dtmInfo == null)
            {
                this._Log.Error("DeviceGD88ActivexControl::Init:DtmInfo is null", LogType.Error);
                return false;
            }
            // _DtmInfo must be set before the load below, which passes it on to build the device
            // package.
            this._DtmInfo = Serializer<DtmInfo>.Deserialize(dtmInfo);

            //Set the Operation Mode
            _UIDeviceModel.OperationMode = _OperationMode;

            // Initialize the UI with device
            IAsyncResult callBack = _UIDeviceModel.BeginLoadDeviceUI(
                invokeId,
                _DtmInfo,
                availableMenus,
                (view) =>
                {
                    // A null view means initialization failed. The panel then stays empty and
                    // Close is never subscribed.
                    if (view == null)
                    {
                        return;
                    }
                    this._View = view as IDeviceUIView;
                    // The WPF view is hosted inside the WinForms panel and fills it. If the view
                    // is not a FrameworkElement, Child is null.
                    this._ElementHost = new DTMUIElementHost { Child = (this._View as System.Windows.FrameworkElement), Dock = System.Windows.Forms.DockStyle.Fill };
                    this.panel.Controls.Add(this._ElementHost);
                    // A close raised by the view is forwarded to the frame container through
                    // OnClose.
                    this._View.Close += OnClose;
                },
                (callback) =>
                {
                }, null);

            // This wait ends when the pool delegate returns, which happens once the view work is
            // queued. The model's dispatcher belongs to the thread that constructed it, which is
            // this thread, so the view is built only after this thread is free again.
            callBack.AsyncWaitHandle.WaitOne();
            result = this._UIDeviceModel.EndLoadDeviceUI(callBack);
            return true;
        }

        /// <summary>
        /// This method releases all references to allow connection with device to close
        /// </summary>
        /// <returns>True if this DTM may be removed from memory, False if it may not.</returns>
        /// <remarks>Cannot return False in FDT 1.2</remarks>
        public bool PrepareToRelease()
        {
            // Inform View so it can also prepare for release.
            if (_ElementHost != null && _ElementHost.Child != null)
            {
                var ui = _ElementHost.Child as IDeviceUIView;
                // The view is told first so it can release its own parts before the device
                // underneath it is disposed.
                ui?.PrepareToRelease();
            }

            // The unload delegate does not use this id, so a fresh Guid is enough.
            IAsyncResult callBack = this._UIDeviceModel.BeginUnloadDeviceUI(Guid.NewGuid(), (response) =>
            {
            }, null);
            callBack.AsyncWaitHandle.WaitOne();
            // The frame is told to drop this invoke ID only when unloading reported success. The
            // shown unload always reports true.
            bool result = this._UIDeviceModel.EndUnloadDeviceUI(callBack);

            //Reset the client Reference.
            if (result)
                _DtmUIConnector.OnActiveXRelease(_InvokeID);

            return result;
        }
        /// <summary>
        /// This function clean up unmanaged code
        /// </summary>
        /// <param name="disposing">dispose status flag</param>
        protected override void Dispose(bool disposing)
        {
            // always call base class dispose
            base.Dispose(disposing);
            if (disposing)
            {
                // Dispose managed resources.
                _ElementHost = null;
                if (_View != null)
                {
                    this._View.Dispose();
                    this._View = null;
                }

                _Log = null;
                _DtmUIConnector = null;
                _UIDeviceModel?.Dispose();
                _UIDeviceModel = null;
            }
        }

        #endregion

        /// <summary>
        /// This runs when the view raises Close. Every failure is only logged, and the control
        /// stays open.
        /// </summary>
        private void OnClose()
        {
            if (_FdtContainer == null)
            {
                this._Log.Error($"DeviceGD88ActivexControl::OnActivexClose:Frame Container pointer is Null.Unable to release the ActivexControl {this._InvokeID}", LogType.Error);
                return;
            }

            // The container pointer from OnActiveXInit must also implement IFdtActiveX to accept a
            // close request.
            IFdtActiveX iFdtActiveX = _FdtContainer as IFdtActiveX;
            if (iFdtActiveX == null)
            {
                this._Log.Error("DeviceGD88ActivexControl::OnActivexClose : IFdtActiveX is NULL. Not able to close the ActiveX control.", LogType.Error);
                return;
            }

            bool isClosed = iFdtActiveX.CloseActiveXControlRequest(this._InvokeID);
            if (!isClosed)
            {
                this._Log.Error($"DeviceGD88ActivexControl::OnActivexClose: Frame container rejecting CloseActiveXControlRequest for the invoke ID: {this._InvokeID}", LogType.Error);
            }
        }

        /// <summary>
        /// Builds the hosting panel of this control.
        /// </summary>
        private void InitializeComponent()
        {
            this.Size = new System.Drawing.Size(750, 600);
            this.panel = new System.Windows.Forms.Panel();
            this.SuspendLayout();

            // panel
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(750, 600);
            this.panel.TabIndex = 0;

            // DeviceGD88ActivexControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DeviceGD88ActivexControl";
            this.Controls.Add(this.panel);
            this.ResumeLayout(false);
        }
    }
}
