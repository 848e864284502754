/*
 * Holds a visit-booking form. SendEmail turns the bound fields, the date and the newsletter choice
 * into plain text, mails it through Utente.SendMail and shows an alert that says whether the mail
 * was sent.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using CoreAutentico.model;

namespace NordeRa.v3.viewModel
{
    public class PrenotazioneVM : BasePropertyChanged
    {
        public string Nome { get; set; }

        public string Cognome { get; set; }

        public string Email { get; set; }

        public string Telefono { get; set; }

        public string Persone { get; set; }

        public PrenotazioneVM()
        {
            Init();
        }

        public async Task SendEmail(string data, bool newsletter)
        {
            // A field left null is joined as empty text, so the line just ends after its label.
            // The newsletter choice is written as "sì" or "no".
            string messaggio = "Prenotazione visita\nNome: " + Nome + " " + Cognome + "\nEmail: " + Email
                + "\nTelefono: " + Telefono + "\nPersone: " + Persone + "\nData: " + data
                + "\nNewsletter: " + (newsletter ? "sì" : "no");
            if (await new Utente().SendMail(messaggio))
                UserDialogs.Instance.Alert("La tua prenotazione è stata inviata.");
            else
                UserDialogs.Instance.Alert("C'è stato un errore nell'invio della prenotazione. Riprova tra qualche secondo.");
        }
    }
}
