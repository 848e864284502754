/*
 * Drives the home screen over a HomeVM view model, which every handler reads back from
 * BindingContext. On Android, the view model's events are hooked when the page appears and
 * unhooked when it disappears. A video popup opens on the first appearance only. Taps and picker
 * changes are forwarded from the page to the view model.
 */
using NordeRa.v3.models;
using NordeRa.v3.viewModel;
using CoreAutentico.model;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NordeRa.v3.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage_new2 : CustomContentPage
    {
        public HomePage_new2()
        {
            InitializeComponent();
            // Each handler casts BindingContext back to HomeVM, so assigning another type here
            // would make those casts yield null.
            this.BindingContext = new HomeVM();

            
        }
        protected override void OnAppearing()
        {
            
            if (Device.RuntimePlatform == Device.Android)
            {
                (this.BindingContext as HomeVM).SetEvent();
            }
           
            base.OnAppearing();
            // The flag is stored before the popup opens, so the popup appears only while the saved
            // preference is absent or false.
            bool s = Xamarin.Essentials.Preferences.Get("isDisplayed", false);
            if (s == false)
            {
                Xamarin.Essentials.Preferences.Set("isDisplayed", true);
                Navigation.ShowPopup(new PopUpVideoPage());
            }
        }
        protected override void OnDisappearing()
        {
            // Pairs with SetEvent in OnAppearing, so the Android subscription lasts only while the
            // page is visible.
            if (Device.RuntimePlatform == Device.Android)
            {
                (this.BindingContext as HomeVM).UnsetEvent();
            }
        }
        private void StartLetturaIOS(object sender, EventArgs e)
        {
            try
            {
                //quì ci metto la chiamata alla scansione iOS
                //se non è iOS non fare niente
               
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Only iOS starts NFC listening here; on other platforms the handler returns
                    // without doing anything.
                    CrossNFCext.Current.StartListening();

                }


            }
            catch (Exception Str)
            {

            }

        }

        private void SelezionaProdotto(object sender, EventArgs e)
        {

            // The current selection is read before the tap is handled, so the view model receives
            // both the previous and the newly tapped product.
            ProdottiHome sel = (this.BindingContext as HomeVM).ProdottoSelezionato != null ? (this.BindingContext as HomeVM).ProdottoSelezionato : null;



            var tappedEventArgs = e as TappedEventArgs;
            // The gesture's parameter must be a ProdottiHome; otherwise gg is null.
            var gg = tappedEventArgs.Parameter as ProdottiHome;

            (this.BindingContext as HomeVM).SelezionaProdotto(sel, gg);





        }
        public string Text { get; set; }

        void Picker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {

           var  lingua = (sender as Picker).SelectedItem;

            // The text from ToString() of the selected item is what is passed on.
            changelang(lingua.ToString());

        }
        public void changelang(string lingua)
        {
        }
        //riferimento a resources-lang.resx
        private const string ResourceId = "NordeRa.v3.resources.Lang";
        
    }
}
