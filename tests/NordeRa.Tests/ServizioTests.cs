/*
 * Tests the service calls that do not depend on reading a tag: listing products, saving reads
 * together with the cached uids, sending reports, and user registration, login and mail. Most
 * results are checked twice: once on the return value, and once on what Ambiente.Ricevuti finds
 * received under a given collection name.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CoreAutentico.model;
using CoreAutentico.utils;
using Xamarin.Essentials;
using Xunit;

namespace NordeRa.Tests
{
    [Collection("Dispositivo")]
    public class ServizioTests
    {
        public ServizioTests() => Ambiente.Online();

        [Fact]
        public async Task GetProdotti_ElencaIViniDelServizio()
        {
            var prodotti = await new AutenticoProdotto().GetProdotti(true);

            // The names must come in exactly this order, and the second entry's image is taken
            // from its Img.
            Assert.Equal(new[] { "Rocca Rubia", "Shardana", "Terre Brune", "Villa di Chiesa", "Villa Solais" }, prodotti.Select(p => p.Nome));
            Assert.Equal("https://winery.example/img/shardana2.png", prodotti[1].Img.Uri.ToString());
            Assert.Equal(5, (await new AutenticoProdotto().GetProdottiTelleTo("en")).Count);
        }

        [Fact]
        public async Task GetProdotti_ServizioGuasto_UnaVoceConId0()
        {
            // Pointing the dispatcher at a missing script makes the list collapse to one
            // placeholder entry with id 0.
            Connections.DispatcherUrl = "https://winery.example/nessuno.php";
            var prodotti = await new AutenticoProdotto().GetProdotti();
            Assert.Equal("0", Assert.Single(prodotti).Id);
            Assert.Equal("errore", prodotti[0].Nome);
        }

        [Fact]
        public async Task SalvaLettura_RimandaLaCacheEPoiLaSvuota()
        {
            // Seeds the cache with two pending uids joined by a semicolon.
            Preferences.Set("CacheData", "04000000000001;04000000000002");
            var p = new AutenticoProdotto { AutenticoTAG = Tag.Autentico("04A1B2C3D4E5F6", "0001-rrubia-L_2301-2021-1") };
            // As in the dispatcher test, this fills the tag's fields from the payload; its result
            // is not checked here.
            p.ControlloCrittografia();
            Assert.True(await p.GetDispatcher());
            Assert.True(await p.SalvaLettura());
            // Waits for the second cached uid; the first must have been sent as well, carrying the
            // product code from the payload.
            var letture = await Ambiente.Ricevuti("letture", l => (string)l["uid"] == "04000000000002");
            Assert.Contains(letture, l => (string)l["uid"] == "04000000000001" && (string)l["prodotto"] == "rrubia");
            // After a successful save, the cache must be empty.
            Assert.Empty(DatabaseHelper.GetCacheData());
        }

        [Fact]
        public async Task Segnalazioni_ArrivanoAlServizio()
        {
            string nota = Guid.NewGuid().ToString();
            var p = new AutenticoProdotto { AutenticoTAG = Tag.Autentico("04A1B2C3D4E5F6", "0001-rrubia-L_2301-2021-1") };
            // Only the first image is given, so base64_path_2 arrives as null.
            Assert.True(await p.SegnalaProdotto("1", nota, "1", "aW1n", "", "", "utente@example.org"));
            Assert.True(await new AutenticoProdotto().SegnalaProdotto_ext("2", nota + "ext", "2", mail: "utente@example.org", lot: "L1"));
            // Waiting on the second report means the first, which was sent earlier, should already
            // be present.
            var segnalazioni = await Ambiente.Ricevuti("segnalazioni", s => (string)s["note"] == nota + "ext");
            var prima = segnalazioni.Single(s => (string)s["note"] == nota);
            Assert.Equal("04A1B2C3D4E5F6", (string)prima["uid"]);
            Assert.Equal("aW1n", (string)prima["base64_path_1"]);
            Assert.Null(prima["base64_path_2"]);
        }

        [Fact]
        public async Task Utenti_RegistrazioneAccessoEMail()
        {
            string email = Guid.NewGuid() + "@example.org";
            var utente = new Utente();
            Assert.True(await utente.RegistraUtente(email, "segreta", "Anna", "Rossi"));
            // Registering the same email a second time must fail.
            Assert.False(await utente.RegistraUtente(email, "altra", "Anna", "Rossi"));

            var u = await utente.GetUtente(email, "segreta");
            Assert.Equal("Anna", u.Nome);
            Assert.Equal("Rossi", u.Cognome);
            // A wrong password gives null rather than a user.
            Assert.Null(await utente.GetUtente(email, "sbagliata"));

            Assert.True(await utente.SendMail("Prenotazione di " + email));
            await Ambiente.Ricevuti("mail", m => (string)m["messaggio"] == "Prenotazione di " + email);
        }
    }
}
