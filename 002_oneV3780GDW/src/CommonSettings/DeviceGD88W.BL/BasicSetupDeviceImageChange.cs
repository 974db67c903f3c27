/*
 * Switches which device layout the widget shows, based on the device's model string. When a read
 * completes with a response in normal mode, the mediator starts a second asynchronous read of
 * Model_data. Its callback hides the default layout and shows either the F88 layout or the K88
 * layout. Each null or empty check that fails logs an error and returns before any visibility
 * changes.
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
            // A read without a response is logged and ignored, so no model lookup starts.
            if (eventArgs == null || eventArgs.Response == null)
            {
                _Log.Error("BasicSetupDeviceImageChange :: OnPostReadAction : eventArgs or eventArgs.Response is Null.");
                return;
            }
            // Only reads done in normal operation mode trigger the layout change; in other modes
            // the layout stays as it is.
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
            // Requests only the Model_data item; the callback below looks the result up by that
            // same name.
            var readSpecifiers = new DpiList<ReadSpecifier>();
            readSpecifiers.Add(new ReadSpecifier("Model_data"));
            // The visibility change happens inside this callback, after the Model_data result
            // arrives, not in the method body itself.
            _WidgetController.ReadAsync(new OperationContext { OperationMode = OperationMode.Normal }, readSpecifiers, delegate (DpiList<ReadResult> readResponse)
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
                var f88Layout = _WidgetController.GetControl("GDFLayout");
                var k88Layout = _WidgetController.GetControl("GDKLayout");
                // All three controls must exist; if any one is missing, nothing is hidden or
                // shown.
                if (f88Layout == null || k88Layout == null || defaultControl == null)
                {
                    _Log.Error("BasicSetupDeviceImageChange :: ChangeDeviceImage : f88Layout or k88Layout or defaultControl is null.");
                    return;
                }
                // Both model layouts are hidden first so that exactly one ends up visible, even
                // when an earlier read had shown the other one.
                f88Layout.Visible = false;
                k88Layout.Visible = false;
                // Only an exact, case-sensitive match with DeviceModel.F88Model picks the F88
                // layout; any other non-empty value, for example the K88 string or an unknown
                // model, falls through to the K88 layout.
                if (deviceModelType.Equals(DeviceModel.F88Model))
                {
                    f88Layout.Visible = true;
                    defaultControl.Visible = false;
                }
                else
                {
                    k88Layout.Visible = true;
                    // The default layout is hidden in both branches, so it stays hidden after the
                    // first successful lookup.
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
