/*
 * Wraps a scanned NFC tag and checks it. The last record is decrypted with a key derived from the
 * tag UID, and a valid plaintext is split into the Data fields and Dispatcher.
 */
using System;
using CoreAutentico.crypto;
using Plugin.NFC;

namespace CoreAutentico.model
{
    public class AutenticoTAG : BasePropertyChanged
    {

        private ITagInfo tagInfo;
        public ITagInfo TagInfo { get { return tagInfo; } set { tagInfo = value; } }

        private string data1;
        public string Data1 { get { return data1; } set { data1 = value; } }

        private string data2;
        public string Data2 { get { return data2; } set { data2 = value; } }

        private string data3;
        public string Data3 { get { return data3; } set { data3 = value; } }

        private string data4;
        public string Data4 { get { return data4; } set { data4 = value; } }

        private string dispatcher;
        public string Dispatcher { get { return dispatcher; } set { dispatcher = value; } }
        

        /// <summary>
        /// Hex of the identifier bytes without dashes, so bytes 04 A1 give 04A1. A 7- or 8-byte
        /// identifier gives the 14 or 16 characters that BuildUid accepts. This throws if TagInfo
        /// is null.
        /// </summary>
        public string Uid => TagInfo.Identifier != null ?
            BitConverter.ToString(TagInfo.Identifier).Replace("-", string.Empty) : "ND";

        

        public AutenticoTAG()
        {

        }

        /// <summary>
        /// Returns true only if the tag has 2 or 3 records, the last record decrypts as VALID, and
        /// it splits into five fields. Every failure, including a null TagInfo, is caught and gives
        /// false.
        /// </summary>
        public bool ControlloCrittografia()
        {
            bool controllo = false;
            try
            {
                if (TagInfo.Records.Length < 2 || TagInfo.Records.Length > 3)
                    throw new Exception();
                string payload = TagInfo.Records[TagInfo.Records.Length - 1].Message;
                Console.WriteLine("payload: "+payload);

                CryptoObject obj = AESCrypt.Decrypt(payload, CryptoPassword.BuildUid(Uid));
                Console.WriteLine("obj: " + obj);

                if (obj.Status == CryptoStatus.VALID)
                {
                    payload = obj.Payload;
                    controllo = SplitData(payload);
                }
                

            } catch(Exception ex)
            {
                Console.WriteLine("Eccezione: "+ex.Message);
            }
            return controllo;
        }

        private bool SplitData(string payload)
        {
            bool res = false;
            // Fields are separated by '-', so dashes inside fields 2 to 4 are stored as '_' and
            // restored here: A-B_1-C-D-E gives Data2 = B-1. Any count other than five assigns
            // nothing.
            string[] attr = payload.Split('-');
            if (attr.Length == 5)
            {
                Data1 = attr[0];
                Data2 = attr[1].Replace('_', '-');
                Data3 = attr[2].Replace('_', '-');
                Data4 = attr[3].Replace('_', '-');
                Dispatcher = attr[4];
                res = true;
            }
            return res;
        }
        
    }
}
