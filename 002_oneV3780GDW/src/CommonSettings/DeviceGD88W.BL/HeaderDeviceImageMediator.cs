/*
 * Shows the header image that matches the device model. The constructor activates the widget
 * controller. Each OnWidgetActivate call starts an asynchronous read of Model_data, and the
 * callback hides the default image and shows either the F88 or the K88 image. Each failed null or
 * empty check logs an error and returns without changing any image.
 */
using System;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Delegates;
using uDPI.Log;
using uDPI.UI;
using uDPI.UI.Mediators;

namespace DeviceGD88Series.BL
{
    /// <summary>
    ///  This class shows the header device image that matches the device model.
    /// </summary>
    internal class HeaderDeviceImageMediator : WidgetMediatorBase, IWidgetMediator
    {
        #region Constructor
        public HeaderDeviceImageMediator(string name, IWidgetController deviceWidget, ILogger logger) :
            base(name, deviceWidget, logger)
        {
            _Log = logger;
            if (_WidgetController == null)
            {
                _Log.Error("HeaderDeviceImageMediator ::_WidgetController is Null");
                return;
            }
            // Activation happens once, at construction, and only when a controller is present.
            _WidgetController.Activate();
        }
        #endregion

        #region Override Base Function
        /// <summary>
        /// Function is executed when device level widget is activated
        /// </summary>
        public override void OnWidgetActivate()
        {
            // Each activation reads the model again, so the image follows the current device
            // whenever the widget becomes active.
            UpdateDTMHeaderImage();
        }
        #endregion Override Base Function

        #region implement IWidgetMediator interface
        string IWidgetMediator.Name
        {
            get
            {
                return base.Name;
            }
        }

        void IDisposable.Dispose()
        {
            base.Dispose();
        }
        #endregion implement IWidgetMediator interface

        #region Private function

        /// <summary>
        /// This function updates the dtmHeader image.
        /// </summary>
        private void UpdateDTMHeaderImage()
        {
            var readSpecifiers = new DpiList<ReadSpecifier>();
            readSpecifiers.Add(new ReadSpecifier("Model_data"));

            if (_WidgetController == null)
            {
                _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : _WidgetController is Null");
                return;
            }
            // Image visibility is changed only inside this callback, after the Model_data result
            // arrives.
            _WidgetController.ReadAsync(new OperationContext { OperationMode = OperationMode.Normal }, readSpecifiers, delegate (DpiList<ReadResult> readResponse)
            {
                if (readResponse == null)
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : readResponse is null");
                    return;
                }
                //Get Device Model type
                ReadResult result = readResponse.Find(R => R.Name.Equals("Model_data"));
                // A missing Model_data item and a null value are handled the same way: logged,
                // with the images left as they were.
                if (result == null || result.GetValue() == null)
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : Model_data or Model_data value is null.");
                    return;
                }
                string deviceModelType = result.GetValue().ToString();
                if (string.IsNullOrEmpty(deviceModelType))
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : deviceModelType is null.");
                    return;
                }
                //Get UI Controls
                var k88Control = _WidgetController.GetControl("ModelKImage");
                var f88Control = _WidgetController.GetControl("ModelFImage");
                var defaultControl = _WidgetController.GetControl("DefaultImage");
                // If any of the three image controls is missing, none of them is touched.
                if (k88Control == null || f88Control == null || defaultControl == null)
                {
                    _Log.Error("HeaderDeviceImageMediator :: UpdateDTMHeaderImage : k88Control or f88Control or defaultControl is null.");
                    return;
                }
                //Update Image
                k88Control.Visible = false;
                // Hiding both model images first leaves exactly one visible afterwards, even if an
                // earlier activation showed the other.
                f88Control.Visible = false;
                // Exact, case-sensitive match: only DeviceModel.F88Model selects the F88 image,
                // and any other non-empty value, for example the K88 string or an unrecognised
                // model, shows the K88 image.
                if (deviceModelType.Equals(DeviceModel.F88Model))
                {
                    f88Control.Visible = true;
                    defaultControl.Visible = false;
                }
                else
                {
                    // The default image is hidden in both branches, so it stays hidden after the
                    // first successful lookup.
                    k88Control.Visible = true;
                    defaultControl.Visible = false;
                }


            });
        }
        #endregion Private function
    }

}
