/*
 * Loads the awards for one wine and exposes them as ListaPremi. The constructor starts
 * ShowPremioAsync without waiting for it. That method first reads the language saved in
 * DeviceProfile.txt, falling back to the culture prefix. It then posts the wine id and language
 * and adds one Premio for each entry of the response's "premio" array.
 */
using System;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using NordeRa.v3.utils;
using NordeRa.v3.models;
using CoreAutentico.model;
using System.IO;

namespace NordeRa.v3.viewModel
{
    public class PremioVM
    {
        public ObservableCollection<Premio> ListaPremi { get; set; }
                
        public string GLB_nomevino = "";

        public PremioVM(string nome)
        {
            GLB_nomevino = nome;
            // Not awaited: the constructor returns while the file read and the request are still
            // running.
            ShowPremioAsync(GLB_nomevino);
        }


        /// <summary>
        /// Returns the whole file text, or null when the file does not exist yet, which is the case
        /// until a language has been chosen on the home screen.
        /// </summary>
        public async Task<string> ReadCountAsync()
        {

            string localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DeviceProfile.txt");
            if (localPath == null || !File.Exists(localPath))
            {
                return null;
            }

            var result = string.Empty;
            using (var reader = new StreamReader(localPath, true))
            {
                result = await reader.ReadToEndAsync();

            }

            return result;

        }


        //SHOW DETTAGLIO ON THE PAGE
        public async void ShowPremioAsync(string lc_nomevino)
        {
            // Assigned before any await, so ListaPremi is already set when the constructor
            // returns. Items arrive later through the collection's own change events, because this
            // class raises no PropertyChanged.
            ListaPremi = new ObservableCollection<Premio>();

            var autenticoProdotto = new AutenticoProdotto();

            var lang = "";

                var CurrentLanguage = CultureInfo.CurrentCulture.ToString();
            CurrentLanguage = CurrentLanguage.Split('-')[0];

                var device_profile = await ReadCountAsync();

                if (device_profile != null)
                {
                    // A file holding only a newline counts as no saved choice. Otherwise the text
                    // before the first newline is the code, e.g. "en\n" gives "en".
                    if (device_profile != "\n")
                    {
                        device_profile = device_profile.Split('\n')[0];

                        var langcheck = device_profile;
                        if (langcheck != null)
                            lang = langcheck;
                    }
                    else
                    {
                        // Without a saved choice, "it" cultures get "it" and every other culture
                        // gets "en".
                        if (CurrentLanguage == "it")
                        {
                            lang = "it";
                        }
                        else
                        {
                            lang = "en";
                        }
                    }
                }
                else
                {
                    if (CurrentLanguage == "it")
                    {
                        lang = "it";
                    }
                    else
                    {
                        lang = "en";
                    }
                }

                var url = "https://winery.example/api/action/GetPremio.php";

                var content = new Dictionary<string, string>
                {
                    { "id_data", lc_nomevino },
                    { "lang", lang }
                };

                try
                {
                    // Any failure in the request, the parsing or a missing "premio" key is caught
                    // below and only logged. ListaPremi then keeps whatever items were added
                    // before the failure.
                    string response = await Utility.PostRequestWithUrlParamsJson(url, content);
                    JObject test = JObject.Parse(response);
                    Console.WriteLine(test.ToString());

                    foreach (var o in test["premio"])
                    {
                        ListaPremi.Add(new Premio { Nomepremio = ((string)o["nomepremio"]), Riconoscimento = ((string)o["riconoscimento"]), TestoPremio = ((string)o["testopremio"]), Immagine = "https://" + ((string)o["immagine"]), Annopremio = ((string)o["annopremio"])});
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }

        }

    }
}
