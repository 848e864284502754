/*
 * Shows a product's details: its labels and one of its photos at a time. Setting Index updates
 * Image to the photo at that position, so a view moves through the photos by changing Index alone.
 */
using System.Collections.ObjectModel;
using CoreAutentico.model;
using Xamarin.Forms;

namespace NordeRa.v3.viewModel
{
    public class DettaglioVM : BasePropertyChanged
    {
        private int index;
        private ImageSource image;

        public AutenticoProdotto AutenticoProdotto { get; set; }

        public ObservableCollection<Labels> ListaDati { get; set; }

        //foto del prodotto mostrata
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                // An index past the end, or a product with no photo list, gives a null Image. With
                // 2 photos, Index 2 shows nothing.
                Image = AutenticoProdotto.DatiProdotto.Imgs?.Count > index ? AutenticoProdotto.DatiProdotto.Imgs[index] : null;
                OnPropertyChanged(nameof(Index));
            }
        }

        public ImageSource Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
                OnPropertyChanged(nameof(Image));
            }
        }

        public DettaglioVM(AutenticoProdotto autenticoProdotto)
        {
            Init();
            AutenticoProdotto = autenticoProdotto;
            ListaDati = autenticoProdotto.DatiProdotto.Labels;
            // This must come after AutenticoProdotto is assigned, because the Index setter reads
            // the product to choose the first photo.
            Index = 0;
        }
    }
}
