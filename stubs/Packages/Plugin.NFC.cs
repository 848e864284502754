// Stand-in for Plugin.NFC: the tag, its records and the listening state. There is no NFC radio
// here: the phone stand-in (or a test) holds a tag to the device with Ricevi, which reaches the
// app only while it listens, as on a phone.
using System;

namespace Plugin.NFC
{
    public class NFCNdefRecord
    {
        public string Message { get; set; }
    }

    public interface ITagInfo
    {
        byte[] Identifier { get; }
        NFCNdefRecord[] Records { get; }
    }

    public class TagInfo : ITagInfo
    {
        public TagInfo(byte[] identifier, params NFCNdefRecord[] records) { Identifier = identifier; Records = records; }
        public byte[] Identifier { get; }
        public NFCNdefRecord[] Records { get; }
    }

    public class UserDefinedMessages
    {
        public string NFCDialogAlertMessage { get; set; }
        public string NFCErrorRead { get; set; }
        public string NFCErrorEmptyTag { get; set; }
        public string NFCErrorNotSupportedTag { get; set; }
        public string NFCSuccessRead { get; set; }
    }

    public class NfcConfiguration
    {
        public UserDefinedMessages Messages { get; set; }
    }

    public delegate void NdefMessageReceivedEventHandler(ITagInfo tagInfo);

    public interface INFC
    {
        event NdefMessageReceivedEventHandler OnMessageReceived;
        void SetConfiguration(NfcConfiguration configuration);
        void StartListening();
    }

    public class NFCImplementation : INFC
    {
        public event NdefMessageReceivedEventHandler OnMessageReceived;
        public NfcConfiguration Configuration { get; private set; }
        public bool InAscolto { get; private set; }

        public void SetConfiguration(NfcConfiguration configuration) => Configuration = configuration;
        public void StartListening() => InAscolto = true;

        /// <summary>The device is switched off: nothing listens any more.</summary>
        public void Spegni()
        {
            InAscolto = false;
            OnMessageReceived = null;
        }

        /// <summary>A tag held to the device; false when nothing listens for it.</summary>
        public bool Ricevi(ITagInfo tag)
        {
            if (!InAscolto || OnMessageReceived == null)
                return false;
            OnMessageReceived(tag);
            return true;
        }
    }

    public static class CrossNFC
    {
        public static NFCImplementation Current { get; } = new NFCImplementation();
    }
}
