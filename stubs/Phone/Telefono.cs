// Stand-in for the phone: the host's part (MainActivity's role) and its screen. It creates the
// real App on the headless platform, starts NFC listening when the app sends "Nfc", answers the
// "Google" sign-in messages, takes the user's commands and prints the screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.LatestVersion;
using Plugin.Media;
using Plugin.NFC;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NordeRa.Phone
{
    public class Telefono
    {
        static Telefono acceso;
        static CultureInfo linguaDispositivo;
        readonly List<string> eventi = new List<string>();
        Page visibile;
        bool accessoGoogle;
        int operazioniSpente;

        public App App { get; private set; }
        public Shell Shell => (Shell)App.MainPage;

        /// <summary>The page on screen: the top of the current tab's stack, made when first shown.</summary>
        public Page Pagina
        {
            get
            {
                var pila = Shell.CurrentItem.CurrentItem.Stack;
                return pila.Count > 1 ? pila[pila.Count - 1] : ((IShellContentController)Shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
            }
        }

        /// <summary>
        /// Starts the app on the phone with its data folder, as MainActivity does; the first
        /// start also sets the device state of a phone just switched on (network on, a GPS fix,
        /// permissions granted when asked) and, while none is set, the store at the installed
        /// version. A later start is the app closed and opened again: the device keeps its state.
        /// </summary>
        public static async Task<Telefono> Avvia(string cartellaDati)
        {
            Piattaforma.Avvia(cartellaDati);
            // The device language is the machine's (without one, the app's own language); a
            // language the app chose lasts only while it runs.
            linguaDispositivo ??= CultureInfo.CurrentCulture.Name == "" ? new CultureInfo("it-IT") : CultureInfo.CurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = linguaDispositivo;
            if (acceso == null)
            {
                Connectivity.NetworkAccess = NetworkAccess.Internet;
                CrossConnectivity.Current.IsConnected = true;
                CrossGeolocator.Current.Posizione = new Position(39.1667, 8.5167);
                CrossPermissions.Current.Risposta = PermissionStatus.Granted;
            }
            CrossLatestVersion.Current.VersioneInstallata = typeof(App).Assembly.GetName().Version.ToString(3);
            CrossLatestVersion.Current.VersioneStore ??= CrossLatestVersion.Current.VersioneInstallata;

            var telefono = new Telefono();
            await Piattaforma.Main.Esegui(() =>
            {
                acceso?.Spegni();
                acceso = telefono;
                // What a switched-off app left waiting never ends: only this app's work counts.
                telefono.operazioniSpente = Piattaforma.Main.Operazioni;
                telefono.AvviaApp();
            });
            await telefono.Attendi();
            return telefono;
        }

        void Registra(string evento)
        {
            lock (eventi) eventi.Add(evento);
        }

        void ImpostazioniAperte() => Registra("Impostazioni aperte");

        /// <summary>Switched off, as the app's process ends: what was on screen and every subscription go.</summary>
        void Spegni()
        {
            Dispositivo.Azione -= Registra;
            UserDialogs.Instance.Evento -= Registra;
            CrossPermissions.Current.ImpostazioniAperte -= ImpostazioniAperte;
            // On a phone the app's process ends, and every MessagingCenter subscription goes with
            // it. Here the process goes on, so the hub's non-public ClearSubscribers is called by
            // reflection. Static fields of the app keep their values across a restart.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            CrossNFC.Current.Spegni();
            UserDialogs.Instance.Spegni();
            Popup.Aperto = null;
        }

        void AvviaApp()
        {
            Dispositivo.Azione += Registra;
            UserDialogs.Instance.Evento += Registra;
            CrossPermissions.Current.ImpostazioniAperte += ImpostazioniAperte;
            MessagingCenter.Subscribe<string>(this, "Nfc", s => CrossNFC.Current.StartListening());
            MessagingCenter.Subscribe<string>(this, "Google", s => { accessoGoogle = true; eventi.Add("Accesso con Google: scrivi 'account EMAIL NOME'"); });
            MessagingCenter.Subscribe<string>(this, "GoogleLogout", s => eventi.Add("Disconnesso da Google"));
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, async (p, a) =>
                a.SetResult(await UserDialogs.Instance.Apri(a.Title, a.Message, a.Accept, a.Cancel) == a.Accept));
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName, async (p, a) =>
                a.SetResult(await UserDialogs.Instance.Apri(a.Title, null, a.Buttons.Concat(new[] { a.Destruction, a.Cancel }).ToArray())));
            App = new App();
            // No renderer exists here to enable pages, so the Shell and each page added to the app
            // are marked platform-enabled by hand.
            App.DescendantAdded += (s, e) => { if (e.Element is Page p) p.IsPlatformEnabled = true; };
            Shell.IsPlatformEnabled = true;
            Shell.SendAppearing();
            Aggiorna();
        }

        /// <summary>The page on screen changed: the old one disappears and the new one appears, as the platform does.</summary>
        void Aggiorna()
        {
            var pagina = Pagina;
            if (pagina == visibile)
                return;
            visibile?.SendDisappearing();
            visibile = pagina;
            if (pagina != null)
            {
                pagina.IsPlatformEnabled = true;
                pagina.SendAppearing();
            }
        }

        /// <summary>Waits until the app's work for the last command has finished, or waits on the user.</summary>
        public async Task Attendi()
        {
            // A phone redraws while the app works; here the screen is read only once the app is
            // quiet. Polls run every 50 ms, at most 600 times (30 s). A poll is quiet when the
            // queue is empty and idle, and either no operation started since this start is still
            // pending or, while a dialog is open, more than 20 polls have passed. At the third
            // quiet poll in a row the visible page is checked again, and six in a row (300 ms) end
            // the wait.
            for (int quiete = 0, i = 0; i < 600 && quiete < 6; i++)
            {
                await Task.Delay(50);
                bool inAttesa = UserDialogs.Instance.Aperti.Count > 0 ? i > 20 : Piattaforma.Main.Operazioni == operazioniSpente;
                quiete = Piattaforma.Main.Inattivo && inAttesa ? quiete + 1 : 0;
                if (quiete == 3)
                    await Piattaforma.Main.Esegui(Aggiorna);
            }
        }

        /// <summary>Carries out one command line and returns what it says; the screen is printed apart.</summary>
        public async Task<string> Comando(string riga)
        {
            riga = riga.Trim();
            int spazio = riga.IndexOf(' ');
            string verbo = spazio < 0 ? riga : riga.Substring(0, spazio);
            string resto = spazio < 0 ? "" : riga.Substring(spazio + 1).Trim();
            string esito;
            try
            {
                esito = await Piattaforma.Main.Esegui(() => Esegui(verbo.ToLowerInvariant(), resto));
            }
            catch (Exception e)
            {
                esito = "Errore: " + e.Message;
            }
            await Attendi();
            return esito;
        }

        string Esegui(string verbo, string resto)
        {
            string[] parti = resto.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string chiave = resto.Contains('=') ? resto.Substring(0, resto.IndexOf('=')).Trim() : resto;
            string valore = resto.Contains('=') ? resto.Substring(resto.IndexOf('=') + 1).Trim() : null;
            switch (verbo)
            {
                case "screen":
                case "":
                    return null;
                case "tab":
                    var tab = Shell.CurrentItem.Items.FirstOrDefault(s => string.Equals(s.Title, resto, StringComparison.OrdinalIgnoreCase));
                    if (tab == null)
                        return "Nessuna scheda '" + resto + "'.";
                    Shell.CurrentItem.CurrentItem = tab;
                    Aggiorna();
                    return null;
                case "tap":
                    return Tocca(resto);
                case "type":
                    var entry = Elementi().OfType<Entry>().FirstOrDefault(e => e.Placeholder == chiave || Nome(e) == chiave);
                    if (entry == null || valore == null)
                        return "Nessun campo '" + chiave + "' (scrivi: type SEGNAPOSTO = TESTO).";
                    entry.Text = valore;
                    return null;
                case "pick":
                    var pickers = Elementi().OfType<Picker>().ToList();
                    var picker = valore == null ? pickers.FirstOrDefault(p => p.Items.Contains(chiave))
                        : pickers.FirstOrDefault(p => p.Title == chiave || Nome(p) == chiave);
                    string voce = valore ?? chiave;
                    if (picker == null || !picker.Items.Contains(voce))
                        return "Nessuna scelta '" + voce + "'.";
                    picker.SelectedIndex = picker.Items.IndexOf(voce);
                    return null;
                case "tick":
                    var casella = Elementi().OfType<CheckBox>().FirstOrDefault(c => Nome(c) == resto || Accanto(c) == resto);
                    if (casella == null)
                        return "Nessuna casella '" + resto + "'.";
                    casella.IsChecked = !casella.IsChecked;
                    return null;
                case "date":
                    var data = Elementi().OfType<DatePicker>().FirstOrDefault(d => valore == null || Nome(d) == chiave);
                    if (data == null || !DateTime.TryParse(valore ?? chiave, CultureInfo.InvariantCulture, DateTimeStyles.None, out var giorno))
                        return "Nessuna data (scrivi: date AAAA-MM-GG).";
                    data.Date = giorno;
                    return null;
                case "swipe":
                    if (resto != "left" && resto != "right")
                        return "Scrivi: swipe left oppure swipe right.";
                    var direzione = resto == "left" ? SwipeDirection.Left : SwipeDirection.Right;
                    var vista = Elementi().OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any(g => g.Direction == direzione));
                    if (vista == null)
                        return "Niente da sfogliare qui.";
                    vista.GestureRecognizers.OfType<SwipeGestureRecognizer>().First(g => g.Direction == direzione).SendSwiped(vista, direzione);
                    return null;
                case "refresh":
                    var refresh = Elementi().OfType<RefreshView>().FirstOrDefault();
                    if (refresh == null)
                        return "Niente da aggiornare qui.";
                    refresh.IsRefreshing = true;
                    return null;
                case "back":
                    if (Popup.Aperto != null)
                        Popup.Aperto.Dismiss(null);
                    else if (Shell.Navigation.NavigationStack.Count > 1)
                        Shell.Navigation.PopAsync();
                    else
                        return "Sei già alla prima pagina.";
                    return null;
                case "answer":
                    var dialogo = UserDialogs.Instance.Aperti.LastOrDefault();
                    if (dialogo == null)
                        return "Nessun dialogo aperto.";
                    return UserDialogs.Instance.Rispondi(resto == "" ? dialogo.Pulsanti.First() : resto) ? null : "Nessun dialogo ha il pulsante '" + resto + "'.";
                case "tag":
                    if (parti.Length < 1)
                        return "Scrivi: tag UID RECORD... (il payload per ultimo).";
                    var tag = new TagInfo(Convert.FromHexString(parti[0]), parti.Skip(1).Select(r => new NFCNdefRecord { Message = r }).ToArray());
                    return CrossNFC.Current.Ricevi(tag) ? null : "Nessuno è in ascolto del tag.";
                case "network":
                    bool rete = resto == "on";
                    Connectivity.NetworkAccess = rete ? NetworkAccess.Internet : NetworkAccess.None;
                    CrossConnectivity.Current.IsConnected = rete;
                    return "Rete " + (rete ? "attiva" : "assente") + ".";
                case "gps":
                    CrossGeolocator.Current.Posizione = resto == "none" || parti.Length < 2 ? null
                        : new Position(double.Parse(parti[0], CultureInfo.InvariantCulture), double.Parse(parti[1], CultureInfo.InvariantCulture));
                    return "Posizione: " + (CrossGeolocator.Current.Posizione == null ? "nessuna" : resto) + ".";
                case "photo":
                    CrossMedia.Current.Foto = resto == "none" ? null : Path.GetFullPath(resto);
                    return "La fotocamera restituirà: " + (CrossMedia.Current.Foto ?? "nessuna foto") + ".";
                case "permission":
                    var tipo = parti.Length == 2 ? new Dictionary<string, Type> { ["camera"] = typeof(CameraPermission), ["storage"] = typeof(StoragePermission), ["location"] = typeof(LocationPermission) }.GetValueOrDefault(parti[0]) : null;
                    if (tipo == null || (parti[1] != "denied" && parti[1] != "granted"))
                        return "Scrivi: permission camera|storage|location denied|granted.";
                    CrossPermissions.Current.Stato[tipo] = parti[1] == "denied" ? PermissionStatus.Denied : PermissionStatus.Granted;
                    return "Permesso " + parti[0] + ": " + parti[1] + ".";
                case "store":
                    CrossLatestVersion.Current.VersioneStore = resto;
                    return "Versione nello store: " + resto + ".";
                case "account":
                    if (!accessoGoogle || parti.Length < 2)
                        return "Nessun accesso con Google in corso (scrivi: account EMAIL NOME).";
                    accessoGoogle = false;
                    MessagingCenter.Send<string, string>("GoogleLogin", "GoogleLogin", parti[0] + ";" + string.Join(" ", parti.Skip(1)));
                    return null;
                default:
                    return "Comando sconosciuto: " + verbo + ".";
            }
        }

        string Tocca(string bersaglio)
        {
            foreach (var e in Elementi())
            {
                bool trovato = Nome(e) == bersaglio
                    || (e is Button b && b.Text == bersaglio)
                    || (e is ImageButton ib && NomeImmagine(ib.Source) == bersaglio)
                    || (e is Label l && l.Text == bersaglio)
                    || (e is Image im && NomeImmagine(im.Source) == bersaglio);
                if (!trovato)
                    continue;
                switch (e)
                {
                    case Button pulsante:
                        pulsante.SendClicked();
                        return null;
                    case ImageButton pulsante:
                        pulsante.SendClicked();
                        return null;
                }
                // A tap reaches the nearest element up the tree that has a tap recognizer.
                for (Element t = e; t is View v; t = t.Parent)
                {
                    var riconoscitore = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (riconoscitore != null)
                    {
                        riconoscitore.SendTapped(v);
                        riconoscitore.Command?.Execute(riconoscitore.CommandParameter);
                        return null;
                    }
                }
            }
            return "Niente da toccare: '" + bersaglio + "'.";
        }

        static string Nome(Element e)
        {
            for (Element p = e; p != null; p = p.Parent)
            {
                var scope = Xamarin.Forms.Internals.NameScope.GetNameScope(p);
                if (scope is Xamarin.Forms.Internals.NameScope ns)
                {
                    foreach (var campo in p.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                        if (ReferenceEquals(campo.GetValue(p), e))
                            return campo.Name;
                    return null;
                }
            }
            return null;
        }

        static string Accanto(CheckBox c) => (c.Parent as Layout<View>)?.Children.OfType<Label>().FirstOrDefault()?.Text;

        static string NomeImmagine(ImageSource s) => s switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            StreamImageSource _ => "foto",
            _ => null
        };

        /// <summary>The visible elements on screen, in order: the open pop-up's, or the page's.</summary>
        IEnumerable<Element> Elementi() => Popup.Aperto != null ? Visibili(Popup.Aperto.Content) : Visibili(Pagina);

        static IEnumerable<Element> Visibili(Element e)
        {
            // Every visible element is listed whatever its position, size or scroll offset, unlike
            // a phone screen, which shows only what fits. Only IsVisible hides an element, and
            // with it all its children.
            if (e == null || (e is VisualElement ve && !ve.IsVisible))
                yield break;
            yield return e;
            IEnumerable<Element> figli = e switch
            {
                ItemsView iv => Righe(iv),
                _ => ((IElementController)e).LogicalChildren
            };
            foreach (var figlio in figli)
                foreach (var x in Visibili(figlio))
                    yield return x;
        }

        /// <summary>A list's header and one row per item, each made from the item template.</summary>
        static IEnumerable<Element> Righe(ItemsView lista)
        {
            if (lista is StructuredItemsView s && s.Header is View testata)
            {
                if (testata.Parent == null)
                    testata.Parent = lista;
                yield return testata;
            }
            foreach (var voce in lista.ItemsSource ?? new object[0])
            {
                // Unlike a phone's list, which makes rows only for items on screen and reuses
                // them, every item gets a new row each time the list is enumerated. Whatever a
                // command sets on a row is therefore gone the next time the list is read, unless a
                // binding carried it back to the item.
                var riga = lista.ItemTemplate?.CreateContent() as View ?? new Label { Text = voce.ToString() };
                riga.Parent = lista;
                riga.BindingContext = voce;
                yield return riga;
            }
        }

        /// <summary>The screen as text, with what the device did since the last time.</summary>
        public Task<string> Schermo() => Piattaforma.Main.Esegui(() =>
        {
            var sb = new StringBuilder();
            sb.AppendLine("== " + string.Join(" | ", Shell.CurrentItem.Items.Select(s => s == Shell.CurrentItem.CurrentItem ? "[" + s.Title + "]" : s.Title)) + " ==");
            sb.AppendLine("Pagina: " + Pagina?.GetType().Name);
            foreach (var e in Visibili(Pagina))
                Scrivi(sb, e, "  ");
            if (Popup.Aperto != null)
            {
                sb.AppendLine("Pop-up: " + Popup.Aperto.GetType().Name);
                foreach (var e in Visibili(Popup.Aperto.Content))
                    Scrivi(sb, e, "  ");
            }
            if (UserDialogs.Instance.Caricamento != null)
                sb.AppendLine("Caricamento: " + UserDialogs.Instance.Caricamento);
            foreach (var d in UserDialogs.Instance.Aperti)
                sb.AppendLine("Dialogo: " + string.Join(" - ", new[] { d.Titolo, d.Messaggio }.Where(t => !string.IsNullOrWhiteSpace(t))) + " [" + string.Join("] [", d.Pulsanti) + "]");
            lock (eventi)
            {
                foreach (var e in eventi)
                    sb.AppendLine("Dispositivo: " + e);
                eventi.Clear();
            }
            return sb.ToString();
        });

        static void Scrivi(StringBuilder sb, Element e, string rientro)
        {
            switch (e)
            {
                case Label l when !string.IsNullOrEmpty(l.Text):
                    sb.AppendLine(rientro + l.Text);
                    break;
                case Button b:
                    sb.AppendLine(rientro + "[" + b.Text + "]");
                    break;
                case ImageButton ib:
                    sb.AppendLine(rientro + "[immagine " + (NomeImmagine(ib.Source) ?? "vuota") + "]");
                    break;
                case Entry en:
                    sb.AppendLine(rientro + "<" + en.Placeholder + ": " + (en.IsPassword && !string.IsNullOrEmpty(en.Text) ? new string('*', en.Text.Length) : en.Text) + ">");
                    break;
                case Picker p:
                    sb.AppendLine(rientro + "{" + (p.Title ?? Nome(p) ?? "scelta") + ": " + (p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "-") + " | " + string.Join(", ", p.Items) + "}");
                    break;
                case CheckBox c:
                    sb.AppendLine(rientro + (c.IsChecked ? "[x] " : "[ ] ") + (Accanto(c) ?? Nome(c)));
                    break;
                case DatePicker d:
                    sb.AppendLine(rientro + "(" + (Nome(d) ?? "data") + ": " + d.Date.ToString("yyyy-MM-dd") + ")");
                    break;
                case Image im when im.Source != null:
                    sb.AppendLine(rientro + "(immagine " + NomeImmagine(im.Source) + ")");
                    break;
                case Xamarin.Forms.Shapes.Ellipse punto when punto.Fill is SolidColorBrush pennello:
                    sb.AppendLine(rientro + (pennello.Color == Color.White ? "o" : "*"));
                    break;
                case RefreshView r when r.IsRefreshing:
                    sb.AppendLine(rientro + "(aggiornamento in corso)");
                    break;
            }
        }
    }
}
