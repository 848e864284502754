/*
 * Builds a ListaProdottiVM as binding context and, every time the page appears, awaits its
 * GetProdotti to load products.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NordeRa.v3.models;
using NordeRa.v3.viewModel;

namespace NordeRa.v3.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaProdottiPage_new : CustomContentPage
    {
        public ListaProdottiPage_new()
        {
            InitializeComponent();

            BindingContext = new ListaProdottiVM();
        }
        protected override async void OnAppearing()
        {
            // Depends on BindingContext still holding the ListaProdottiVM set in the constructor.
            await (BindingContext as ListaProdottiVM).GetProdotti();
        }
    }
}
