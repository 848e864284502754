/*
 * Holds the state of a report form: a note, a list of products, the product chosen, and three
 * photo slots, each with its own close flag. Status_segnalazione records whether the report
 * started from a product that was read. The constructor swaps a null product for an empty
 * AutenticoProdotto, so the property is never null after construction.
 */
using System.Collections.ObjectModel;
using CoreAutentico.model;
using Xamarin.Forms;

namespace NordeRa.v3.viewModel
{
    public class SegnalaVM : BasePropertyChanged
    {
        /// <summary>
        /// Each photo slot has a close flag with the same number, and every one of these raises a
        /// change notification when it is set.
        /// </summary>
        private ObservableCollection<ProdottoDB> listaProdotti;
        private ImageSource img_1;
        private ImageSource img_2;
        private ImageSource img_3;
        private bool close_status_1;
        private bool close_status_2;
        private bool close_status_3;

        public AutenticoProdotto AutenticoProdotto { get; set; }

        /// <summary>
        /// Unlike the list and the photo slots, this property raises no change notification, so a
        /// bound view does not see it replaced.
        /// </summary>
        public ProdottoDB ProdottoDB { get; set; }

        public string Note { get; set; }

        //"1" per la segnalazione di un prodotto letto, "0" senza lettura
        public string Status_segnalazione { get; set; }

        /// <summary>
        /// Assigning a new collection notifies the view so it rebinds; changes made inside the
        /// collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<ProdottoDB> ListaProdotti
        {
            get { return listaProdotti; }
            set { listaProdotti = value; OnPropertyChanged(nameof(ListaProdotti)); }
        }

        public ImageSource Img_1
        {
            get { return img_1; }
            set { img_1 = value; OnPropertyChanged(nameof(Img_1)); }
        }

        public ImageSource Img_2
        {
            get { return img_2; }
            set { img_2 = value; OnPropertyChanged(nameof(Img_2)); }
        }

        public ImageSource Img_3
        {
            get { return img_3; }
            set { img_3 = value; OnPropertyChanged(nameof(Img_3)); }
        }

        public bool Close_status_1
        {
            get { return close_status_1; }
            set { close_status_1 = value; OnPropertyChanged(nameof(Close_status_1)); }
        }

        public bool Close_status_2
        {
            get { return close_status_2; }
            set { close_status_2 = value; OnPropertyChanged(nameof(Close_status_2)); }
        }

        public bool Close_status_3
        {
            get { return close_status_3; }
            set { close_status_3 = value; OnPropertyChanged(nameof(Close_status_3)); }
        }

        public SegnalaVM(AutenticoProdotto autenticoProdotto)
        {
            Init();
            // The status must be read before the next line replaces a null product, because after
            // that the two cases can no longer be told apart.
            Status_segnalazione = autenticoProdotto == null ? "0" : "1";
            AutenticoProdotto = autenticoProdotto ?? new AutenticoProdotto();
        }
    }
}
