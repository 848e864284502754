/*
 * A pair of strings, Intestazione and Label, used as the items of DatiProdotto.Labels; its setters
 * raise no notification.
 */
namespace CoreAutentico.model
{
    public class Labels
    {
        private string intestazione;

        public string Intestazione { get { return intestazione; } set { intestazione = value; } }

        private string label;

        public string Label { get { return label; } set { label = value; } }
    }
}
