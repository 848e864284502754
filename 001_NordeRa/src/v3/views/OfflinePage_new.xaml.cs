/*
 * Shows a page for a product, binding it through an OfflineVM view model, hiding any loading
 * dialog on appearing and navigating back on button tap.
 */
using Acr.UserDialogs;
using NordeRa;
using NordeRa.v3.models;
using NordeRa.v3.viewModel;
using CoreAutentico.model;
using System;
using Xamarin.Forms;

namespace NordeRa.v3.views
{
    public partial class OfflinePage_new : CustomContentPage
    {
        public OfflinePage_new(AutenticoProdotto autenticoProdotto)
        {
            InitializeComponent();
            this.BindingContext = new OfflineVM(autenticoProdotto);
        }

        protected override void OnAppearing()
        {
            // Dismisses any loading indicator still showing once this page is on screen.
            UserDialogs.Instance.HideLoading();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Returns to the previous page on the Shell navigation stack.
            Shell.Current.Navigation.PopAsync();
        }
    }
}
