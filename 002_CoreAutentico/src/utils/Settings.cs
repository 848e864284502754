/*
 * Keeps the user's login data in Xamarin.Essentials Preferences; each property reads and writes
 * the key named after itself. Login writes all the fields and sets IsLogged. Logout blanks the
 * fields and clears the flag. IsCacheAndLogged checks that a session can be reused.
 */
using Xamarin.Essentials;

namespace CoreAutentico.utils
{
    //dati dell'utente, conservati tra un avvio e l'altro
    public static class Settings
    {
        public static string Nome
        {
            get { return Preferences.Get(nameof(Nome), ""); }
            set { Preferences.Set(nameof(Nome), value); }
        }

        public static string Cognome
        {
            get { return Preferences.Get(nameof(Cognome), ""); }
            set { Preferences.Set(nameof(Cognome), value); }
        }

        public static string Email
        {
            get { return Preferences.Get(nameof(Email), ""); }
            set { Preferences.Set(nameof(Email), value); }
        }

        public static string Password
        {
            get { return Preferences.Get(nameof(Password), ""); }
            set { Preferences.Set(nameof(Password), value); }
        }

        public static bool IsLogged
        {
            get { return Preferences.Get(nameof(IsLogged), false); }
            set { Preferences.Set(nameof(IsLogged), value); }
        }

        public static bool IsCacheAndLogged()
        {
            // The flag alone is not enough: an empty email or password means there is no usable
            // session, even when IsLogged is true.
            return IsLogged && !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password);
        }

        /// <summary>
        /// Note the argument order: the surname comes last, after the password.
        /// </summary>
        public static void Login(string nome, string email, string passw, string cognome)
        {
            Nome = nome;
            Cognome = cognome;
            Email = email;
            Password = passw;
            IsLogged = true;
        }

        public static void Logout()
        {
            // Logout stores empty strings instead of removing the keys; the getters return "" in
            // both cases, so this reads the same as never having logged in.
            Nome = "";
            Cognome = "";
            Email = "";
            Password = "";
            IsLogged = false;
        }
    }
}
