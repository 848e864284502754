/*
 * Exercises tag reads against the online service. Each test builds a product from a tag uid and
 * payload, calls one of the read methods, and checks the returned StatusLettura along with the
 * product data filled in from the service. The cases cover a genuine read in several variants, a
 * lookup by product id, clones, unregistered and invalid tags, and a dispatcher that falls back to
 * the base server.
 */
using System.Linq;
using System.Threading.Tasks;
using CoreAutentico.crypto;
using CoreAutentico.model;
using Plugin.NFC;
using Xunit;

namespace NordeRa.Tests
{
    [Collection("Dispositivo")]
    public class LetturaOnlineTests
    {
        const string Uid = "04A1B2C3D4E5F6";
        const string Payload = "E+9NrZXeD1/rfZc2CjHEdRNTtElADyskF5f0CkBvCbY=";

        /// <summary>
        /// xUnit creates a new instance for every test, so each test runs after Ambiente.Online.
        /// </summary>
        public LetturaOnlineTests() => Ambiente.Online();

        /// <summary>
        /// Uses the payload as given, without ciphering it, so a test can pair any uid with any
        /// payload.
        /// </summary>
        static AutenticoProdotto Prodotto(string uid, string payload)
            => new AutenticoProdotto { AutenticoTAG = new AutenticoTAG { TagInfo = Tag.Info(uid, payload) } };

        [Fact]
        public async Task Autentico_MostraIlVinoESalvaLaLettura()
        {
            var p = Prodotto(Uid, Payload);
            Assert.Equal(StatusLettura.VALIDO_ONLINE, await p.LetturaProdotto("it"));
            Assert.Equal("Rocca Rubia", p.DatiProdotto.Nome);
            Assert.Equal("L2301", p.DatiProdotto.Lotto);
            Assert.Equal("Vitigno: Carignano", p.DatiProdotto.Info[0]);
            Assert.Equal("https://winery.example/img/rocca_rubia2.png", p.DatiProdotto.Imgs[1].Uri.ToString());
            // The service must also have stored this read with status 1 for this uid.
            await Ambiente.Ricevuti("letture", l => (string)l["uid"] == Uid && (string)l["status_lettura"] == "1" && (string)l["latitudine"] == "39.16");

            // Each read variant uses a fresh product, so DatiProdotto left by the earlier read
            // plays no part in these checks.
            var telleTo = Prodotto(Uid, Payload);
            Assert.Equal(StatusLettura.VALIDO_ONLINE, await telleTo.LetturaProdottoTelleTo("en", "2021"));
            Assert.Equal("Grape: Carignano", telleTo.DatiProdotto.Info[0]);

            var conceria = Prodotto(Uid, Payload);
            Assert.Equal(StatusLettura.VALIDO_ONLINE, await conceria.LetturaProdottoConceria("it"));
            Assert.False(string.IsNullOrEmpty(conceria.DatiProdotto.Str_crittografica));

            var perId = new AutenticoProdotto();
            Assert.Equal(1, (int)(await perId.GetProdotto("2", "it"))["status"]);
            Assert.Equal("Shardana", perId.DatiProdotto.Nome);
            Assert.Equal("ND", perId.DatiProdotto.Lotto);
        }

        [Fact]
        public async Task Stati_CloneNonRegistratoNonValido()
        {
            // The payload is the same but the uid differs in its last byte; because the payload is
            // bound to its uid, the read gives CLONE.
            Assert.Equal(StatusLettura.CLONE, await Prodotto("04A1B2C3D4E5F7", Payload).LetturaProdotto("it"));

            var sconosciuto = new AutenticoProdotto { AutenticoTAG = Tag.Autentico("04998877665544", "0009-rrubia-L1-2021-1") };
            Assert.Equal(StatusLettura.VALIDO_NONSALVATO, await sconosciuto.LetturaProdotto("it"));

            Assert.Equal(StatusLettura.NON_VALIDO, await Prodotto("04998877665544", "bm9uIHZhbGlkbw==").LetturaProdotto("it"));
        }

        [Fact]
        public async Task DispatcherSconosciuto_RipiegaSulBase()
        {
            var p = Prodotto("04112233445566", "JPCLDDXr+HmfD1/chtzieBrQo1AFwY4KI6Me9Qh2PMG=");
            // The dispatcher id read from the payload is 9, yet the read succeeds against the base
            // server URL.
            Assert.True(p.ControlloCrittografia());
            Assert.Equal("9", p.AutenticoTAG.Dispatcher);
            Assert.Equal(StatusLettura.VALIDO_ONLINE, await p.LetturaProdotto("it"));
            Assert.Equal("https://winery.example/api/", p.ServerName);
            Assert.Equal("Villa Solais", p.DatiProdotto.Nome);
        }
    }
}
