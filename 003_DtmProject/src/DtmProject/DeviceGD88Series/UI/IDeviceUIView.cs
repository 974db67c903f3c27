using System;

namespace DeviceGD88Series.Controls
{
    /// <summary>
    /// Delegate of the request of a view to close its ActiveX control.
    /// </summary>
    public delegate void CloseEventDelegate();

    /// <summary>
    /// A view of the device that the ActiveX control hosts.
    /// </summary>
    public interface IDeviceUIView : IDisposable
    {
        /// <summary>
        /// An event to close the view's ActiveX control.
        /// </summary>
        event CloseEventDelegate Close;

        /// <summary>
        /// Initializes the view for the menu; false when it can't be shown.
        /// </summary>
        bool Initialize(string menuName);

        /// <summary>
        /// Tells the view that the device went online or offline.
        /// </summary>
        void OnOnlineStateChanged(bool state);

        /// <summary>
        /// Shows the device's data anew.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Prepares the view to be released.
        /// </summary>
        bool PrepareToRelease();
    }
}
