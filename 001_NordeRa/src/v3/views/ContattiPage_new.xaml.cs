/*
 * Contacts page that binds to a ContattiVM and opens the website, phone dialer or email app when a
 * contact button is tapped. The button is disabled while the launch runs and re-enabled afterward.
 */
using System;
using Acr.UserDialogs;
using NordeRa.v3.models;
using NordeRa.v3.resources;
using NordeRa.v3.viewModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NordeRa.v3.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContattiPage_new : CustomContentPage
    {
        public ContattiPage_new()
        {
            InitializeComponent();

            BindingContext = new ContattiVM();
        }

        void AperturaSocial(object sender, EventArgs e)
        {
            var elemento = sender as Button;
            try
            {
                if (elemento.IsEnabled)
                {
                    // Disabling first means a repeated tap that arrives while the button is
                    // disabled skips the launch.
                    elemento.IsEnabled = false;
                    // The button's CommandParameter picks the action; any other value launches
                    // nothing.
                    switch ((string)elemento.CommandParameter)
                    {
                        case "web":
                            Launcher.OpenAsync(new Uri(Social.Url_website));
                            break;
                        case "tel":
                            PhoneDialer.Open(Social.Telephone_number);
                            break;
                        case "email":
                            Launcher.OpenAsync(new Uri("mailto:" + Social.Email));
                            break;
                    }
                }
            }
            catch
            {
                // Shown for exceptions thrown synchronously inside the try, such as an invalid
                // Uri.
                UserDialogs.Instance.Alert("C'è stato un errore, riprovare!");
            }
            finally
            {
                // Flips the current state, so a button set false above ends true. One that was
                // already disabled on entry also ends enabled.
                elemento.IsEnabled = elemento.IsEnabled == true ? false : true;
            }
        }

    }
}
