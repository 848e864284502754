/*
 * Booking page that creates its own PrenotazioneVM as binding context, requires the privacy
 * checkbox before handing the picked date and newsletter choice to the view model's SendEmail, and
 * opens the privacy page or a platform-specific map through Launcher.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NordeRa.v3.viewModel;
using NordeRa.v3.models;
using NordeRa.v3.resources;

namespace NordeRa.v3.views
{
    public partial class PrenotazionePage : CustomContentPage
    {
        public PrenotazionePage()
        {
            InitializeComponent();
            // InviaMail casts this back to PrenotazioneVM, so a binding context of another type
            // would leave s null there.
            BindingContext = new PrenotazioneVM();
        }

        private async void InviaMail(object sender, EventArgs e)
        {
            var privacy = Chkprivacy.IsChecked;
            var newsletter = Chknewsletter.IsChecked;
            // ToString formats the date with the current culture, so the text passed to SendEmail
            // varies by device locale.
            var data = datapicker.Date.ToString();
            PrenotazioneVM s = BindingContext as PrenotazioneVM;
            // Without privacy consent only the alert is shown and no mail is sent.
            if (privacy == false)
            {
                await DisplayAlert(" ", "Devi accettare la privacy per proseguire.", " ");

            }
            else
                await s.SendEmail(data, newsletter)
;
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Launcher.OpenAsync(new Uri(Social.Url_privacy));

        }

        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {

        }

        private void CheckBox_CheckedChanged_1(object sender, CheckedChangedEventArgs e)
        {

        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {

            // Platforms other than iOS and Android match neither branch and open nothing.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Launcher.OpenAsync("http://maps.apple.com/?q=Example+Winery");
            }
            else if (Device.RuntimePlatform == Device.Android)
            {

                Launcher.OpenAsync("https://www.google.it/maps/place/Example+Winery/?hl=it");

            }

        }
    }
}
