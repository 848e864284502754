/*
 * Shows an error screen for a product, binding an ErroreVM built from the product and an error
 * kind, and hides any loading dialog when it appears. One button goes back one page; the other
 * opens the report page for logged-in users and shows an alert otherwise.
 */
using System;
using Xamarin.Forms;
using NordeRa.v3.models;
using NordeRa.v3.viewModel;
using Xamarin.Essentials;
using Acr.UserDialogs;

namespace NordeRa.v3.views
{
    public partial class ErrorePage_new : CustomContentPage
    {
        public const int ERRORE_TAG = 1;
        public const int ERRORE_RIPETIZIONE = 2;

        /// <summary>
        /// tipologia_errore defaults to 0, which matches neither constant above, and is passed
        /// unchanged to ErroreVM.
        /// </summary>
        public ErrorePage_new(CoreAutentico.model.AutenticoProdotto autenticoProdotto, int tipologia_errore = 0)
        {
            InitializeComponent();

            BindingContext = new ErroreVM(autenticoProdotto, tipologia_errore);
        }

        protected override void OnAppearing()
        {
            UserDialogs.Instance.HideLoading();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // PopAsync is not awaited, so the handler returns before navigation completes.
            Shell.Current.Navigation.PopAsync();
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            if (CoreAutentico.utils.Settings.IsLogged)
            {
                Shell.Current.Navigation.PushAsync(new SegnalaPage_new(null));
            }
            else
            {
                UserDialogs.Instance.Alert("Devi essere loggato per poter effettuare una segnalazione.", null, null);
            }
        }
    }
}
