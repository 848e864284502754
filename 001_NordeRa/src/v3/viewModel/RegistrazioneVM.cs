/*
 * Holds the registration form's fields. Only HidePassword raises a change notification, so a view
 * bound to it can show or hide the password as the user toggles it.
 */
namespace NordeRa.v3.viewModel
{
    public class RegistrazioneVM : BasePropertyChanged
    {
        /// <summary>
        /// The password starts out hidden.
        /// </summary>
        private bool hidePassword = true;

        public string Nome { get; set; }

        public string Cognome { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public bool IsChecked { get; set; }

        public bool HidePassword
        {
            get
            {
                return hidePassword;
            }
            set
            {
                hidePassword = value;
                OnPropertyChanged(nameof(HidePassword));
            }
        }

        public RegistrazioneVM()
        {
            Init();
        }
    }
}
