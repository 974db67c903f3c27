using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using uDPI;
using uDPI.Common;
using uDPI.Core;
using uDPI.DataTypes;
using uDPI.Device;
using uDPI.Interfaces;
using uDPI.Log;
using uDPI.Util;
using uDTM.Common;
using uDTM.Core;
using uDTMBase.Common;
using uDTMBase.DeviceDtm.DeviceModel;
using DeviceGD88Series.Controls;


namespace DeviceGD88Series.UI
{
    /// <summary>
    /// This class load the device specific UI and handle the UI events
    /// </summary>
    public class UIDeviceModel : IUDeviceDtmUIModel, IDisposable
    {
        #region -- Field Variables --

        private IClientDevice _Device;
        private ILogger _Log;
        private DtmInfo _DtmInfo;
        private IUDtmUIConnector _DtmUIConnector;
        private IDeviceUIView _View;
        /// <summary>
        /// This is never shown. It exists so that its Dispatcher, bound to the thread that
        /// constructs the model, can run view creation on that thread.
        /// </summary>
        private System.Windows.Controls.ProgressBar _ProgressBar;

        #endregion



        #region -- Properties --

        public OperationMode OperationMode { get; set; }
        #endregion

        #region -- Constructor --

        /// <summary>
        /// Constructor to create UIModel instance
        /// </summary>
        /// <param name="dtmUIConnector"></param>
        public UIDeviceModel(IUDtmUIConnector dtmUIConnector)
        {
            _DtmUIConnector = dtmUIConnector;
            _ProgressBar = new System.Windows.Controls.ProgressBar();
        }

        #endregion

        #region -- Public Interface --

        public ILogger InitializeLogger()
        {
            // Logs go to a DeviceGD88Series folder under the user's local application data. Other
            // members log through _Log, so this must be called before them.
            string logFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "DeviceGD88Series");
            _Log = new Logger("DPI", logFolder);
            return _Log;
        }

        /// <summary>
        /// This method is used to communicate the online state change to device and view
        /// </summary>
        /// <param name="result"></param>
        public void OnlineStateChanged(bool result)
        {
            // The view is notified before the device. Either one may be absent and is then
            // skipped.
            if (_View != null)
                _View.OnOnlineStateChanged(result);

            if (_Device != null)
                _Device.OnOnlineStateChange(result);
        }

        /// <summary>
        /// This method is used to update the language chnage to device.
        /// </summary>
        /// <param name="languageId"></param>
        /// <returns></returns>
        public bool LanguageChanged(int languageId)
        {
            if (_Device == null || _Device.ResourceProvider == null || _Device.DeviceDefinition == null)
            {
                _Log.Error("UIDeviceMode::LanguageChanged: Failed to update the language, Device instance is null", LogType.Error);
                return false;
            }
            if (_Device.DeviceDefinition.SupportedLanguages == null || _Device.DeviceDefinition.SupportedLanguages.Lanuguages == null)
            {
                _Log.Error("UIDeviceMode::LanguageChanged: Failed to update the language, Supported language is not defined for loaded device dtm", LogType.Error);
                return false;
            }
            // Language codes are held as strings, so the id is compared by its decimal text, for
            // example 1033 becomes "1033". Find returns the first match.
            Language language = this._Device.DeviceDefinition?.SupportedLanguages.Lanuguages.Find(L => L.Code.Equals(languageId.ToString()));
            if (language == null || language.Culture == null)
            {
                _Log.Error($"UIDeviceMode::LanguageChanged: Failed to update the language, Unable to get the Culture code for language Id {languageId}", LogType.Error);
                return false;
            }
            _Device.ResourceProvider.LoadLanguageCulture(language.Culture);

            return true;
        }

        /// <summary>
        /// This method is invoked when device is disconnected.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool OnDeviceDisconnect(bool result)
        {
            // This ignores its argument and always reports true.
            return true;
        }

        /// <summary>
        /// This method is invoked when download is completed.
        /// </summary>
        /// <param name="uploadSuccess"></param>
        public void OnUploadFinished(bool uploadSuccess)
        {
            // The view is refreshed whether or not the upload succeeded.
            if (this._View != null)
                this._View.Refresh();
        }

        /// <summary>
        /// This method returns the DtmBOConnector for BO connectivity.
        /// </summary>
        /// <returns></returns>
        public IUDtmBOConnector GetDtmBOConnector()
        {
            // Each call returns a new connector that refers back to this model.
            return new DeviceGD88BOConnector(this);
        }

        /// <summary>
        /// This method is invoked to load the DTM UI
        /// </summary>
        /// <param name="invokeId"></param>
        /// <param name="dtmInfo"></param>
        /// <param name="menu"></param>
        /// <param name="loadViewCallback"></param>
        /// <param name="callBack"></param>
        /// <param name="asyncState"></param>
        /// <returns></returns>
        public IAsyncResult BeginLoadDeviceUI(string invokeId, DtmInfo dtmInfo, string menu, LoadViewCallback loadViewCallback, AsyncCallback callBack, object asyncState)
        {
            // The delegate's BeginInvoke runs this on a pool thread. The value returned is
            // whatever result holds when BeginInvoke returns, while the queued work sets it later
            // on the dispatcher thread.
            Func<bool> action = () =>
            {
                bool result = false;
                // Background priority lets input and rendering on the dispatcher run before the
                // view is built.
                _ProgressBar.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    //Create Device instance
                    InitializeDevice(dtmInfo);

                    // Only the exact, case-sensitive menu "About" gets AboutView. Every other menu
                    // string gets DeviceUIView.
                    if (menu == "About")
                    {
                        _View = new AboutView(_Device, _Log);
                    }
                    else
                    {
                        _View = new DeviceUIView(_Device, _Log);
                    }
                    //Initialize the Device UI View
                    result = _View.Initialize(menu);
                    if (result)
                    {
                        // The callback runs on the dispatcher thread, which lets the container add
                        // WinForms controls from it.
                        loadViewCallback(_View);
                    }
                    else
                    {
                        // _Device can be null here when the factory returned none, so no message
                        // is shown in that case.
                        _Device?.ShowMessageBox("Failed to initialize the view");
                        loadViewCallback(null);
                    }
                }));
                return result;
            };
            // The delegate itself is passed as AsyncState so the End method can recover it and
            // call EndInvoke. The asyncState parameter is not used.
            return action.BeginInvoke(callBack, action);
        }

        /// <summary>
        /// End Load Device UI
        /// </summary>
        /// <param name="asyncResult"></param>
        /// <returns></returns>
        public bool EndLoadDeviceUI(IAsyncResult asyncResult)
        {
            // This accepts only results from BeginLoadDeviceUI. EndInvoke blocks until the
            // delegate finishes and rethrows any exception it raised.
            return (asyncResult.AsyncState as Func<bool>).EndInvoke(asyncResult);
        }

        /// <summary>
        /// This method is invoked to unload the Device DTM UI
        /// </summary>
        /// <param name="invokeId"></param>
        /// <param name="callBack"></param>
        /// <param name="asyncState"></param>
        /// <returns></returns>
        public IAsyncResult BeginUnloadDeviceUI(Guid invokeId, AsyncCallback callBack, object asyncState)
        {
            Func<bool> action = () =>
            {
                // Only the device is released here, on a pool thread. The view remains until
                // Dispose.
                _Device?.Dispose();
                _Device = null;
                return true;
            };
            return action.BeginInvoke(callBack, action);
        }

        /// <summary>
        /// End Unload Device UI
        /// </summary>
        /// <param name="asyncResult"></param>
        /// <returns></returns>
        public bool EndUnloadDeviceUI(IAsyncResult asyncResult)
        {
            return (asyncResult.AsyncState as Func<bool>).EndInvoke(asyncResult);
        }
        #endregion

        #region -- Private Methods -- 

        /// <summary>
        /// Build AssemblyPackageInformation for device UI
        /// </summary>
        /// <returns></returns>
        private AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            // This reads _DtmInfo, so InitializeDevice must assign it before calling here.
            return new AssemblyPackageInformation("DeviceGD88Series.Package", "1.0.0.0", "FA0B4E829BD7C69C", _DtmInfo.Path);
        }

        /// <summary>
        /// Initialize the device
        /// </summary>
        /// <returns></returns>
        private bool InitializeDevice(DtmInfo dtmInfo)
        {
            // Set dtm info
            this._DtmInfo = dtmInfo;

            // Get AssemblyPackageInformation
            AssemblyPackageInformation package = this.GetPackageAssemblyInfo();
            // Create Interface with frameUI and DTMUIConnector
            DeviceGD88FrameUi frameUi = new DeviceGD88FrameUi(this._DtmUIConnector, this._Log);

            _Device = DeviceFactory.CreateDevice(_DtmInfo.LanguageID, _DtmInfo?.Name, package, frameUi);

            if (_Device == null)
            {
                this._Log.Error("UIDeviceModel::InitializeDevice:Failed to create the IClient Device instance, devicefactory return null", LogType.Error);
                return false;
            }

            // If Initialize fails, _Device stays assigned and is still handed to the view.
            bool bResult = _Device.Initialize();
            if (!bResult)
            {
                this._Log.Error("UIDeviceModel :: InitializeDevice: Build Device Failed.", LogType.Error);
            }
            return bResult;
        }
        #endregion

        #region -- IDisposable Support --

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Cleanup happens only on the explicit path, because there is no finalizer. Clearing each
        /// field after disposing it keeps a second call from disposing it again.
        /// </summary>
        private void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (_View != null)
                {
                    _View.Dispose();
                    _View = null;
                }

                if (_Device != null)
                {
                    _Device.Dispose();
                    _Device = null;
                }

                _DtmInfo = null;
                _Log = null;
            }
        }
        #endregion
    }
}
