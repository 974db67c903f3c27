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
    /// This class provides Device image and layout change for TELRANOR-88.
    /// </summary>
    internal class BasicSetupDeviceImageChange : WidgetMediatorBase, IWidgetMediator
    {
        #region Constructor
        public BasicSetupDeviceImageChange(string name, IWidgetController deviceWidget, ILogger logger) :
            base(name, deviceWidget, logger)
        {
        }
        #endregion

        #region Override Base Function
        public override void OnPostReadAction(object source, ReadResultItemsEventArgs eventArgs)
        {
            if (eventArgs == null || eventArgs.Response == null)
            {
                _Log.Error("BasicSetupDeviceImageChange :: OnPostReadAction : eventArgs or eventArgs.Response is Null.");
                return;
            }
            if (_WidgetController.Widget.Mode == OperationMode.Normal)
            {
                ChangeDeviceImage();
            }
        }
        #endregion Override Base Function

        #region Private Function
        /// <summary>
        /// Change Device normal Image as per Device.
        /// </summary>
        private void ChangeDeviceImage()
        {
            if (_WidgetController == null)
            {
                _Log.Error("BasicSetupDeviceImageChange :: ChangeDeviceImage : _WidgetController is Null");
                return;
            }
            var readFunc = new DpiList<ReadSpecifier>();
            readFunc.Add(new ReadSpecifier("Model_data"));
            _WidgetController.ReadAsync(new OperationContext { OperationMode = OperationMode.Normal }, readFunc, delegate (DpiList<ReadResult> readResponse)
            {
                if (readResponse == null)
                {
                    _Log.Error("BasicSetupDeviceImageChange :: ChangeDeviceImage : readResponse is null");
                    return;
                }
                ReadResult result = readResponse.Find(R => R.Name.Equals("Model_data"));
                if (result == null || result.GetValue() == null)
                {
                    _Log.Error("BasicSetupDeviceImageChange :: ChangeDeviceImage : Model_data or Model_data value is null.");
                    return;
                }
                string deviceModelType = result.GetValue().ToString();
                if (string.IsNullOrEmpty(deviceModelType))
                {
                    _Log.Error("BasicSetupDeviceImageChange :: ChangeDeviceImage : deviceModelType is null.");
                    return;
                }
                var defaultControl = _WidgetController.GetControl("GDDefaultLayout");//default
                var sddcLayout = _WidgetController.GetControl("GDFLayout");
                var sdnpLayout = _WidgetController.GetControl("GDKLayout");
                if (sddcLayout == null || sdnpLayout == null || defaultControl == null)
                {
                    _Log.Error("BasicSetupDeviceImageChange :: ChangeDeviceImage : sddcLayout or sdnpLayout or sdspLayout or sdghLayout is null.");
                    return;
                }
                sddcLayout.Visible = false;
                sdnpLayout.Visible = false;
                if (deviceModelType.Equals(DeviceModel.F88Model))
                {
                    sddcLayout.Visible = true;
                    defaultControl.Visible = false;
                }
                else
                {
                    sdnpLayout.Visible = true;
                    defaultControl.Visible = false;
                }
            });

        }
        #endregion Private Function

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

    }

}
