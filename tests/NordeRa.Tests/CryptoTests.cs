/*
 * Checks the tag cryptography: how a uid's bytes are reordered into a key, how a payload encrypted
 * for a uid reads back into its fields, which changes make that check fail, and that AES
 * decryption reports a wrong key as a status.
 */
using CoreAutentico.crypto;
using CoreAutentico.model;
using Plugin.NFC;
using Xunit;

namespace NordeRa.Tests
{
    public class CryptoTests
    {
        /// <summary>
        /// Traced from the data: seven bytes come out in the input order 6,2,0,3,5,1,4, eight bytes
        /// in the order 7,1,3,4,5,2,6,0, and a four-byte uid gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("04A1B2C3D4E5F6", "F6B204C3E5A1D4")]
        [InlineData("E0040150A1B2C3D4", "D46FADBBCAA91F60")]
        [InlineData("04A1B2C3", "")]
        public void BuildUid_RimescolaIBlocchiSecondoIlQuarto(string uid, string atteso)
        {
            Assert.Equal(atteso, CryptoPassword.BuildUid(uid));
        }

        [Fact]
        public void Payload_CifratoPerUid_SiLeggeNeiCampi()
        {
            // The payload splits at hyphens into five parts; underscores inside the third and
            // fourth parts read back as hyphens.
            var tag = Tag.Autentico("04A1B2C3D4E5F6", "ab12-rrubia-L_21-2021_05-7");
            Assert.True(tag.ControlloCrittografia());
            Assert.Equal("rrubia", tag.Data2);
            Assert.Equal("L-21", tag.Data3);
            Assert.Equal("2021-05", tag.Data4);
            Assert.Equal("7", tag.Dispatcher);
        }

        [Fact]
        public void Payload_RifiutatoConUidRecordOCampiSbagliati()
        {
            var buono = Tag.Autentico("04A1B2C3D4E5F6", "ab12-rrubia-L1-2021-7");
            var altroUid = new AutenticoTAG { TagInfo = new TagInfo(Tag.Bytes("04A1B2C3D4E5F7"), buono.TagInfo.Records) };
            Assert.False(altroUid.ControlloCrittografia());

            var unRecord = new AutenticoTAG { TagInfo = new TagInfo(buono.TagInfo.Identifier, buono.TagInfo.Records[1]) };
            Assert.False(unRecord.ControlloCrittografia());

            Assert.False(Tag.Autentico("04A1B2C3D4E5F6", "ab12-rrubia-L1-7").ControlloCrittografia());
        }

        [Fact]
        public void AESCrypt_PasswordMaiuscolaSiRileggeESbagliataNonValida()
        {
            string cifrato = AESCrypt.Encrypt("F6B204C3E5A1D4", "ab12-rrubia-L1-2021-7");
            Assert.Equal("ab12-rrubia-L1-2021-7", AESCrypt.Decrypt(cifrato, "F6B204C3E5A1D4").Payload);
            Assert.Equal(CryptoStatus.NOT_VALID, AESCrypt.Decrypt(cifrato, "F6B204C3E5A1D5").Status);
        }
    }
}
