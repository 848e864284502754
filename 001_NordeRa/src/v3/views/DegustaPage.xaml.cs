/*
 * Shows a wine tasting form for the wine name given to the constructor, with a DegustazioneVM as
 * the page's binding context. When the button is tapped, the date chosen in datapickerr is turned
 * into text and passed to the view model's SendDegustazione. If that call fails, the error goes to
 * the console and the user sees an alert.
 */
using NordeRa.v3.models;
using NordeRa.v3.viewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Picker = Xamarin.Forms.Picker;

namespace NordeRa.v3.views
{
    public partial class DegustaPage : CustomContentPage
    {
        string GLB_nomevino = "";
        /// <summary>
        /// The wine name is stored in GLB_nomevino and is also passed to the view model.
        /// </summary>
        public DegustaPage(string nomevino)
        {
            // This builds the controls declared in XAML, including datapickerr, which
            // Button_Clicked reads later.
            InitializeComponent();

            // Button_Clicked casts BindingContext back to DegustazioneVM, so setting a context of
            // any other type would leave detail null there.
            BindingContext = new DegustazioneVM(nomevino);
            GLB_nomevino = nomevino;
            
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // DatePicker.Date is a DateTime, so ToString() uses the current culture's default
            // format, which includes a time part such as 00:00:00. The view model receives that
            // string unchanged.
            var degustazioneData = datapickerr.Date.ToString();
            var detail = BindingContext as DegustazioneVM;
            // The send is awaited inside the try, so an error from the async call is caught here
            // rather than escaping this async void handler.
            try
            {
                await detail.SendDegustazione(degustazioneData);
            }
            catch(Exception ex)
            {
                Console.WriteLine("errore degustazione:" + ex);
                // Nothing is retried automatically; the user must tap the button again.
                await DisplayAlert("Attenzione", "C'è stato un errore nell'invio della scheda. Riprova tra qualche secondo.", "OK");
            }
        }

        void Picker_SelectedIndexChanged_1(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_2(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_3(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_4(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_5(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_6(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_7(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_8(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_9(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_10(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_11(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_12(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }

        void Picker_SelectedIndexChanged_13(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
        }
    }
}
