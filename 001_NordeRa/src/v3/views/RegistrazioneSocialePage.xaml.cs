/*
 * Registration page that binds to a RegistrazioneVM, lets the user toggle password visibility, and
 * on submit checks the privacy checkbox and four fields before calling Utente.RegistraUtente
 * behind a loading overlay. Every outcome ends in one alert, and only a successful registration
 * pops the page after the alert closes.
 */
using NordeRa.v3.models;
using NordeRa.v3.viewModel;
using CoreAutentico.model;
using System;
using Xamarin.Forms;

namespace NordeRa.v3.views {
    public partial class RegistrazionePage : CustomContentPage {
        public RegistrazionePage() {
            InitializeComponent();
            BindingContext = new RegistrazioneVM();
        }

        /// <summary>
        /// Flips the view model flag on each call, so repeated taps alternate between hidden and
        /// shown.
        /// </summary>
        private void HidePassword(object sender, EventArgs e) {
            (BindingContext as RegistrazioneVM).HidePassword = !(BindingContext as RegistrazioneVM).HidePassword;
        }

        private async void Registra(object sender, EventArgs e) {
            // Set only on success and read in finally, so going back happens after the alert is
            // dismissed.
            bool back = false;
            try {
                var bc = (BindingContext as RegistrazioneVM);

                string message;

                if (bc.IsChecked) {

                    if (utils.Utility.ValidateData(bc.Nome) &&
                        utils.Utility.ValidateData(bc.Cognome) &&
                        utils.Utility.ValidateData(bc.Email) &&
                        utils.Utility.ValidateData(bc.Password)) {
                        Acr.UserDialogs.UserDialogs.Instance.ShowLoading();


                        var utente = new Utente();

                        if (await utente.RegistraUtente(bc.Email, bc.Password, bc.Nome, bc.Cognome)) {
                            message = "Account registrato con successo. Puoi procedere al login.";
                            back = true;
                        }
                        else {
                            message = "Errore nella registrazione. Riprovare fra qualche secondo.";
                        }
                    }
                    else {
                        message = "Non hai inserito tutti i dati o alcuni non sono validi. Ricontrollare.";
                    }
                }
                else {
                    message = "Devi accettare la privacy per registrare l'account.";
                }

                // One alert serves all four outcomes, whichever branch set the message.
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(message);
            } finally {
                // Runs on every path, including the privacy and validation branches where no
                // loader was shown, and when an exception escapes.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                if (back == true) {
                    await Shell.Current.Navigation.PopAsync();
                }
            }
        }
    }
}
