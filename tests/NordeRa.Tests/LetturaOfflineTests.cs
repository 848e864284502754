/*
 * Verifies the offline read: with no network access, a payload ciphered for the tag's uid gives
 * OFFLINE_AUTENTICO, and a payload that is not gives OFFLINE.
 */
using System.Threading.Tasks;
using CoreAutentico.model;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xunit;

namespace NordeRa.Tests
{
    [Collection("Dispositivo")]
    public class LetturaOfflineTests
    {
        [Fact]
        public async Task Offline_DecideSoloLaCrittografia()
        {
            // Network access is none while the connectivity plugin still reports connected; the
            // offline results show that the first of these decides.
            Connectivity.NetworkAccess = NetworkAccess.None;
            CrossConnectivity.Current.IsConnected = true;

            var autentico = new AutenticoProdotto { AutenticoTAG = Tag.Autentico("04A1B2C3D4E5F6", "ab12-rrubia-L1-2021-7") };
            Assert.Equal(StatusLettura.OFFLINE_AUTENTICO, await autentico.LetturaProdotto("it"));

            var falso = new AutenticoProdotto { AutenticoTAG = new AutenticoTAG { TagInfo = Tag.Info("04A1B2C3D4E5F6", "bm9uIHZhbGlkbw==") } };
            Assert.Equal(StatusLettura.OFFLINE, await falso.LetturaProdotto("it"));
        }
    }
}
