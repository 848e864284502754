/*
 * Code-behind for a page that creates its own AccessoVM as binding context and routes button
 * events to it or to platform services. Menu swapping, login and logout go to the view model.
 * Several handlers only show a UserDialogs alert. Google login is a MessagingCenter message, and
 * registration and booking push new pages onto the Shell navigation stack. Every view-model
 * handler casts BindingContext to AccessoVM, so that binding must stay in place.
 */
using Acr.UserDialogs;
using NordeRa.v3.models;
using NordeRa.v3.viewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NordeRa.v3.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccessoPage : CustomContentPage
    {
        public AccessoPage()
        {
            InitializeComponent();
            BindingContext = new AccessoVM();
        }

        void SwapMenu(object sender, EventArgs e)
        {
            // CommandParameter must be set on the button, and only "reg" turns into true for
            // SwapMenu.
            String cmd = ((Button)sender).CommandParameter.ToString();
            (BindingContext as AccessoVM).SwapMenu(cmd.Equals("reg"));
            
        }
        async void Login(object sender, EventArgs e)
        {
            // The handler yields to the UI at this await while login goes on.
            await (BindingContext as AccessoVM).DoLogin();
        }
        void Logout(object sender, EventArgs e)
        {
            (BindingContext as AccessoVM).DoLogout();
        }

        void ApriAccount(object sender, EventArgs e)
        {
            UserDialogs.Instance.Alert("Apertura pagina account");
        }
        void ApriScheda(object sender, EventArgs e)
        {
            UserDialogs.Instance.Alert("Apertura scheda degustazione");
        }
        void ApriSegnalazione(object sender, EventArgs e)
        {
            UserDialogs.Instance.Alert("Apertura pagina segnalazione");
        }

        void InviaMessaggio(object sender, EventArgs e)
        {
            UserDialogs.Instance.Alert("Invio messaggio a Lornenor");
        }

        void GoogleLogin(object sender, EventArgs e)
        {
            // The sender and the message name are both "Google", and any subscriber to that pair
            // on string senders receives it.
            MessagingCenter.Send<string>("Google", "Google");
        }
        async void FacebookLogin(object sender, EventArgs e)
        {
            UserDialogs.Instance.Alert("Facebook Login");
        }
        void ApriPaginaRegistrazione(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns before navigation ends.
            Shell.Current.Navigation.PushAsync(new RegistrazionePage());
        }


        async void PrenotaVisita(object sender, EventArgs e)
        {
            // A navigation exception is written to the console here and does not leave the async
            // void handler.
            try
            {
                await Shell.Current.Navigation.PushAsync(new PrenotazionePage());

            }
            catch (Exception crash)
            {
                Console.WriteLine("stacktrace:" + crash.StackTrace);
                Console.WriteLine("errore salvataggio tag:" + crash.Message);
            }

        }
    }
}
