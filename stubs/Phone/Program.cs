// Stand-in for the phone as a console program: one command a line on standard input, the screen
// printed as text after each. The first argument is the phone's data folder ("dati" when none).
using System;
using System.IO;
using System.Threading.Tasks;

namespace NordeRa.Phone
{
    public static class Program
    {
        public const string Comandi = @"Comandi:
  tab TITOLO                      passa a una scheda
  tap TESTO|IMMAGINE|NOME         tocca un pulsante, un'immagine o un testo
  type SEGNAPOSTO = TESTO         scrive in un campo
  pick [TITOLO =] VOCE            sceglie in un elenco
  tick TESTO|NOME                 spunta una casella
  date [NOME =] AAAA-MM-GG        imposta una data
  swipe left|right                sfoglia
  refresh                         trascina per aggiornare
  back                            indietro (chiude il pop-up)
  answer [PULSANTE]               risponde al dialogo aperto
  tag UID RECORD...               avvicina un tag NFC (il payload per ultimo)
  network on|off                  rete
  gps LAT LON|none                posizione
  photo FILE|none                 la foto che la fotocamera restituirà
  permission camera|storage|location denied|granted
  store VERSIONE                  la versione nello store
  account EMAIL NOME              l'account scelto per l'accesso con Google
  restart                         chiude e riapre l'app
  screen                          ristampa lo schermo
  help                            questi comandi
  quit                            esce";

        public static async Task Main(string[] args)
        {
            // The app's own log goes to the phone's log file, as to logcat; the screen to the terminal.
            string dati = args.Length > 0 ? args[0] : "dati";
            Directory.CreateDirectory(dati);
            var schermo = Console.Out;
            Console.SetOut(new StreamWriter(Path.Combine(dati, "log.txt"), true) { AutoFlush = true });
            var telefono = await Telefono.Avvia(dati);
            schermo.Write(await telefono.Schermo());
            string riga;
            while ((riga = Console.ReadLine()) != null)
            {
                // Quitting ends the console program without switching the app off, so no sleep or
                // disappearing event reaches it, unlike a phone, where Xamarin.Forms calls
                // Application.OnSleep when the app leaves the screen.
                if (riga.Trim() == "quit")
                    break;
                schermo.WriteLine("> " + riga);
                if (riga.Trim() == "help")
                {
                    schermo.WriteLine(Comandi);
                    continue;
                }
                if (riga.Trim() == "restart")
                {
                    telefono = await Telefono.Avvia(dati);
                    schermo.Write(await telefono.Schermo());
                    continue;
                }
                string esito = await telefono.Comando(riga);
                if (esito != null)
                    schermo.WriteLine(esito);
                schermo.Write(await telefono.Schermo());
            }
        }
    }
}
