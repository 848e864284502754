/*
 * Bindable product record. Nome, Img and Classificazione raise PropertyChanged with their own
 * names when set, while Id is a plain auto-property whose changes are not announced.
 */
using Xamarin.Forms;

namespace CoreAutentico.model
{
    public class ProdottoDB : BasePropertyChanged
    {
        public string Id { get; set; }

        private string nome;
        public string Nome
        {
            get
            {
                return nome;
            }
            set
            {
                nome = value;
                OnPropertyChanged("Nome");
            }
        }

        /// <summary>
        /// A UriImageSource, so the picture is fetched from a URL, unlike the FileImageSource in
        /// ProdottiHome.
        /// </summary>
        private UriImageSource img;
        public UriImageSource Img
        {
            get
            {
                return img;
            }
            set
            {
                img = value;
                OnPropertyChanged("Img");
            }
        }

        private string classificazione;
        public string Classificazione
        {
            get
            {
                return classificazione;
            }
            set
            {
                classificazione = value;
                OnPropertyChanged("Classificazione");
            }
        }


    }
}
