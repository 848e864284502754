/*
 * Follows the app's other features from the screens a user reaches them on: awards, the tasting
 * sheet, product reports, language choice, wine selection on the home page, the store-version
 * check, sign-in and sign-up, bookings and the intro pop-up. Most tests start through the AppTests
 * helpers. Tests that check what reached the service poll Ambiente.Ricevuti for a matching entry.
 * The version and pop-up tests call Telefono.Avvia directly, because Accendi would clear the store
 * version and close the first-launch pop-up. The class shares static device state and runs in the
 * non-parallel Dispositivo collection.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CoreAutentico.utils;
using Xunit;
using static NordeRa.Tests.AppTests;

namespace NordeRa.Tests
{
    // The jobs reached from the detail page, the home page, the Accesso tab and the pop-ups.
    [Collection("Dispositivo")]
    public class LavoriTests
    {
        /// <summary>
        /// A second tag the tests treat as genuine; its awards button is expected to give the
        /// no-award dialog.
        /// </summary>
        const string TerreBrune = "0455667788AABB https://winery.example Sk+/QqcYPqrr9G3w+7Z3TBAWm9bNfmIAr+vPvTsMnyg=";

        static async Task<NordeRa.Phone.Telefono> AlDettaglio(string tag = Autentico)
        {
            var t = await Accendi();
            // Fails at once if the tag doesn't reach the detail page, so every later step starts
            // from there.
            Assert.Contains("Pagina: DettaglioPage_new", await Fai(t, "tag " + tag));
            return t;
        }

        [Fact]
        public async Task Premi_ElencoOAvvisoSenzaPremi()
        {
            var t = await AlDettaglio();
            string schermo = await Fai(t, "tap Premi del vino");
            Assert.Contains("Pagina: PremioPage", schermo);
            Assert.Contains("Medaglia d'oro", schermo);
            Assert.Contains("Premiato per l'equilibrio tra frutto e struttura.", schermo);

            t = await AlDettaglio(TerreBrune);
            Assert.Contains("Dialogo: questo vino non ha ancora vinto nessun premio [Indietro]", await Fai(t, "tap Premi del vino"));
        }

        [Fact]
        public async Task Degustazione_ValoriEDataInviati()
        {
            var t = await AlDettaglio();
            Assert.Contains("Pagina: DegustaPage", await Fai(t, "tap Compila la scheda di degustazione"));
            // One rating and a date are set before sending; the sheet goes to the service's mail
            // endpoint.
            await Fai(t, "pick Limpidezza = 4");
            await Fai(t, "date 2026-12-01");
            Assert.Contains("Dialogo: La scheda di degustazione è stata inviata.", await Fai(t, "tap Invia la scheda"));
            // The mail text must name the wine from the detail page and carry the chosen rating as
            // label and value.
            await Ambiente.Ricevuti("mail", m => ((string)m["messaggio"]).Contains("Rocca Rubia") && ((string)m["messaggio"]).Contains("Limpidezza: 4"));
        }

        [Fact]
        public async Task Segnalazione_ProdottoNotaFotoEPermessiNegati()
        {
            var t = await AlDettaglio();
            // Settings is changed directly, not through the Accesso tab. Signed out, the report
            // button only gives a dialog; signed in, it opens the report page.
            Settings.Logout();
            Assert.Contains("Dialogo: Al momento non è possibile effettuare una segnalazione.", await Fai(t, "tap Segnala il prodotto"));
            await t.Comando("answer");
            Settings.Login("Anna", "anna@example.org", "segreta", "Rossi");
            Assert.Contains("Pagina: SegnalaPage_new", await Fai(t, "tap Segnala il prodotto"));

            // Sending with no product chosen stops at a dialog.
            Assert.Contains("Dialogo: Devi selezionare un prodotto dalla lista.", await Fai(t, "tap Invia la segnalazione"));
            await t.Comando("answer");

            string foto = Path.GetTempFileName();
            // The photo holds the three bytes 1, 2, 3, which base64 encodes as AQID, the value
            // expected in the first image field the service gets.
            File.WriteAllBytes(foto, new byte[] { 1, 2, 3 });
            await t.Comando("photo " + foto);
            Assert.Contains("[immagine foto]", await Fai(t, "tap btn_img_1"));
            await Fai(t, "pick Shardana");
            // A fresh GUID as the note makes this entry findable among reports that earlier tests
            // left in the same service run.
            string nota = Guid.NewGuid().ToString();
            await Fai(t, "type Scrivi il motivo = " + nota);
            Assert.Contains("Dialogo: La tua segnalazione è stata inviata con successo", await Fai(t, "tap Invia la segnalazione"));
            // Shardana is expected to reach the service as product id 2.
            await Ambiente.Ricevuti("segnalazioni", s => (string)s["note"] == nota && (string)s["id_prodotto"] == "2" && (string)s["base64_path_1"] == "AQID");
            await t.Comando("answer");

            // With the camera permission denied, the second image button offers the settings;
            // accepting is reported by the device.
            await t.Comando("permission camera denied");
            Assert.Contains("[Apri Impostazioni] [Annulla]", await Fai(t, "tap btn_img_2"));
            Assert.Contains("Dispositivo: Impostazioni aperte", await Fai(t, "answer Apri Impostazioni"));
        }

        [Fact]
        public async Task Lingua_SceltaSalvataEUsataDaiPremi()
        {
            var t = await Accendi();
            // The language button opens a dialog with an empty title and the two languages as
            // answers.
            Assert.Contains("Dialogo:  [Italiano] [English]", await Fai(t, "tap Italiano"));
            // After English is chosen, the home texts switch at once.
            string schermo = await Fai(t, "answer English");
            Assert.Contains("[NFC tag detection is active]", schermo);
            Assert.Contains("Select a wine", schermo);
            // The choice is saved as the first line of the profile file in the documents folder.
            // Unlike the en written before start in AppTests, it stays.
            Assert.Equal("en", File.ReadAllLines(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DeviceProfile.txt"))[0]);

            await Fai(t, "tag " + Autentico);
            Assert.Contains("Awarded for its balance of fruit and structure.", await Fai(t, "tap The wine's awards"));
        }

        [Fact]
        public async Task SceltaVino_MostraDoveIlTagEDeseleziona()
        {
            var t = await Accendi();
            // Selecting a wine shows where its tag sits and that wine's picture; choosing another
            // switches to that one.
            string schermo = await Fai(t, "tap Rocca Rubia");
            Assert.Contains("Stai rilevando Rocca Rubia", schermo);
            Assert.Contains("Il TAG NFC è nella etichetta posteriore", schermo);
            Assert.Contains("(immagine ril_rocca_rubia.png)", schermo);
            Assert.Contains("Stai rilevando Shardana", await Fai(t, "tap Shardana"));
            // Tapping the selected wine again deselects it and brings back the base prompt and
            // picture.
            schermo = await Fai(t, "tap Shardana");
            Assert.Contains("Seleziona un vino", schermo);
            Assert.Contains("(immagine ril_base)", schermo);
        }

        [Fact]
        public async Task Versione_AggiornaApreLoStoreEOfflineAvvisa()
        {
            Ambiente.Online();
            // Set after Online, which clears it, and before Avvia, because the version dialog
            // comes up at start.
            Plugin.LatestVersion.CrossLatestVersion.Current.VersioneStore = "1.1.0";
            var t = await NordeRa.Phone.Telefono.Avvia(NuovaCartella());
            Assert.Contains("Dialogo: Nuova versione disponibile! - C'è una nuova versione disponibile. Scaricarla adesso? [Si] [No]", await t.Schermo());
            Assert.Contains("Dispositivo: Store aperto", await Fai(t, "answer Si"));

            // Without network the app shows a connect dialog instead of the update offer.
            Ambiente.Online(rete: false);
            t = await NordeRa.Phone.Telefono.Avvia(NuovaCartella());
            Assert.Contains("Dialogo: Connettiti alla rete per verificare la tua versione dell'app. [OK]", await t.Schermo());
        }

        [Fact]
        public async Task Accesso_LoginRegistrazioneGoogleEPrenotazione()
        {
            var t = await Accendi();
            await Fai(t, "tab Accesso");
            string email = Guid.NewGuid() + "@example.org";
            await Fai(t, "type Email = " + email);
            await Fai(t, "type Password = segreta");
            string schermo = await Fai(t, "tap Entra");
            Assert.Contains("Dialogo: Errore durante la richiesta. Riprovare.", schermo);
            Assert.Contains("[Entra]", schermo);
            await t.Comando("answer");

            // The checks in their order: privacy, then the fields, then the service.
            await Fai(t, "tap Registrati");
            await Fai(t, "tap Vai alla registrazione");
            foreach (var campo in new[] { "Nome = Anna", "Cognome = Rossi", "Email = " + email })
                await Fai(t, "type " + campo);
            Assert.Contains("Dialogo: Devi accettare la privacy per registrare l'account.", await Fai(t, "tap REGISTRATI"));
            await t.Comando("answer");
            await Fai(t, "tick Privacy presa visione");
            Assert.Contains("Dialogo: Non hai inserito tutti i dati", await Fai(t, "tap REGISTRATI"));
            await t.Comando("answer");
            await Fai(t, "type Password = segreta");
            Assert.Contains("Dialogo: Account registrato con successo.", await Fai(t, "tap REGISTRATI"));
            Assert.Contains("Pagina: AccessoPage", await Fai(t, "answer"));

            await Fai(t, "tap Vai alla registrazione");
            foreach (var campo in new[] { "Nome = Anna", "Cognome = Rossi", "Email = " + email, "Password = altra" })
                await Fai(t, "type " + campo);
            await Fai(t, "tick Privacy presa visione");
            Assert.Contains("Dialogo: Errore nella registrazione.", await Fai(t, "tap REGISTRATI"));
            await t.Comando("answer");
            await Fai(t, "back");

            await Fai(t, "tap Accedi");
            // Nothing is typed before Entra, yet signing in now succeeds: the registered first
            // name shows, along with an Esci button.
            schermo = await Fai(t, "tap Entra");
            Assert.Contains("Anna", schermo);
            Assert.Contains("[Esci]", schermo);
            // Each signed-in button is expected only to show its notice dialog, which is answered
            // before the next button is tapped.
            foreach (var (pulsante, avviso) in new[] { ("Il mio account", "Apertura pagina account"), ("Scheda di degustazione", "Apertura scheda degustazione"), ("Segnala il prodotto", "Apertura pagina segnalazione"), ("Scrivici", "Invio messaggio") })
            {
                Assert.Contains("Dialogo: " + avviso, await Fai(t, "tap " + pulsante));
                await t.Comando("answer");
            }
            // Signing out of a password login doesn't report a Google sign-out.
            Assert.DoesNotContain("Disconnesso da Google", await Fai(t, "tap Esci"));

            Assert.Contains("Dialogo: Facebook Login", await Fai(t, "tap Accedi con Facebook"));
            await t.Comando("answer");
            // An e-mail already signed up with a password can't sign in with Google.
            await Fai(t, "tap Accedi con Google");
            // The account command picks a Google account by e-mail and name. The failure shows the
            // generic request error and leaves no loading notice on screen.
            schermo = await Fai(t, "account " + email + " Anna");
            Assert.Contains("Dialogo: Errore durante la richiesta. Riprovare.", schermo);
            Assert.DoesNotContain("Caricamento:", schermo);
            await t.Comando("answer");
            Assert.Contains("Accesso con Google", await Fai(t, "tap Accedi con Google"));
            // Putting .g before the @ gives an unregistered address, so the Google sign-in
            // succeeds under that account's name. Signing out then reports the Google sign-out.
            schermo = await Fai(t, "account " + email.Replace("@", ".g@") + " Giulia");
            Assert.Contains("Giulia", schermo);
            Assert.Contains("Dispositivo: Disconnesso da Google", await Fai(t, "tap Esci"));

            Assert.Contains("Pagina: PrenotazionePage", await Fai(t, "tap VAI A PRENOTAZIONE"));
            await Fai(t, "type Nome = Anna");
            // The booking form checks its privacy box before sending; the mail the service gets
            // starts with a fixed heading line and then the name.
            Assert.Contains("Dialogo: Devi accettare la privacy per proseguire.", await Fai(t, "tap INVIA"));
            await t.Comando("answer");
            await Fai(t, "tick Chkprivacy");
            Assert.Contains("Dialogo: La tua prenotazione è stata inviata.", await Fai(t, "tap INVIA"));
            await Ambiente.Ricevuti("mail", m => ((string)m["messaggio"]).StartsWith("Prenotazione visita\nNome: Anna"));
        }

        [Fact]
        public async Task PopUp_AlPrimoAvvioEDallaStoriaSfogliatiNeiLimiti()
        {
            string cartella = NuovaCartella();
            Ambiente.Online();
            // A fresh folder makes this a first launch, so the intro pop-up is open at start; the
            // four markers under its image show the current page.
            var t = await NordeRa.Phone.Telefono.Avvia(cartella);
            Assert.Contains("Pop-up: PopUpVideoPage\n  (immagine ImmaginePopup)\n  *\n  o\n  o\n  o\n", await t.Schermo());
            // The pop-up doesn't wrap, unlike the detail photos: right on the first page stays
            // there. After three lefts reach the fourth page, a further left keeps the fourth
            // marked.
            Assert.Contains("ImmaginePopup)\n  *\n  o\n  o\n  o\n", await Fai(t, "swipe right"));
            for (int i = 0; i < 3; i++)
                await Fai(t, "swipe left");
            Assert.Contains("ImmaginePopup)\n  o\n  o\n  o\n  *\n", await Fai(t, "swipe left"));
            await Fai(t, "back");

            // Starting again on the same folder shows no pop-up, since the first start's state
            // persists there.
            t = await Accendi(cartella);
            Assert.DoesNotContain("Pop-up", await t.Schermo());
            await Fai(t, "tab Storia");
            // Tapping the first history picture opens a viewer on storia3.png. The names checked
            // then go to storia5.png and, two swipes later, storia9.png.
            Assert.Contains("(immagine storia3.png)", await Fai(t, "tap storia1.png"));
            Assert.Contains("(immagine storia5.png)", await Fai(t, "swipe left"));
            await Fai(t, "swipe left");
            Assert.Contains("(immagine storia9.png)", await Fai(t, "swipe left"));
        }
    }
}
