using System;
using CoreAutentico.crypto;
using CoreAutentico.model;
using Plugin.NFC;

namespace NordeRa.Tests
{
    // Tags as the maker writes them: a first record, then the payload ciphered for the uid.
    static class Tag
    {
        public static byte[] Bytes(string hex) => Convert.FromHexString(hex);

        public static AutenticoTAG Autentico(string uid, string campi)
            => new AutenticoTAG { TagInfo = Info(uid, AESCrypt.Encrypt(CryptoPassword.BuildUid(uid).ToLower(), campi)) };

        public static TagInfo Info(string uid, string payload)
            => new TagInfo(Bytes(uid), new NFCNdefRecord { Message = "https://winery.example" }, new NFCNdefRecord { Message = payload });
    }
}
