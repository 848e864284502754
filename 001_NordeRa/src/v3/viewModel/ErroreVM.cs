/*
 * Picks the localized title and description of an error page from the kind of error it is given.
 */
using CoreAutentico.model;
using NordeRa.v3.resources;
using NordeRa.v3.views;

namespace NordeRa.v3.viewModel
{
    public class ErroreVM : BasePropertyChanged
    {
        public string Tipologia { get; set; }

        public string Descrizione { get; set; }

        public ErroreVM(AutenticoProdotto autenticoProdotto, int tipologia_errore)
        {
            Init();
            // Only ERRORE_TAG gives the tag texts; every other value, including any unknown one,
            // gives the repetition texts.
            if (tipologia_errore == ErrorePage_new.ERRORE_TAG)
            {
                Tipologia = Lang.Errore_tag;
                Descrizione = Lang.Errore_tag_descrizione;
            }
            else
            {
                Tipologia = Lang.Errore_ripetizione;
                Descrizione = Lang.Errore_ripetizione_descrizione;
            }
        }
    }
}
