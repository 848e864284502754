/*
 * Drives the home screen of an NFC wine-authentication app. It builds the product list, tracks
 * which product the user has picked, and reacts to NFC tags by verifying each one and opening a
 * result page. The constructor subscribes LetturaProdotto to CrossNFCext message events, fills
 * ListaProdotti and resets the selection. On Android it sends an "Nfc" message, then starts an
 * update check without waiting for it. Text language follows the device culture unless GLB_lingua
 * is set, which ChangeLanguage and every tag read do. ChangeLanguage also saves the choice to
 * DeviceProfile.txt, where PremioVM reads it back. The Reading flag stops a second tag read from
 * starting while one is still being verified.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Plugin.NFC;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Acr.UserDialogs;
using NordeRa.v3.models;
using NordeRa.v3.utils;
using NordeRa.v3.views;
using CoreAutentico.model;
using CoreAutentico.utils;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using System.Windows.Input;
using Plugin.Connectivity;
using Plugin.LatestVersion;
using Xamarin.Essentials;




namespace NordeRa.v3.viewModel
{
    public class HomeVM : BasePropertyChanged
    {
        private ProdottiHome prodottoSelezionato;
        private string labelProdottoSelezionato;
        private bool selezionato;
        private FileImageSource imgRilevazione;
        /// <summary>
        /// Two-letter language code ("it" or "en") used by the hand-built strings below. It stays
        /// null until ChangeLanguage or a tag read sets it, and while it is null the culture's
        /// language prefix is used instead.
        /// </summary>
        public string GLB_lingua;
        public string resourcePrefix;

        public bool IsIOS
        {
            get
            {
                return Device.RuntimePlatform == "iOS";
            }
        }

        public bool IsAndroid
        {
            get
            {
                return Device.RuntimePlatform == "Android";
            }
        }

        /// <summary>
        /// Built once in the constructor, so its Location_tag texts use the language active at that
        /// moment; ChangeLanguage does not rebuild it.
        /// </summary>
        public ObservableCollection<ProdottiHome> ListaProdotti { get; set; }

        public ObservableCollection<Image> list { get; set; }

        public string Testo_bottone { get; set; }

        public string TestoHomeEtichetta { get; set; }

        /// <summary>
        /// One assignment updates everything the view shows for the selection: Selezionato, the
        /// detection image and the label are all recomputed in the setter before the value itself
        /// is stored.
        /// </summary>
        public ProdottiHome ProdottoSelezionato
        {
            get
            {
                return prodottoSelezionato;
            }
            set
            {
                // True for any non-null product, so the view can toggle selection-only elements
                // from this flag alone.
                Selezionato = value != null;
                var CurrentLanguage = CultureInfo.CurrentCulture.ToString();
                // Keeps the part before the first hyphen, e.g. "it-IT" becomes "it"; a culture
                // name without a hyphen is kept whole.
                CurrentLanguage = CurrentLanguage.Split('-')[0];
                // With no selection both branches set the same base image; only the label changes,
                // Italian for "it" and English for any other code.
                if (value == null)
                {
                    if(GLB_lingua == null)
                    {
                        ImgRilevazione = new FileImageSource { File = "ril_base"};
                        if (CurrentLanguage == "it")
                        {
                            LabelProdottoSelezionato = "Seleziona un vino";
                        }
                        else
                        {
                            LabelProdottoSelezionato = "Select a wine";
                        }
                    }
                    else
                    {
                        ImgRilevazione = new FileImageSource { File = "ril_base" };
                        if (GLB_lingua == "it")
                        {
                            LabelProdottoSelezionato = "Seleziona un vino";
                        }
                        else
                        {
                            LabelProdottoSelezionato = "Select a wine";
                        }
                    }
                }
                else
                {
                    // A language chosen in the app overrides the device culture for the image and
                    // label below.
                    if (GLB_lingua != null)
                    {
                        CurrentLanguage = GLB_lingua;
                    }

                    // The two switches differ only in the fallback: the two listed names get their
                    // own image in either language, while any other name gets the Italian or the
                    // English default image.
                    if (CurrentLanguage == "it")
                    {
                        switch (value.Nome)
                        {
                            case "Terre Brune":
                                ImgRilevazione = new FileImageSource { File = "ril_terre_brune.png"};
                                break;
                            case "Rocca Rubia":
                                ImgRilevazione = new FileImageSource { File = "ril_rocca_rubia.png"};
                                break;
                            default:
                                ImgRilevazione = new FileImageSource { File = "ril_default.png"};
                                break;
                        }
                    }
                    else
                    {
                        switch (value.Nome)
                        {
                            case "Terre Brune":
                                ImgRilevazione = new FileImageSource { File = "ril_terre_brune.png" };
                                break;
                            case "Rocca Rubia":
                                ImgRilevazione = new FileImageSource { File = "ril_rocca_rubia.png" };
                                break;
                            default:
                                ImgRilevazione = new FileImageSource { File = "ril_default_EN.png" };                                
                                break;
                        }
                    }

                    // The label embeds the product name as it stands, e.g. a product named X under
                    // "en" gives "You're detecting X".
                    if (CurrentLanguage == "it")
                    {
                        LabelProdottoSelezionato = "Stai rilevando " + $"{value.Nome}";
                    }
                    else
                    {
                        LabelProdottoSelezionato = "You're detecting " + $"{value.Nome}"; 
                    }

                }
                // The field is stored after the dependent properties are set, so handlers of those
                // earlier notifications still read the previous ProdottoSelezionato.
                prodottoSelezionato = value;
                OnPropertyChanged(nameof(ProdottoSelezionato));
                
            }
        }

        public string LabelProdottoSelezionato
        {
            get
            {
                return labelProdottoSelezionato;
            }
            set
            {
                labelProdottoSelezionato = value;
                OnPropertyChanged(nameof(LabelProdottoSelezionato));
            }
        }

        public bool Selezionato
        {
            get
            {
                return selezionato;
            }
            set
            {
                selezionato = value;
                OnPropertyChanged(nameof(Selezionato));
            }
        }

        public FileImageSource ImgRilevazione
        {
            get
            {
                return imgRilevazione;
            }
            set
            {
                imgRilevazione = value;
                OnPropertyChanged(nameof(ImgRilevazione));
            }
        }

        /// <summary>
        /// Guard for LetturaProdotto: tags that arrive while it is true are ignored. It raises no
        /// change notification, so bindings do not follow it.
        /// </summary>
        public bool Reading { get; set; }

        public HomeVM()
        {
            Init();
            // Hooks tag events before anything else. UnsetEvent removes the same handler and is
            // the way to stop this instance from receiving reads.
            SetEvent();
            Reading = false;
            ListaProdotti = GetProdottiHome();
            // Assigning null runs the setter's empty-selection branch, which sets the base image
            // and the "select a wine" label in the culture's language.
            ProdottoSelezionato = null;
            

            // Only iOS needs a button to start a read; on other platforms the text says reading is
            // already active.
            Testo_bottone = IsIOS ? "AVVIA LA RILEVAZIONE DEL TAG NFC" : "LA RILEVAZIONE TAG NFC E' ATTIVA";
            if (Device.RuntimePlatform == "Android")
            {
                // Publishes a MessagingCenter message keyed "Nfc" only on Android; whatever
                // subscribes to it there reacts to it.
                MessagingCenter.Send<string>("Nfc", "Nfc");
            }
            // Runs without being awaited, so the constructor finishes while the version check and
            // any dialog it shows are still pending.
            Checkversion();

            // LocalizedString calls the delegate again whenever LocalizationResourceManager's
            // culture changes, so the shown name follows ChangeLanguage. The delegate reads
            // languageMapping, which is assigned further down, so it has to be evaluated only
            // after the constructor completes.
            CurrentLanguage = new LocalizedString(() => GetCurrentLanguageName());

            Italiano = "Italiano";
            English = "English";


            ChangeLanguageCommand = new AsyncCommand(ChangeLanguage);

            // Each pair maps a display-name delegate to the culture code passed to CultureInfo;
            // the delegate is evaluated each time a name is needed.
            languageMapping = new List<LanguagePair>() //pair is used for language picker
            {
                new LanguagePair { name = () => Italiano, value = "it" },
                new LanguagePair { name = () => English, value = "en" },
            };
        }

        private List<LanguagePair> languageMapping { get; }
        public LocalizedString CurrentLanguage { get; }
        public ICommand ChangeLanguageCommand { get; }
        public string Italiano { get; }
        public string English { get; }
        public string Linguaa { get; }

        public class LanguagePair
        {
            public Func<string> name;
            public string value;
        }

        private string GetCurrentLanguageName()
        {
            // Finds the pair whose code equals the current culture's two-letter name, e.g. "it-IT"
            // gives "it" and returns "Italiano". SingleOrDefault throws if two pairs share a code.
            var name = languageMapping.SingleOrDefault(m => m.value == LocalizationResourceManager.Current.CurrentCulture.TwoLetterISOLanguageName)?.name();
            // Cultures with no pair, such as "fr", fall back to the culture's own DisplayName.
            if (name == null)
                return LocalizationResourceManager.Current.CurrentCulture.DisplayName;
            else
                return name;
        }

        private async Task ChangeLanguage()
        {
            // The action sheet lists the display names. Cancelling or dismissing it returns null,
            // which leaves the culture, GLB_lingua and the file unchanged.
            var selectedName = await Application.Current.MainPage.DisplayActionSheet("", null, null, languageMapping.Select(m => m.name()).ToArray());
            if (selectedName == null)
                return;

            // Maps the chosen display name back to its code; Single requires display names to be
            // unique.
            var culture = languageMapping.Single(m => m.name() == selectedName).value;
            // The manager's culture drives resource-bound text and CurrentLanguage. GLB_lingua is
            // set too, so the strings this class builds by hand follow the same choice.
            LocalizationResourceManager.Current.CurrentCulture = new CultureInfo(culture);
            GLB_lingua = culture;

            Console.WriteLine("lingua seleziona" + GLB_lingua);

            // Only the empty-selection label is refreshed here; a selected product keeps its label
            // and image until the selection is set again.
            if (ProdottoSelezionato == null) {
                if (GLB_lingua == "it")
                {
                    LabelProdottoSelezionato = "Seleziona un vino";
                }
                else
                {
                    LabelProdottoSelezionato = "Select a wine";
                }
            }
            // Saves the code so PremioVM can read it back. The call is not awaited, so the method
            // returns before the write finishes.
            scrivitesto(GLB_lingua);
        }

        //SCRITTURA DELLA LINGUA CHE HA SCELTO IL TELEFONO
        public async void scrivitesto(string lc_input)
        {
            string SomeUserSetting = lc_input;
            // Overwrites DeviceProfile.txt in the personal folder with the code followed by a
            // newline; PremioVM takes the text before the first newline. Because this is async
            // void, callers can neither await the write nor catch its errors.
            string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DeviceProfile.txt");
            using (StreamWriter writer = File.CreateText(folderPath))
            {
                await writer.WriteLineAsync(SomeUserSetting);
            }

        }


        public async void Checkversion()
        {
            var network_api = CrossConnectivity.Current;
            var Connectivity_test = Connectivity.NetworkAccess;
    // Both Xamarin.Essentials and the Connectivity plugin must report internet before the store is
    // queried; otherwise the else branch only shows an alert.
    if (Connectivity_test == Xamarin.Essentials.NetworkAccess.Internet && network_api.IsConnected)
    {
        try
        {

        // Exceptions from the store lookup, the dialog or opening the store are caught below and
        // only logged.
        if (!await CrossLatestVersion.Current.IsUsingLatestVersion())
        {
            // Language is chosen the same way as elsewhere: culture prefix unless GLB_lingua is
            // set; "it" gets Italian text and any other code gets English.
            var CurrentLanguageC = CultureInfo.CurrentCulture.ToString();

            CurrentLanguageC = CurrentLanguageC.Split('-')[0];

            if (GLB_lingua != null)
            {
                CurrentLanguageC = GLB_lingua;
            }

            if (CurrentLanguageC == "it")
            {
                bool upgrade = await Application.Current.MainPage.DisplayAlert("Nuova versione disponibile!", "C'è una nuova versione disponibile. Scaricarla adesso?", "Si", "No");
                if (upgrade)
                {
                    // On iOS a fixed App Store address is opened through Launcher; on other
                    // platforms the plugin opens the store listing.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        await Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://apps.apple.com/tc/app/lornenor-nfc/idYOUR_APP_ID"));
                    }
                    else
                    {
                        await CrossLatestVersion.Current.OpenAppInStore();
                    }
                }
            }
            else
            {
                bool upgrade = await Application.Current.MainPage.DisplayAlert("New Version Available!", "There is a new version of this app available. Would you like to update now?", "Yes", "No");
                if (upgrade)
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        await Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://apps.apple.com/tc/app/lornenor-nfc/idYOUR_APP_ID"));
                    }
                    else
                    {
                        await CrossLatestVersion.Current.OpenAppInStore();
                    }
                }
            }
        }
        }catch(Exception ex)
                {
                        Console.WriteLine(ex.ToString());
                    }
}
    else
    {
    // Offline the same language rule applies, and the user is only told to connect; no retry is
    // scheduled.
    var CurrentLanguageF = CultureInfo.CurrentCulture.ToString();

    CurrentLanguageF = CurrentLanguageF.Split('-')[0];

    if (GLB_lingua != null)
    {
        CurrentLanguageF = GLB_lingua;
    }

    if (CurrentLanguageF == "it")
    {
        await UserDialogs.Instance.AlertAsync("Connettiti alla rete per verificare la tua versione dell'app.");
    }
    else
    {
        await UserDialogs.Instance.AlertAsync("Connect to the network to check your app version.");
    }
    }


        }

    public void SetEvent()
        {
            CrossNFCext.Current.OnMessageReceived += LetturaProdotto;
        }

        public void UnsetEvent()
        {
            // Removes the handler added by SetEvent; until this runs, every tag event still
            // reaches LetturaProdotto on this instance.
            CrossNFCext.Current.OnMessageReceived -= LetturaProdotto;
        }

        /// <summary>
        /// Toggles selection between two products. With no previous product the new one is shown.
        /// Choosing the current product again hides it and clears the selection. Choosing another
        /// shows it and hides the previous one. The finally block stores successivo even if Show or
        /// Hide throws; on a repeat choice it is null only if Hide returned normally.
        /// </summary>
        public void SelezionaProdotto(ProdottiHome precedente, ProdottiHome successivo)
        {
            try
            {
                if (precedente == null)
                {
                    successivo.Show();
                }
                else
                {
                    if (precedente == successivo)
                    {
                        precedente.Hide();
                        successivo = null;
                    }
                    else
                    {
                        successivo.Show();
                        precedente.Hide();
                    }
                
                }
            }
            finally
            {
                ProdottoSelezionato = successivo;
            }
        }


        /// <summary>
        /// Returns the same five products in both languages; only the Location_tag text differs.
        /// The language is the culture prefix unless GLB_lingua is already set, which during
        /// construction happens only if a tag event has already fired.
        /// </summary>
        private ObservableCollection<CoreAutentico.model.ProdottiHome> GetProdottiHome()
        {

            var CurrentLanguage = CultureInfo.CurrentCulture.ToString();
            CurrentLanguage = CurrentLanguage.Split('-')[0];

            if (GLB_lingua != null)
            {
                CurrentLanguage = GLB_lingua;
            }

            if (CurrentLanguage == "it")
            {
                return new ObservableCollection<ProdottiHome>
            {
                new ProdottiHome { Nome="Rocca Rubia", Location_tag="Il TAG NFC è nella etichetta posteriore", Img = new FileImageSource { File="rocca_rubia1.png"} },
                new ProdottiHome { Nome="Shardana", Location_tag="Il TAG NFC è nella etichetta posteriore", Img= new FileImageSource { File="shardana2.png"} },
                new ProdottiHome { Nome="Terre Brune", Location_tag="Il TAG NFC è nella etichetta posteriore", Img= new FileImageSource { File="terre_brune1.png"} },
                new ProdottiHome { Nome="Villa di Chiesa", Location_tag="Il TAG NFC è nella etichetta posteriore", Img= new FileImageSource { File="villa_di_chiesa1.png"} },
                new ProdottiHome { Nome="Villa Solais", Location_tag="Il TAG NFC è nella etichetta posteriore", Img= new FileImageSource { File="villa_solais1.png"} },
                };
            }
            return new ObservableCollection<ProdottiHome>
            {
                new ProdottiHome { Nome="Rocca Rubia", Location_tag="The NFC TAG is on the back label", Img= new FileImageSource { File="rocca_rubia1.png"} },
                new ProdottiHome { Nome="Shardana", Location_tag="The NFC TAG is on the back label", Img= new FileImageSource { File="shardana2.png"} },
                new ProdottiHome { Nome="Terre Brune", Location_tag="The NFC TAG is on the back label", Img= new FileImageSource { File="terre_brune1.png"} },
                new ProdottiHome { Nome="Villa di Chiesa", Location_tag="The NFC TAG is on the back label", Img= new FileImageSource { File="villa_di_chiesa1.png"} },
                new ProdottiHome { Nome="Villa Solais", Location_tag="The NFC TAG is on the back label", Img= new FileImageSource { File="villa_solais1.png"} },
            };
        }

        /// <summary>
        /// Runs for every NFC message. It fixes the language, wraps the tag in an AutenticoProdotto
        /// and, when no read is running and the home page is alone on the navigation stack,
        /// verifies the tag and pushes the page that matches the result.
        /// </summary>
        private async void LetturaProdotto(ITagInfo tag)
        {
            // Every read resets GLB_lingua from the device culture, replacing any language picked
            // with ChangeLanguage. Any prefix other than "it" becomes "en", e.g. "de-DE" gives
            // "en", so GLB_lingua is never null after this point.
            var CurrentLanguage_yo = CultureInfo.CurrentCulture.ToString();
            CurrentLanguage_yo = CurrentLanguage_yo.Split('-')[0];
            if (CurrentLanguage_yo != null) { GLB_lingua = CurrentLanguage_yo; }
            if (CurrentLanguage_yo != "it") { CurrentLanguage_yo = "en"; GLB_lingua = CurrentLanguage_yo; }

            var autenticoProdotto = new AutenticoProdotto
            {
                AutenticoTAG = new AutenticoTAG
                {
                    TagInfo = tag
                }
            };




                try
                {
                    if (!Reading)
                    {
                        // Reading only when the stack holds a single page keeps a tag from pushing
                        // a second result page over one already open.
                        if (Shell.Current.Navigation.NavigationStack.Count == 1)
                        {
                        UserDialogs.Instance.ShowLoading("Verifico il tag...");
                            // Set before the await so tags that arrive during verification or
                            // navigation are ignored.
                            Reading = true;
                            var status = await autenticoProdotto.LetturaProdotto(CurrentLanguage_yo, "", false);

                            // OK opens the detail page and OK_OFFLINE opens the offline page.
                            // ERRORE_TAG opens the tag-error page. Both repetition statuses and
                            // ERRORE open the repetition error page. Any other status pushes
                            // nothing.
                            switch (status)
                            {
                                case StatusLettura.OK:
                                await Shell.Current.Navigation.PushAsync(new DettaglioPage_new(autenticoProdotto));
                                break;
                                case StatusLettura.OK_OFFLINE:
                                    Page toPush = new OfflinePage_new(autenticoProdotto);
                                    await Shell.Current.Navigation.PushAsync(toPush);
                                    break;
                                case StatusLettura.ERRORE_RIPETIZIONE:
                                    await Shell.Current.Navigation.PushAsync(new ErrorePage_new(autenticoProdotto, ErrorePage_new.ERRORE_RIPETIZIONE));
                                    break;
                                case StatusLettura.ERRORE_RIPETIZIONE_DUE:
                                    // Logs the tag's Data2 before showing the same page as a plain
                                    // repetition.
                                    var showproduct = autenticoProdotto.AutenticoTAG.Data2;
                                    Console.WriteLine("nome vino");
                                    Console.WriteLine(showproduct);
                                    await Shell.Current.Navigation.PushAsync(new ErrorePage_new(autenticoProdotto, ErrorePage_new.ERRORE_RIPETIZIONE));
                                    break;
                                case StatusLettura.ERRORE_TAG:
                                    await Shell.Current.Navigation.PushAsync(new ErrorePage_new(autenticoProdotto, ErrorePage_new.ERRORE_TAG));
                                    break;
                                case StatusLettura.ERRORE:
                                    await Shell.Current.Navigation.PushAsync(new ErrorePage_new(autenticoProdotto, ErrorePage_new.ERRORE_RIPETIZIONE));
                                    break;
                            }



                        // Cleared only after the push has been awaited, so the guard covers the
                        // whole read-and-navigate sequence.
                        Reading = false;


                    }
                }
                }
                catch (Exception f)
                {
                    Console.WriteLine("errore durante la lettura del tag : " + f);
                    var CurrentLanguage = CultureInfo.CurrentCulture.ToString();
                     
                // GLB_lingua was set at the top of the method, so here it is always "it" or "en"
                // and picks the alert language.
                if (GLB_lingua != null)
                {
                    CurrentLanguage = GLB_lingua;
                }

                if (CurrentLanguage == "it")
                    {
                        UserDialogs.Instance.Alert("C'è stato un errore durante la lettura del tag, riprova.");
                    }
                    else
                    {
                        UserDialogs.Instance.Alert("There was an error during the reading, try again.");
                    }
                // After the alert, an exception is handled like a repetition error. Reading is
                // then cleared so the next tag is processed.
                await Shell.Current.Navigation.PushAsync(new ErrorePage_new(autenticoProdotto, ErrorePage_new.ERRORE_RIPETIZIONE));
                Reading = false;

                }
        }
    }
}
