/*
 * Holds the result of AESCrypt.Decrypt: it starts as NOT_VALID with an empty Payload until
 * decryption succeeds.
 */
using System;

namespace CoreAutentico.crypto
{
    public class CryptoObject
    {
        public Exception Exception { get; set; }
        public string Payload { get; set; }
        public CryptoStatus Status { get; set; }
        public CryptoObject()
        {
            Payload = "";
            Status = CryptoStatus.NOT_VALID;
        }
    }
}
