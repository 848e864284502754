/*
 * Holds a wine-tasting sheet. The constructor builds thirteen entries from localized titles, each
 * with a score chosen from 1 to 5. SendDegustazione joins the wine name, the date and every entry
 * into plain text and mails it through Utente.SendMail. The user then sees an alert that says
 * whether the mail was sent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CoreAutentico.model;
using NordeRa.v3.resources;

namespace NordeRa.v3.viewModel
{
    public class DegustazioneVM : BasePropertyChanged
    {
        //una voce della scheda: il titolo e il valore scelto da 1 a 5
        public class Voce
        {
            public string Titolo { get; set; }
            /// <summary>
            /// These are the choices offered for every entry; Scelta stays null until the user
            /// picks one.
            /// </summary>
            public List<string> Valori { get; } = new List<string> { "1", "2", "3", "4", "5" };
            public string Scelta { get; set; }
        }

        public string NomeVino { get; set; }

        public List<Voce> Voci { get; set; }

        public DegustazioneVM(string nomevino)
        {
            Init();
            NomeVino = nomevino;
            // The order of this array sets the order of the lines in the mailed sheet.
            Voci = new[]
            {
                Lang.Degusta_limpidezza, Lang.Degusta_colore, Lang.Degusta_intensita_colore,
                Lang.Degusta_intensita_olfattiva, Lang.Degusta_complessita, Lang.Degusta_qualita,
                Lang.Degusta_dolcezza, Lang.Degusta_acidita, Lang.Degusta_tannicita, Lang.Degusta_alcol,
                Lang.Degusta_corpo, Lang.Degusta_equilibrio, Lang.Degusta_persistenza
            }.Select(titolo => new Voce { Titolo = titolo }).ToList();
        }

        public async Task SendDegustazione(string data)
        {
            // An entry with no score is written as "-", so an unscored body line reads "<title>:
            // -".
            string messaggio = "Scheda di degustazione - " + NomeVino + "\nData: " + data + "\n"
                + string.Join("\n", Voci.Select(v => v.Titolo + ": " + (v.Scelta ?? "-")));
            // SendMail's boolean result decides which alert is shown; nothing is retried.
            if (await new Utente().SendMail(messaggio))
                UserDialogs.Instance.Alert("La scheda di degustazione è stata inviata.");
            else
                UserDialogs.Instance.Alert("C'è stato un errore nell'invio della scheda. Riprova tra qualche secondo.");
        }
    }
}
