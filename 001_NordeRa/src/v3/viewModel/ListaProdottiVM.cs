/*
 * Backs a refreshable product list loaded through AutenticoProdotto.GetProdotti(true).
 * RefreshCommand runs GetProdotti. When the network is up, GetProdotti sets IsRefreshing for the
 * duration of the fetch and replaces ListaProdotti with the result. When it is down, GetProdotti
 * shows an alert in Italian or English instead.
 */
using NordeRa.v3.models;
using NordeRa.v3.prod_ext;
using NordeRa.v3.utils;
using CoreAutentico.model;
using Plugin.Connectivity;
using System;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace NordeRa.v3.viewModel
{
    public class ListaProdottiVM : BasePropertyChanged
    {
        private ObservableCollection<ProdottoDB> listaprodotti;
        /// <summary>
        /// Replaced as a whole instead of edited in place, so the setter's notification is what
        /// tells bindings a new list arrived.
        /// </summary>
        public ObservableCollection<ProdottoDB> ListaProdotti
        {
            get
            {
                return listaprodotti;
            }

            set
            {
                listaprodotti = value;
                OnPropertyChanged(nameof(ListaProdotti));
            }

        }

        private bool isRefreshing;
        public bool IsRefreshing
        {
            get {
                return isRefreshing;
            }
            set
            {
                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }

        }

        private Command refreshCommand;
        public Command RefreshCommand
        {
            get { return refreshCommand; }
            set { refreshCommand = value; OnPropertyChanged(nameof(RefreshCommand)); }
        }

        public ListaProdottiVM()
        {
            Init();

            RefreshCommand = new Command(async () =>
            {
                await GetProdotti();
            });
        }

        public async Task GetProdotti()
        {

            var network_api = CrossConnectivity.Current;

            // Both Xamarin.Essentials and the Connectivity plugin must report internet; otherwise
            // the else branch only shows an alert.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet && network_api.IsConnected)
            {
                try
                {
                    IsRefreshing = true;

                    // On success the whole collection is replaced. If the fetch throws, the
                    // previous list stays and the exception is only logged.
                    ListaProdotti = await new AutenticoProdotto().GetProdotti(true);
                    Console.WriteLine("prodotti:" + ListaProdotti.Count.ToString());
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
                finally
                {
                    // Cleared in finally so a bound refresh indicator stops even after an error.
                    IsRefreshing = false;
                }

            }
            else
            {
                // Offline, the language comes from the culture prefix alone, and IsRefreshing is
                // never set.
                var CurrentLanguage = CultureInfo.CurrentCulture.ToString();
                CurrentLanguage = CurrentLanguage.Split('-')[0];

                if (CurrentLanguage == "it")
                {
                    await UserDialogs.Instance.AlertAsync("Il dispositivo non è connesso alla rete, connettiti per vedere la lista dei prodotti.");
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync("The device is not connected to the network, connect to see the product list.");
                }
            }
        }
    }
}
