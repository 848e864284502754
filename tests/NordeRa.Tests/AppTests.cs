/*
 * Drives the whole app end to end: each test starts a phone with its own data folder through
 * Accendi, sends it text commands with Fai and checks the screen text the phone prints. Some tests
 * then poll the service's received lists through Ambiente.Ricevuti. Accendi puts the connection
 * settings and device state back through Ambiente.Online before every start, so one test's network
 * or permission changes don't carry into the next. That state is static and shared, so the class
 * sits in the Dispositivo collection, where xUnit runs its tests one at a time. LavoriTests reuses
 * the tag constant and the three helpers through a static import.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using NordeRa.Phone;
using Xamarin.Essentials;
using Xunit;

namespace NordeRa.Tests
{
    // The app as it joins itself: new App() on the headless platform, driven through the phone
    // stand-in as a user would, against the stand-in service.
    [Collection("Dispositivo")]
    public class AppTests
    {
        /// <summary>
        /// The arguments of a tag command, separated by spaces: the uid in hex, the service's base
        /// address and the payload in base64. The tests treat this as the genuine tag; the same
        /// payload under a changed uid is expected to fail verification.
        /// </summary>
        public const string Autentico = "04A1B2C3D4E5F6 https://winery.example E+9NrZXeD1/rfZc2CjHEdRNTtElADyskF5f0CkBvCbY=";

        /// <summary>
        /// A fresh temporary folder gives each phone empty storage; reusing one folder across
        /// starts, as the pop-up test does, keeps what the first start saved.
        /// </summary>
        public static string NuovaCartella() => Directory.CreateTempSubdirectory("telefono").FullName;

        /// <summary>The app started on a phone online, past the intro pop-up of a first launch.</summary>
        public static async Task<Telefono> Accendi(string cartella = null)
        {
            // Runs before Avvia so the phone starts with the service addresses, network,
            // permissions and position at their defaults, whatever an earlier test left. It also
            // clears any store version, so a test that needs one calls Avvia itself.
            Ambiente.Online();
            var t = await Telefono.Avvia(cartella ?? NuovaCartella());
            // When no pop-up is open nothing is sent, so a reused folder starts straight on the
            // home page.
            if (Xamarin.CommunityToolkit.UI.Views.Popup.Aperto != null)
                await t.Comando("back");
            return t;
        }

        public static async Task<string> Fai(Telefono t, string comando)
        {
            // A step counts only if Comando gives null; any other result fails the test at this
            // command, before the screen is read.
            Assert.Null(await t.Comando(comando));
            return await t.Schermo();
        }

        [Fact]
        public async Task Avvio_SchedeNellaLinguaDelTelefonoEProfiloAzzerato()
        {
            string cartella = NuovaCartella();
            // The stored language is written before the start, under the phone's Documents folder.
            string profilo = Path.Combine(cartella, "Documents", "DeviceProfile.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(profilo));
            File.WriteAllText(profilo, "en\n");

            var t = await Accendi(cartella);
            string schermo = await t.Schermo();
            // Despite that stored en, the tab bar comes up in Italian with Autenticità bracketed,
            // and after the start the profile file is found empty.
            Assert.Contains("== [Autenticità] | Storia | I prodotti | Contatti", schermo);
            Assert.Contains("La rilevazione del tag NFC è attiva", schermo);
            Assert.Equal("", File.ReadAllText(profilo).Trim());
        }

        [Fact]
        public async Task Verifica_TagAutentico_DettaglioELetturaSalvataConPosizione()
        {
            var t = await Accendi();
            // The genuine tag leads to the detail page, and the screen also reports the loading
            // notice shown during the check.
            string schermo = await Fai(t, "tag " + Autentico);
            Assert.Contains("Pagina: DettaglioPage_new", schermo);
            Assert.Contains("Rocca Rubia", schermo);
            Assert.Contains("Dispositivo: Caricamento mostrato: Verifico il tag...", schermo);
            // The reading may reach the service after the page shows. The test polls the service's
            // list for about ten seconds, looking for this uid with the latitude that
            // Ambiente.Online gives the phone.
            await Ambiente.Ricevuti("letture", l => (string)l["uid"] == "04A1B2C3D4E5F6" && (string)l["latitudine"] == "39.16");
        }

        [Fact]
        public async Task Verifica_OgniEsitoPortaAllaSuaPagina()
        {
            var t = await Accendi();
            string schermo = await Fai(t, "tag 04998877665544 https://winery.example bm9uIHZhbGlkbw==");
            Assert.Contains("Pagina: ErrorePage_new", schermo);
            Assert.Contains("Tag non valido", schermo);

            // Repeating the read returns to the home page, so the next tag can be read.
            schermo = await Fai(t, "tap Ripeti la lettura");
            Assert.Contains("Pagina: HomePage_new2", schermo);
            // The genuine payload under a uid whose last byte is changed; CryptoTests shows that
            // this no longer passes the payload check. It ends as a failed verification.
            schermo = await Fai(t, "tag 04A1B2C3D4E5F7 https://winery.example E+9NrZXeD1/rfZc2CjHEdRNTtElADyskF5f0CkBvCbY=");
            Assert.Contains("Verifica non riuscita", schermo);

            await Fai(t, "back");
            // With the network off, the genuine tag goes to the offline page, which still shows
            // the wine's name, here in capitals.
            await t.Comando("network off");
            schermo = await Fai(t, "tag " + Autentico);
            Assert.Contains("Pagina: OfflinePage_new", schermo);
            Assert.Contains("ROCCA RUBIA", schermo);

            await Fai(t, "back");
            // Offline, the unknown payload gives a failed check rather than the invalid-tag page
            // seen online.
            schermo = await Fai(t, "tag 04998877665544 https://winery.example bm9uIHZhbGlkbw==");
            Assert.Contains("Verifica non riuscita", schermo);
        }

        [Fact]
        public async Task Dettaglio_FotoSfoglianoInCerchioIdCopiatoEPdf()
        {
            var t = await Accendi();
            string schermo = await Fai(t, "tag " + Autentico);
            // The detail shows the tag's lot and the wine's description, and opens on the first of
            // its three photos.
            Assert.Contains("L2301", schermo);
            Assert.Contains("Rosso rubino intenso", schermo);
            Assert.Contains("rocca_rubia1.png", schermo);
            // Traced: swiping right from photo 1 wraps to photo 3; swiping left moves forward,
            // from 3 back to 1 and then on to 2.
            Assert.Contains("rocca_rubia3.png", await Fai(t, "swipe right"));
            Assert.Contains("rocca_rubia1.png", await Fai(t, "swipe left"));
            Assert.Contains("rocca_rubia2.png", await Fai(t, "swipe left"));

            // Tapping the uid puts it on the clipboard; the PDF button opens the sheet address
            // from the service's product answer.
            Assert.Contains("Dispositivo: Testo copiato: 04A1B2C3D4E5F6", await Fai(t, "tap 04A1B2C3D4E5F6"));
            Assert.Contains("Dispositivo: URL aperto: https://products.example/uploads/photo/rocca_rubia.pdf", await Fai(t, "tap Scheda PDF del prodotto"));
        }

        [Fact]
        public async Task ListaProdotti_DalServizioEAvvisoSenzaRete()
        {
            var t = await Accendi();
            // The list tab shows the wines the service returns, each with its classification; a
            // refresh asks again.
            string schermo = await Fai(t, "tab I prodotti");
            Assert.Contains("Villa di Chiesa", schermo);
            Assert.Contains("Vermentino di Sardegna DOC", schermo);
            Assert.Contains("Shardana", await Fai(t, "refresh"));

            await t.Comando("network off");
            // With the network off, a refresh gives the not-connected dialog.
            Assert.Contains("Dialogo: Il dispositivo non è connesso alla rete", await Fai(t, "refresh"));
        }

        [Fact]
        public async Task ContattiEStoria_AprireIlSitoIlTelefonoLaMail()
        {
            var t = await Accendi();
            // The contact buttons each hand off to the device, which reports the site opened, the
            // number dialled and the mail link opened.
            Assert.Contains("La cantina nasce dal lavoro", await Fai(t, "tab Storia"));
            await Fai(t, "tab Contatti");
            Assert.Contains("Dispositivo: URL aperto: https://winery.example/", await Fai(t, "tap Visita il sito"));
            Assert.Contains("Dispositivo: Numero chiamato: +390781000000", await Fai(t, "tap Chiama"));
            Assert.Contains("Dispositivo: URL aperto: mailto:info@winery.example", await Fai(t, "tap Scrivi una e-mail"));
        }
    }
}
