/*
 * Plain holder for one product's details: text values, a UriImageSource loaded from a URL, and
 * ObservableCollections of strings, Labels and images. Its setters raise no change notification,
 * and every member starts out null.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace CoreAutentico.model
{
    public class DatiProdotto
    {

        private string produttore;
        public string Produttore { get { return produttore; } set { produttore = value; } }

        private string marchio;
        public string Marchio { get { return marchio; } set { marchio = value; } }

        private UriImageSource marchioUri;
        public UriImageSource MarchioUri { get { return marchioUri; } set { marchioUri = value; } }

        private string nome;
        public string Nome { get { return nome; } set { nome = value; } }

        /// <summary>
        /// Observable, so list views bound to it update when items are added or removed; replacing
        /// the whole collection is not announced.
        /// </summary>
        private ObservableCollection<string> info;
        public ObservableCollection<string> Info { get { return info; } set { info = value; } }

        private ObservableCollection<Labels> labels;
        public ObservableCollection<Labels> Labels { get { return labels; } set { labels = value; } }

        private ObservableCollection<UriImageSource> imgs;

        public ObservableCollection<UriImageSource> Imgs { get { return imgs; } set { imgs = value; } }

        private string pdf;

        public string Pdf { get { return pdf; } set { pdf = value; } }

        private string web;

        public string Web { get { return web; } set { web = value; } }
        

        private string lotto;

        public string Lotto { get { return lotto; } set { lotto = value; } }

        private string str_crittografica;
        public string Str_crittografica { get { return str_crittografica; } set { str_crittografica = value; } }
    }
}
