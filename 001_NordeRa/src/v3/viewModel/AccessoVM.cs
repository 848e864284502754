/*
 * Runs the access screen's state: which of the login and registration panels is shown, the colours
 * of their two tabs, and whether a user is signed in. The constructor shows the login panel,
 * subscribes to the "GoogleLogin" message, then reads the cached login state from Settings. Both
 * sign-in paths, the email form in DoLogin and the Google message, end the same way. They store
 * the user in Settings and raise change notices for Nome, Cognome and Email, which read Settings
 * directly. DoLogout reverses this and clears Settings.
 */
using System;
using Xamarin.Essentials;
using NordeRa.v3.models;
using System.Threading.Tasks;
using CoreAutentico.model;
using CoreAutentico.utils;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace NordeRa.v3.viewModel
{
    public class AccessoVM : BasePropertyChanged
    {
        private bool registrazione;

        /// <summary>
        /// SwapMenu sets this and Login to opposite values; after a successful sign-in both are
        /// false, so neither panel shows.
        /// </summary>
        public bool Registrazione
        {
            get { return registrazione; }
            set
            {
                registrazione = value;
                OnPropertyChanged(nameof(Registrazione));
            }
        }

        private bool login;

        public bool Login
        {
            get { return login; }
            set
            {
                login = value;
                OnPropertyChanged(nameof(Login));
            }
        }

        private bool loggato;

        /// <summary>
        /// Every assignment in this class sets Loggato and NonLoggato to opposite values, so views
        /// can bind to either one without a converter.
        /// </summary>
        public bool Loggato
        {
            get { return loggato; }
            set
            {
                loggato = value;
                OnPropertyChanged(nameof(Loggato));
            }
        }

        private bool nonLoggato;

        public bool NonLoggato
        {
            get { return nonLoggato; }
            set
            {
                nonLoggato = value;
                OnPropertyChanged(nameof(NonLoggato));
            }
        }

        private Color loginColor;

        /// <summary>
        /// Only SwapMenu sets LoginColor and RegColor: the Primary colour for the selected tab and
        /// LightGray for the other.
        /// </summary>
        public Color LoginColor
        {
            get { return loginColor; }
            set
            {
                loginColor = value;
                OnPropertyChanged(nameof(LoginColor));
            }
        }


        private Color regColor;

        public Color RegColor
        {
            get { return regColor; }
            set
            {
                regColor = value;
                OnPropertyChanged(nameof(RegColor));
            }
        }

        private string email_form;
        /// <summary>
        /// Email_form and Passw_form are the bound form inputs; only DoLogin reads them.
        /// </summary>
        public string Email_form
        {
            get { return email_form; }
            set
            {
                email_form = value;
                OnPropertyChanged(nameof(Email_form));
            }
        }

        private string passw_form;
        public string Passw_form
        {
            get { return passw_form; }
            set
            {
                passw_form = value;
                OnPropertyChanged(nameof(Passw_form));
            }
        }

        /// <summary>
        /// Nome, Cognome and Email have no backing field and raise no notice of their own, so each
        /// sign-in path calls OnPropertyChanged for them after Settings.Login.
        /// </summary>
        public string Nome
        {
            get { return Settings.Nome; }
        }

        public string Cognome
        {
            get { return Settings.Cognome; }
        }

        public string Email
        {
            get { return Settings.Email; }
        }

        public AccessoVM()
        {
            Init();
            SwapMenu();
            SetMessaggi();

            // This reads the login state kept from an earlier session, so a cached user starts out
            // signed in.
            Loggato = Settings.IsCacheAndLogged();
            NonLoggato = !Loggato;
        }

        private void SetMessaggi()
        {
            //GoogleLogin
            MessagingCenter.Subscribe<string, string>("GoogleLogin", "GoogleLogin", async (obj, obj1) =>
            {
                UserDialogs.Instance.ShowLoading();
                try
                {
                    // The payload is split on ';' into email and name; a payload with no ';'
                    // throws here and ends in the error alert.
                    string mail = obj1.Split(';')[0];
                    string nome = obj1.Split(';')[1];
                    Utente utente = new Utente();
                    // Google users are looked up and registered with "google" in the password
                    // slot. An unknown user is registered and then fetched again.
                    Utente u = await utente.GetUtente(mail, "google");
                    if (u == null)
                    {
                        await utente.RegistraUtente(mail, "google", nome, "");
                        u = await utente.GetUtente(mail, "google");
                    }
                    // If the lookup still gives null, reading u.Nome throws and the catch shows
                    // the generic alert.
                    Settings.Login(u.Nome, u.Email, u.Passw, u.Cognome);
                    Loggato = true;
                    NonLoggato = false;
                    Registrazione = false;
                    Login = false;
                    OnPropertyChanged(nameof(Email));
                    OnPropertyChanged(nameof(Nome));
                    OnPropertyChanged(nameof(Cognome));
                }
                catch
                {
                    UserDialogs.Instance.Alert("Errore durante la richiesta. Riprovare.");
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }
            });
        }

        /// <summary>
        /// With the default false, the login panel is shown; this is how the constructor uses it.
        /// </summary>
        public void SwapMenu(bool registrazione = false)
        {
            if(registrazione)
            {
                Registrazione = true;
                RegColor = Color.FromHex(resources.Color.Primary);
                Login = false;
                LoginColor = Color.FromHex(resources.Color.LightGray);
            } else
            {
                Registrazione = false;
                RegColor = Color.FromHex(resources.Color.LightGray);
                Login = true;
                LoginColor = Color.FromHex(resources.Color.Primary);
            }
            
        }

        public async Task DoLogin()
        {
            UserDialogs.Instance.ShowLoading("Login in corso...");
            try
            {
                // Both fields must pass ValidateData before any request is made; otherwise only
                // the "invalid data" alert is shown.
                if (Utility.ValidateData(Email_form) && Utility.ValidateData(Passw_form)) {
                    await Task.Delay(1000);
                    Utente utente = new Utente();
                    Utente u = await utente.GetUtente(Email_form,Passw_form);
                    // A null result from GetUtente throws here, so a failed credential check shows
                    // the generic error alert.
                    Settings.Login(u.Nome, u.Email, u.Passw, u.Cognome);
                    Loggato = true;
                    NonLoggato = false;
                    Registrazione = false;
                    Login = false;
                    OnPropertyChanged(nameof(Email));
                    OnPropertyChanged(nameof(Nome));
                    OnPropertyChanged(nameof(Cognome));
                }
                else
                {
                    UserDialogs.Instance.Alert("I dati inseriti non sono validi");
                }
            }
            catch
            {
                UserDialogs.Instance.Alert("Errore durante la richiesta. Riprovare.");
            }
            finally
            {
                // The loading overlay is hidden on every path, including validation failure and
                // exceptions.
                UserDialogs.Instance.HideLoading();
            }
        }

        public void DoLogout()
        {
            // This matches the "google" password stored for Google sign-ins, so only those
            // sessions send GoogleLogout.
            if(Settings.Password == "google")
            {
                MessagingCenter.Send<string>("GoogleLogout", "GoogleLogout");
            }
            Loggato = false;
            NonLoggato = true;
            Registrazione = false;
            Login = true;
            // Settings is cleared last, and no change notice is raised afterwards for Nome,
            // Cognome or Email.
            Settings.Logout();
        }
    }
}
