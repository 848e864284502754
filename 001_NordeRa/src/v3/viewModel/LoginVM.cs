/*
 * Holds the state of a combined login and registration form. LabelButton marks the active mode,
 * and LoginOrReg reads it to decide whether Login or Registrazione runs. SwitchTipo changes the
 * mode and swaps the highlight colour between the two choices. IsLogged, IsNotLogged and Email
 * read Settings directly and have no backing field. They are refreshed by raising PropertyChanged
 * by name after a successful login or registration and after Logout.
 */
using NordeRa.v3.models;
using NordeRa.v3.resources;
using CoreAutentico.utils;
using System;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Threading.Tasks;
using Color = Xamarin.Forms.Color;

namespace NordeRa.v3.viewModel
{
    public class LoginVM : BasePropertyChanged
    {
        private string labelButton;
        private Color loginColor;
        private Color regColor;
        private string email_form;
        private string passw_form;




        public string LabelButton
        {
            get
            {
                return labelButton;
            }
            set
            {
                labelButton = value;
                OnPropertyChanged(nameof(LabelButton));
            }
        }

        public Color LoginColor
        {
            get
            {
                return loginColor;
            }
            set
            {
                loginColor = value;
                OnPropertyChanged(nameof(LoginColor));
            }
        }

        public Color RegColor
        {
            get
            {
                return regColor;
            }
            set
            {
                regColor = value;
                OnPropertyChanged(nameof(RegColor));
            }
        }

        public string Email_form
        {
            get
            {
                return email_form;
            }
            set
            {
                email_form = value;
                OnPropertyChanged(nameof(Email_form));
            }
        }

        public string Passw_form
        {
            get
            {
                return passw_form;
            }
            set
            {
                passw_form = value;
                OnPropertyChanged(nameof(Passw_form));
            }
        }

        public bool IsLogged
        {
            get
            {
                return Settings.IsCacheAndLogged();
            }
        }

        public bool IsNotLogged
        {
            get
            {
                return !IsLogged;
            }
        }

        public string Email
        {
            get
            {
                return Settings.Email;
            }
        }

        public LoginVM()
        {
            // Starts in login mode, with the login choice highlighted in the primary colour.
            LabelButton = Lang.Login_label;
            LoginColor = Color.FromHex(resources.Color.Primary);
            RegColor = Color.Gray;
        }

        public void SwitchTipo(string tipo)
        {
            // Returns early when the requested mode is already active, so repeated taps raise no
            // notifications. Any tipo other than "login" selects registration.
            if (tipo == "login" && LabelButton.Equals(Lang.Login_label)
                || tipo == "reg" && LabelButton.Equals(Lang.Registrazione_label))
                return;


            if (tipo == "login")
            {
                LabelButton = Lang.Login_label;
                LoginColor = Color.FromHex(resources.Color.Primary);
                RegColor = Color.Gray;
            }
            else
            {
                LabelButton = Lang.Registrazione_label;
                RegColor = Color.FromHex(resources.Color.Primary);
                LoginColor = Color.Gray;
            }


        }

        public async Task LoginOrReg()
        {
            // Both fields must pass Utility.ValidateData; otherwise an Italian alert is shown and
            // nothing else changes.
            if (Utility.ValidateData(Email_form) && Utility.ValidateData(Passw_form))
            {
                bool loginOrReg;
                // The mode is read from the button text, so this relies on Lang.Login_label and
                // Lang.Registrazione_label being different strings.
                if (LabelButton.Equals(Lang.Login_label))
                {
                    loginOrReg = await Login();
                }
                else
                {
                    loginOrReg = await Registrazione();
                }
                if (loginOrReg)
                {
                    // The Settings-backed properties only update in the view through these
                    // explicit notifications.
                    OnPropertyChanged("IsLogged");
                    OnPropertyChanged("IsNotLogged");
                    OnPropertyChanged("Email");
                }
            }
            else
            {
                UserDialogs.Instance.Alert("I dati inseriti non sono validi");
            }
        }

        private async Task<bool> Login()
        {
            // Shows a loading dialog, waits five seconds, then passes the form email and password
            // to Settings.Login with empty first and last arguments. It hides the dialog and
            // reports success; as written it never returns false.
            UserDialogs.Instance.ShowLoading("Login in corso...");
            
            await Task.Delay(5000);
            Settings.Login("", Email_form, Passw_form, "");
            UserDialogs.Instance.HideLoading();
            return true;
        }

        private async Task<bool> Registrazione()
        {
            // Follows the same steps as Login, including the same Settings.Login call, under a
            // different loading text.
            UserDialogs.Instance.ShowLoading("Registrazione in corso...");

            await Task.Delay(5000);
            Settings.Login("", Email_form, Passw_form, "");
            UserDialogs.Instance.HideLoading();
            return true;
        }

        public void Logout()
        {
            // After Settings.Logout, the three Settings-backed properties are notified so bindings
            // read them again.
            Settings.Logout();
            OnPropertyChanged("IsLogged");
            OnPropertyChanged("IsNotLogged");
            OnPropertyChanged("Email");
        }
    }
}
