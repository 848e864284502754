/*
 * Static wrapper around the NFC plugin. It picks the NFC implementation by platform and keeps the
 * last read AFI and tamper status. Clear resets those two values, and SetConfiguration hands
 * localized dialog and error texts to whichever implementation Current resolves to.
 */
using Plugin.NFC;
using Xamarin.Forms;
using NordeRa.v3.resources;

namespace NordeRa.v3.models
{
    public static class CrossNFCext
    {
        /// <summary>
        /// On Android this is the plugin's own CrossNFC.Current. On other platforms it is
        /// Current_ios, which stays null until something assigns it.
        /// </summary>
        public static Plugin.NFC.INFC Current {
            get
            {
                if(Device.RuntimePlatform == "Android")
                {
                    return CrossNFC.Current;
                }
                else
                {
                    return Current_ios;
                }
            }

            // Assignments to Current are ignored; set Current_ios instead.
            set {}
        }
        public static Plugin.NFC.INFC Current_ios { get; set; }

        #region readUID
        
        public static byte AFI { get; set; }

        public enum TamperStatus
        {
            NotSupported = 0,
            Closed = 1,
            Open = 2,
            NotAvailable = 3,
            TAMPER_INFECT = 4,
            /// <summary>
            /// The TAMPER_ names are aliases with the same values as Closed, Open and NotAvailable,
            /// so the two names in each pair compare equal.
            /// </summary>
            TAMPER_CLEAN = Closed,
            TAMPER_OPEN = Open,
            NOTAG = NotAvailable,
        };

        public static TamperStatus TAMPER { get; set; }

        /// <summary>
        /// Resets the stored state to 0 and NotSupported before a new read.
        /// </summary>
        public static void Clear()
        {
            AFI = 0;
            TAMPER = TamperStatus.NotSupported;
        }

        #endregion

        #region readRAW

        public static void SetConfiguration()
        {
            // The messages are taken from Lang when this runs, so they follow the current culture
            // at that moment.
            Current.SetConfiguration(new Plugin.NFC.NfcConfiguration
            {
                Messages = new Plugin.NFC.UserDefinedMessages
                {
                    NFCDialogAlertMessage = Lang.NFCDialogAlertMessage,
                    NFCErrorRead = Lang.NFCErrorRead,
                    NFCErrorEmptyTag = Lang.NFCErrorEmptyTag,
                    NFCErrorNotSupportedTag = Lang.NFCErrorNotSupportedTag,
                    NFCSuccessRead = Lang.NFCSuccessRead,   
                }
            });
        }

        #endregion
    }
}
