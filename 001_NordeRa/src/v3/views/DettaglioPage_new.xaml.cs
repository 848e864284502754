/*
 * Code-behind for a product detail page. The constructor wraps the product in a DettaglioVM set as
 * BindingContext and keeps the product name in GLB_nome, and the handlers read the product back
 * from that BindingContext. Swipes move the view model's Index through the product images,
 * wrapping at both ends. Other handlers open a tasting page, the product PDF and a report page, or
 * copy a label's text. The awards button reads the saved device profile to choose a language,
 * posts the product name to a remote endpoint and, depending on the returned status, opens the
 * award page or shows an alert.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using NordeRa.v3.models;
using NordeRa.v3.viewModel;
using CoreAutentico.model;
using CoreAutentico.utils;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;

namespace NordeRa.v3.views
{
    public partial class DettaglioPage_new : CustomContentPage
    {

        /// <summary>
        /// Set once in the constructor; it is passed to the tasting and award pages and sent as
        /// id_data in the award request.
        /// </summary>
        public string GLB_nome = "";

        public DettaglioPage_new(AutenticoProdotto autenticoProdotto)
        {
            InitializeComponent();

            // Every handler casts BindingContext back to DettaglioVM, so assigning an object of
            // another type here would make those casts yield null.
            BindingContext = new DettaglioVM(autenticoProdotto);
            GLB_nome = autenticoProdotto.DatiProdotto.Nome;
        }
        protected override void OnAppearing()
        {
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }
        private void SfogliaFotoProdotto(object sender, SwipedEventArgs e)
        {
            try
            {
                DettaglioVM detVM = BindingContext as DettaglioVM;

                int len = detVM.AutenticoProdotto.DatiProdotto.Imgs.Count;
                int index = detVM.Index;

                // With zero or one image there is nothing to cycle, so Index is left unchanged.
                if (len > 1)
                {
                    // A right swipe steps back and wraps from the first image to the last: with 3
                    // images and index 0, the index becomes 2.
                    if (e.Direction == SwipeDirection.Right)
                    {
                        try
                        {
                            if (index - 1 < 0)
                            {
                                index = len - 1;
                            }
                            else
                            {
                                index = index - 1;
                            }

                        }
                        catch {
                            index = len - 1;
                        }
                    }
                    else
                    {
                        // Every direction other than Right, including Up and Down, steps forward
                        // and wraps: index 2 of 3 becomes 0.
                        if(index + 1 >= len)
                        {
                            index = 0;
                        }
                        else
                        {
                            index = index + 1;
                        }
                    }
                    detVM.Index = index;
                }
            }
            catch(Exception ee)
            {
                Console.WriteLine(ee);
            }
        }
        private async void Apri_degustazione(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new DegustaPage(GLB_nome));
        }
        private void ApriPdf(object sender, EventArgs e)
        {
            DettaglioVM vm = BindingContext as DettaglioVM;

            string path = "https://products.example/uploads/photo/";

            string pdf = vm.AutenticoProdotto.DatiProdotto.Pdf;

            // The address is a fixed folder followed by the product's Pdf value, and the call is
            // not awaited, so the handler returns before the launcher finishes.
            Launcher.OpenAsync(path+pdf);
        }
        private async void SegnalaProdotto(object sender, EventArgs e)
        {
            string lan = CultureInfo.CurrentCulture.ToString();
            // The language code is the culture name up to the first hyphen, so "it-IT" gives "it";
            // here it only chooses the alert text.
            string CurrentLanguage = lan.Split('-')[0];
            DettaglioVM vm = BindingContext as DettaglioVM;
            // Nothing happens unless Utility.IsAutenticoOk returns 2; after that, the login flag
            // decides between opening the report page and showing an alert.
            if (await Utility.IsAutenticoOk() == 2)
            {
                if (Settings.IsLogged)
                {
                    await Shell.Current.Navigation.PushAsync(new SegnalaPage_new(vm.AutenticoProdotto));
                }
                else
                {
                    if (CurrentLanguage == "it")
                        UserDialogs.Instance.Alert("Al momento non è possibile effettuare una segnalazione.");
                    else
                        UserDialogs.Instance.Alert("At the moment it is not possible to make a report");
                }
            }

        }
        /// <summary>
        /// Returns the whole text of DeviceProfile.txt from the personal documents folder, or null
        /// when the file does not exist; getPremio uses its first line as a saved language.
        /// </summary>
        public static async Task<string> ReadCountAsync()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DeviceProfile.txt");

            if (path == null) return null;
            if (!File.Exists(path)) return null;


            string lines = string.Empty;
            using (StreamReader reader = File.OpenText(path))
                lines = await reader.ReadToEndAsync();

            return lines;
        }
        private async void SalvaAppunti(object sender, EventArgs e)
        {
            try
            {
                Label l = sender as Label;
                // Empty or null text shows nothing, and any exception, such as a sender that is
                // not a Label, is swallowed without a message.
                if (!string.IsNullOrEmpty(l.Text))
                {
                    await Clipboard.SetTextAsync(l.Text);
                    await UserDialogs.Instance.AlertAsync("Identificatore " + l.Text + " copiato negli appunti");
                }
            }
            catch
            {

            }
        }
        private async Task getPremio()
        {
            string profile = await ReadCountAsync();

            string lan = CultureInfo.CurrentCulture.ToString();
            string getLang = lan.Split('-')[0];

            // A saved language, the first line of the device profile, takes precedence over the
            // device culture; the profile reset at start holds none.
            if (!string.IsNullOrEmpty(profile?.Split('\n')[0]))
            {
                getLang = profile.Split('\n')[0];
            }

            // Every language other than Italian collapses to English, so "fr" becomes "en".
            if (getLang == "it")
                getLang = "it";
            else
                getLang = "en";

            string website = "https://winery.example/api/action/GetPremio.php";


            // The server identifies the wine by its product name, not by a numeric id.
            var structure = new Dictionary<string, string>
                    { { "id_data", GLB_nome },
                        {"lang", getLang} };


            var response = await Utility.PostRequestWithUrlParamsJson(website, structure);

            JObject joResponse = JObject.Parse(response);
            // A status above zero opens the award page, zero means no awards yet, and a negative
            // status shows an error alert.
            if (Convert.ToInt32(joResponse["status"]) > 0)
            {
                await Shell.Current.Navigation.PushAsync(new PremioPage(GLB_nome));
            }
            else
            {
                if (Convert.ToInt32(joResponse["status"]) == 0)
                {
                    if (getLang == "it")
                        await DisplayAlert("", "questo vino non ha ancora vinto nessun premio", "Indietro");
                    else
                        await DisplayAlert("", "this wine has not yet won any awards", "Quit");
                }

                else
                {
                    if (getLang == "it")
                        await DisplayAlert("ERRORE", "non è possibile completare questa operazione, per favore riprova più tardi", "Indietro");
                    else
                        await DisplayAlert("ERROR", "this operation cannot be completed, please try again later", "Quit");
                }
            }
        }
        private async void Premio_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Network, parsing or navigation exceptions from getPremio end up in the catch,
                // which always shows its alert in Italian whatever the device language.
                await getPremio();
            }
            catch (Exception ee)
            {
                Console.WriteLine("errore premio:" + ee);
                await DisplayAlert("Attenzione", "Non è possibile visualizzare i premi al momento, riprova più tardi", "OK");
            }
        }

    }
}
