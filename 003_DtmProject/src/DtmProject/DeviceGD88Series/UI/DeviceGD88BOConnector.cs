using System.Linq;
using uDPI.Log;
using uDTM.Core;
using uDTM.DataTypes;

namespace DeviceGD88Series.UI
{
    /// <summary>
    /// A class to handle UIDeviceModel.
    /// </summary>
    public class DeviceGD88BOConnector : IUDtmBOConnector
    {
        #region Constructor
        /// <summary>
        /// A constructor with a parameter that holds reference to UIDeviceModel.
        /// </summary>
        /// <param name="uIDeviceModel">Reference to UIDeviceModel.</param>
        public DeviceGD88BOConnector(UIDeviceModel uIDeviceModel)
        {
            // The model is not null-checked here. Every event except UploadStarted dereferences
            // it.
            _UIDeviceModel = uIDeviceModel;
        }
        #endregion

        #region IUDtmBOConnector methods implementation

        /// <summary>
        /// A method to handle BOConnector notification from Dtm manager.
        /// <see cref="IUDtmBOConnector.NotifyDtmEvent(EventTypes, string)"/>
        /// </summary>
        /// <param name="eventType">EventType</param>
        /// <param name="eventArg">EventArg in string format.</param>
        /// <returns>false on failure, otherwise true.</returns>
        public bool NotifyDtmEvent(EventTypes eventType, string eventArg)
        {
            // Stays false for OnlineStateChanged, UploadFinished, UploadStarted, unparsable
            // arguments and unlisted event types. Only the language and disconnect cases can
            // report true.
            bool notifyEventResult = false;
            switch (eventType)
            {
                case EventTypes.OnlineStateChanged:
                    bool isOnline;
                    // bool.TryParse accepts "true" or "false" in any letter case. Any other text
                    // drops the event silently.
                    if(bool.TryParse(eventArg, out isOnline))
                    {
                        _UIDeviceModel.OnlineStateChanged(isOnline);
                    }
                break;
                case EventTypes.LanguageChanged:
                    // The initial value never reaches LanguageChanged. TryParse overwrites it, and
                    // when parsing fails the call is skipped.
                    int languageCode = 1033;
                    if(int.TryParse(eventArg, out languageCode))
                    {
                        notifyEventResult = _UIDeviceModel.LanguageChanged(languageCode);
                    }
                break;
                case EventTypes.OnlineProtocolDisconnect:
                    bool isDeviceDisconnect;
                    if (bool.TryParse(eventArg, out isDeviceDisconnect))
                    {
                        notifyEventResult = _UIDeviceModel.OnDeviceDisconnect(isDeviceDisconnect);
                    }
                break;
                case EventTypes.UploadFinished:
                    bool isUploadFinished;
                    if (bool.TryParse(eventArg, out isUploadFinished))
                    {
                        _UIDeviceModel.OnUploadFinished(isUploadFinished);
                    }
                break;
                // UploadStarted is acknowledged without any action and reports false.
                case EventTypes.UploadStarted:
                break;

            }
            return notifyEventResult;
        }
#endregion

        #region Private Variable
        /// <summary>
        /// Private Variable to hold reference to UIDeviceModel.
        /// </summary>
        private UIDeviceModel _UIDeviceModel;
        #endregion
    }
}
