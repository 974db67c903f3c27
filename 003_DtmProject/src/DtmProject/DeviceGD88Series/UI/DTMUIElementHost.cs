using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using uDPI.Log;

namespace DeviceGD88Series.UI
{
    /// <summary>
    /// A class that contains DtmUIElementHost.
    /// </summary>
    public class DTMUIElementHost : ElementHost
    {
        #region Override Method
        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ElementHost"/> control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        ///   <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The child is unhooked only on explicit disposal, while it is still a live object.
            if (disposing)
            {
                var childElement = this.Child as FrameworkElement;
                if (childElement != null)
                {
                    // This rebuilds the size-changed handler from its method name, because removal
                    // only works with an equal delegate, meaning the same target and the same
                    // method. CreateDelegate throws if that name cannot be bound on this instance.
                    SizeChangedEventHandler eventHandler = 
                        (SizeChangedEventHandler)Delegate.CreateDelegate(typeof(SizeChangedEventHandler), this, "childFrameworkElement_SizeChanged");
                    childElement.SizeChanged -= eventHandler;
                }
            }

            // The base host is disposed only after the handler has been detached from the child.
            base.Dispose(disposing);
        }
#endregion
    }
}
