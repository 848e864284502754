/*
 * Reads a product bound to an NFC tag, checks it against a remote server and records each reading
 * with the device's location. The LetturaProdotto methods first run the tag's cryptography check,
 * then test connectivity. When online, they call a matching GetProdotto method, which resolves
 * server addresses through GetDispatcher, posts the tag data or an id, and fills DatiProdotto from
 * the JSON reply. The reply is then mapped to a StatusLettura, and SalvaLettura is started in the
 * background to log the reading. AutenticoTAG must be set before any reading method runs. The
 * three server fields are resolved once and then shared by every later request on the same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.Geolocator.Abstractions;
using Plugin.Geolocator;
using System.Diagnostics;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using CoreAutentico.utils;
using System.Linq;
using System.Net.Http;
using System.Globalization;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.NFC;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace CoreAutentico.model
{
    public class AutenticoProdotto
    {
        
        /// <summary>
        /// Tag whose uid, NDEF records, dispatcher id and Data2/Data3 values feed every request
        /// below; a null tag makes the reading methods throw, and their catch turns that into
        /// NON_VALIDO.
        /// </summary>
        AutenticoTAG autenticoTAG;
        /// <summary>
        /// Result of the last ControlloCrittografia call. It is sent to the server as the "crypto"
        /// flag ("1" or "0") and, when offline, chooses between OFFLINE_AUTENTICO and OFFLINE.
        /// </summary>
        bool isCrittografiaOk;
        /// <summary>
        /// Filled by the GetProdotto methods only when the server status is above 0. Whether it is
        /// null is what separates VALIDO_ONLINE from VALIDO_NONSALVATO.
        /// </summary>
        DatiProdotto datiProdotto;
        /// <summary>
        /// Connections.Protocol plus the dispatcher's servername, set together with the next two
        /// fields by GetDispatcher.
        /// </summary>
        string serverBase;
        string serverName;
        /// <summary>
        /// Prefix joined to every relative image path from the server (marchio, path_img) to form
        /// UriImageSource URIs.
        /// </summary>
        string serverImgName;
        
        public bool IsCrittografiaOk { get => isCrittografiaOk; set => isCrittografiaOk = value; }
        public DatiProdotto DatiProdotto { get => datiProdotto; set => datiProdotto = value; }
        public AutenticoTAG AutenticoTAG { get => autenticoTAG; set => autenticoTAG = value; }
        public string ServerBase { get => serverBase; set => serverBase = value; }
        public string ServerName { get => serverName; set => serverName = value; }
        public string ServerImgName { get => serverImgName; set => serverImgName = value; }

        /// <summary>
        /// Outcome of the latest reading; each LetturaProdotto method resets it to NESSUNA_AZIONE
        /// on entry and returns the final value.
        /// </summary>
        public StatusLettura StatusLettura { get; set; }


        /// <summary>
        /// No setup here: callers assign AutenticoTAG (and may preset the server fields) before
        /// calling the reading methods.
        /// </summary>
        public AutenticoProdotto()
        {
            
        }

        //Metodo per lettura e registrazione di evento su server
        public async Task<StatusLettura> LetturaProdotto(string CurrentLanguage, string id_data="", bool fixed_dispatcher = false)
        {
            // Only "it" is kept; null or any other code, for example "fr", becomes "en", so the
            // server only ever receives these two languages.
            if (CurrentLanguage == null || CurrentLanguage != "it")
            {
                CurrentLanguage = "en";
            }
            // Resetting first means every exit path, including the catch, leaves a status set
            // during this call.
            StatusLettura = StatusLettura.NESSUNA_AZIONE;
            try
            {
                // Runs before the connectivity test so the offline branch can use
                // isCrittografiaOk; a null AutenticoTAG throws here and ends in NON_VALIDO.
                ControlloCrittografia();
                // Only a result of 2 takes the server path; every other value is handled as
                // offline.
                int status_connessione = await Utility.IsAutenticoOk();
                if(status_connessione == 2) 
                {
                    // With id_data empty the tag's uid and payload are sent, otherwise the id. The
                    // full response object comes back (not just "prodotto"), or an empty JObject
                    // when the dispatcher or request fails.
                    JObject ritorno = await GetProdotto(id_data, CurrentLanguage);

                    // Status 0 passes this test, but GetProdotto parses product data only when
                    // status is above 0, so a 0 reply does not fill DatiProdotto. Negative values
                    // go straight to NON_VALIDO.
                    if (Convert.ToInt32(ritorno["status"]) >= 0)
                    {
                        // A reply flagged as clone yields CLONE whatever product data was parsed.
                        if (!Convert.ToBoolean(ritorno["clone_status"]))
                        {
                            if (this.DatiProdotto != null)
					    	{
                                
                                // With fixed_dispatcher, a tag pointing at a dispatcher other than
                                // the base one is rejected. The thrown exception reaches the catch
                                // below, which saves a "-2" reading and sets NON_VALIDO.
                                if (fixed_dispatcher && AutenticoTAG.Dispatcher != Connections.DispatcherBase)
                                {
                                    throw new Exception("dispatcher_error");
                                }
                                
                                this.StatusLettura = StatusLettura.VALIDO_ONLINE;
					    	}
					    	else
					    	{
					    		this.StatusLettura = StatusLettura.VALIDO_NONSALVATO;
					    	}
                        }
                        else
                        {
                            this.StatusLettura = StatusLettura.CLONE;
                        }

                        
                    }
                    else
                    {
                        this.StatusLettura = StatusLettura.NON_VALIDO;
                    }
                    // Maps the outcome to the code the server stores: VALIDO_ONLINE "1",
                    // VALIDO_NONSALVATO "2", NON_VALIDO "-2", CLONE "-3". The empty fallback is
                    // not reached here, because every branch above sets one of these four or
                    // throws.
                    string status_lettura = StatusLettura == StatusLettura.VALIDO_ONLINE ? "1" : StatusLettura == StatusLettura.VALIDO_NONSALVATO ? "2" : StatusLettura == StatusLettura.NON_VALIDO ? "-2" : StatusLettura == StatusLettura.CLONE ? "-3" : "";
                    // Fire-and-forget: the reading returns without waiting for the upload, and its
                    // result or exceptions are dropped. With an empty uid and "1", SalvaLettura
                    // also replays cached offline readings first.
                    _ = Task.Run(() => this.SalvaLettura("", status_lettura));
                }
                else
                {
                    // Offline: no server call and no reading is saved. The status rests only on
                    // the local cryptography check.
                    this.StatusLettura = isCrittografiaOk ? StatusLettura.OFFLINE_AUTENTICO : StatusLettura.OFFLINE;
                }
            }
            catch (Exception e)
            {
                    // Any exception in the steps above, including dispatcher_error, ends here, so
                    // a failed reading is still logged to the server as "-2".
                    Console.WriteLine("Eccezione: " + e.Message);
                    _ = Task.Run(() => this.SalvaLettura("", "-2"));
                    this.StatusLettura = StatusLettura.NON_VALIDO;   
            }

            // The returned value is also left in the StatusLettura property for later reads by the
            // caller.
            Console.WriteLine("StatusLettura :" + StatusLettura.ToString());
            return StatusLettura;

        }

        //metodo per la lettura con anno di produzione
        public async Task<StatusLettura> LetturaProdottoTelleTo(string lang, string anno, string id_data = "", bool fixed_dispatcher = false)
        {
            // null also becomes "en" here, since it differs from "it", so the outcome matches the
            // other reading methods.
            if (lang != "it")
            {
                lang = "en";
            }
            StatusLettura = StatusLettura.NESSUNA_AZIONE;
            try
            {
                // Same sequence as LetturaProdotto; only the fetch differs, adding the production
                // year.
                ControlloCrittografia();
                int status_connessione = await Utility.IsAutenticoOk();
                if (status_connessione == 2)
                {
                    // Argument order differs from GetProdotto: language first, then year, then the
                    // optional id.
                    JObject ritorno = await GetProdottoTelleTo(lang, anno, id_data);

                    if (Convert.ToInt32(ritorno["status"]) >= 0)
                    {
                        if (!Convert.ToBoolean(ritorno["clone_status"]))
                        {
                            // The null-conditional keeps this log line from throwing when no
                            // product data was parsed.
                            Debug.WriteLine("dati prodotto:" + this.DatiProdotto?.ToString());
                            if (this.DatiProdotto != null)
                            {

                                // Same dispatcher rule as LetturaProdotto: a mismatch throws and
                                // becomes a "-2" NON_VALIDO reading.
                                if (fixed_dispatcher && AutenticoTAG.Dispatcher != Connections.DispatcherBase)
                                {
                                    throw new Exception("dispatcher_error");
                                }

                                this.StatusLettura = StatusLettura.VALIDO_ONLINE;
                            }
                            else
                            {
                                this.StatusLettura = StatusLettura.VALIDO_NONSALVATO;
                            }
                        }
                        else
                        {
                            this.StatusLettura = StatusLettura.CLONE;
                        }


                    }
                    else
                    {
                        this.StatusLettura = StatusLettura.NON_VALIDO;
                    }
                    // Same code mapping as in LetturaProdotto; the four assigned outcomes each
                    // have a code, so "" is not produced here.
                    string status_lettura = StatusLettura == StatusLettura.VALIDO_ONLINE ? "1" : StatusLettura == StatusLettura.VALIDO_NONSALVATO ? "2" : StatusLettura == StatusLettura.NON_VALIDO ? "-2" : StatusLettura == StatusLettura.CLONE ? "-3" : "";
                    // Saved in the background; StatusLettura is returned before the upload
                    // completes.
                    _ = Task.Run(() => this.SalvaLettura("", status_lettura));
                }
                else
                {
                    // No connection: OFFLINE_AUTENTICO if the tag's cryptography passed, otherwise
                    // OFFLINE.
                    this.StatusLettura = isCrittografiaOk ? StatusLettura.OFFLINE_AUTENTICO : StatusLettura.OFFLINE;
                }
            }
            catch (Exception e)
            {
                // Any failure, including a bad record count or dispatcher_error, is logged as a
                // "-2" reading and marked NON_VALIDO.
                Console.WriteLine("Eccezione: " + e.Message);
                _ = Task.Run(() => this.SalvaLettura("", "-2"));
                this.StatusLettura = StatusLettura.NON_VALIDO;
            }

            Console.WriteLine("StatusLettura :" + StatusLettura.ToString());
            return StatusLettura;

        }

        //metodo per la lettura conceria
        public async Task<StatusLettura> LetturaProdottoConceria(string CurrentLanguage, string id_data = "", bool fixed_dispatcher = false)
        {
            // Same language rule: anything but "it" becomes "en".
            if (CurrentLanguage == null || CurrentLanguage != "it")
            {
                CurrentLanguage = "en";
            }
            StatusLettura = StatusLettura.NESSUNA_AZIONE;
            try
            {
                // A missing tag throws here and ends in the catch as NON_VALIDO.
                ControlloCrittografia();
                int status_connessione = await Utility.IsAutenticoOk();
                if (status_connessione == 2)
                {
                    // GetProdottoConceria posts to the same endpoint as GetProdotto but also keeps
                    // Str_crittografica in DatiProdotto.
                    JObject ritorno = await GetProdottoConceria(id_data, CurrentLanguage);

                    // Status 0 passes here without product data being parsed, since parsing needs
                    // a status above 0.
                    if (Convert.ToInt32(ritorno["status"]) >= 0)
                    {
                        if (!Convert.ToBoolean(ritorno["clone_status"]))
                        {
                            if (this.DatiProdotto != null)
                            {

                                // The fixed_dispatcher rule again: a non-base dispatcher is turned
                                // into NON_VALIDO by the catch.
                                if (fixed_dispatcher && AutenticoTAG.Dispatcher != Connections.DispatcherBase)
                                {
                                    throw new Exception("dispatcher_error");
                                }

                                this.StatusLettura = StatusLettura.VALIDO_ONLINE;
                            }
                            else
                            {
                                this.StatusLettura = StatusLettura.VALIDO_NONSALVATO;
                            }
                        }
                        else
                        {
                            this.StatusLettura = StatusLettura.CLONE;
                        }


                    }
                    else
                    {
                        this.StatusLettura = StatusLettura.NON_VALIDO;
                    }
                    // Status codes sent with the reading: "1", "2", "-2" or "-3" for the four
                    // assigned outcomes.
                    string status_lettura = StatusLettura == StatusLettura.VALIDO_ONLINE ? "1" : StatusLettura == StatusLettura.VALIDO_NONSALVATO ? "2" : StatusLettura == StatusLettura.NON_VALIDO ? "-2" : StatusLettura == StatusLettura.CLONE ? "-3" : "";
                    _ = Task.Run(() => this.SalvaLettura("", status_lettura));
                }
                else
                {
                    // Offline result depends only on isCrittografiaOk, set at the start of this
                    // call.
                    this.StatusLettura = isCrittografiaOk ? StatusLettura.OFFLINE_AUTENTICO : StatusLettura.OFFLINE;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged, reported to the server as "-2" and turned into
                // NON_VALIDO.
                Console.WriteLine("Eccezione: " + e.Message);
                _ = Task.Run(() => this.SalvaLettura("", "-2"));
                this.StatusLettura = StatusLettura.NON_VALIDO;
            }

            Console.WriteLine("StatusLettura :" + StatusLettura.ToString());
            return StatusLettura;

        }

        public bool ControlloCrittografia()
        {
            // The check itself lives in the tag; the result is cached because the request builders
            // and the offline branch read the field, not this method.
            isCrittografiaOk = AutenticoTAG.ControlloCrittografia();
            return isCrittografiaOk;
        }

        

        public async Task<bool> GetDispatcher(bool base_dispatcher = false)
        {
            bool result = false;
            try
            {
                // Addresses are resolved only while all three fields are null. After one success,
                // later calls return true without a request, so base_dispatcher no longer changes
                // which server is used.
                if (serverBase == null && serverName == null && serverImgName == null)
                {
                    // Lookup endpoint; it is posted an "id" and answers with a JSON array.
                    string url = Connections.DispatcherUrl;
                    JArray response;
                    // The base dispatcher is used when the caller asks for it or when the tag
                    // carries no dispatcher id.
                    if (base_dispatcher || AutenticoTAG.Dispatcher == null)
                    {
                        response = JArray.Parse(await GetGenericWithId(url, Connections.DispatcherBase));
                    }
                    else
                    {
                        // GetGenericWithId returns "" on failure, so JArray.Parse throws here and
                        // the base dispatcher is tried instead.
                        try
                        {
                            response = JArray.Parse(await GetGenericWithId(url, AutenticoTAG.Dispatcher));
                        }
                        catch
                        {
                            response = JArray.Parse(await GetGenericWithId(url, Connections.DispatcherBase)); // se il dispatcher del tag ritorna errore
                        }
                    }
                    // Only the first array element is read; an empty array throws here and is
                    // handled by the catch below.
                    serverBase = Connections.Protocol + (string)response[0]["servername"];
                    // Action URLs are formed as serverName + "action/<name>.php", so
                    // Connections.Api must end where those names begin.
                    serverName = Connections.Protocol + (string)response[0]["servername"] + Connections.Api;
                    // Image host comes from "pathimg", which can differ from "servername".
                    serverImgName = Connections.Protocol + (string)response[0]["pathimg"];

                }
                // True both after a fresh lookup and when the addresses were already cached.
                result = true;
            }
            catch (Exception e)
            {
                // The alert is shown in Italian whatever the device language; the method then
                // returns false and callers skip their request.
                UserDialogs.Instance.Alert("C'è stato un errore nella connessione al server, riprova più tardi.");
                Console.WriteLine("errore recupero dispacher" + e?.ToString());
            }
            return result;
        }

        public async Task<ObservableCollection<ProdottoDB>> GetProdotti(bool img = false)
        {
            // The list is always returned. Failures show up as a single entry with Id "0" rather
            // than as an exception.
            ObservableCollection<ProdottoDB> lista = new ObservableCollection<ProdottoDB>();
            try
            {
                // Product catalogues always use the base dispatcher (unless addresses were already
                // cached).
                if (await GetDispatcher(true))
                {
                    string url = serverName + "action/GetProdotti.php";
                    // No parameters are posted; the server returns the full list.
                    string response = await Utility.PostRequestWithUrlParamsJson(url, null);

                    JObject obj = JObject.Parse(response);
                    // A reply without "prodotti" makes this loop throw, which the catch turns into
                    // an error entry.
                    foreach (JToken elem in obj["prodotti"])
                    {
                        // Image sources are created only when img is true, so list screens without
                        // pictures do not fetch them; each URI is serverImgName plus the relative
                        // path_img.
                        lista.Add(new ProdottoDB
                        {
                            Id = (string)elem["id"],
                            Nome = (string)elem["nome"],
                            Img = !img ? null : new UriImageSource 
                            {
                                Uri = new Uri(serverImgName + (string)elem["path_img"])
                            },
                            Classificazione = (string)elem["classificazione"]

                        });
                    }
                }
                else 
                {
                    // Dispatcher failure gives one entry named "errore"; GetDispatcher has already
                    // shown an alert.
                    lista.Add(new ProdottoDB
                    {
                        Id = "0",
                        Nome = "errore",
                        Img = null,
                        Classificazione = "",
                    });
                }
            }
            catch (Exception ex)
            {
                // The exception text is placed in Nome so the error entry can be displayed;
                // callers can spot it by Id "0".
                lista.Add(new ProdottoDB
                {
                    Id = "0",
                    Nome = ex.ToString(),
                    Img = null,
                    Classificazione = "",
                });
            }
            return lista;
        }


        //metodo che richiede la lista di prodotti nella lingua indicata
        public async Task<ObservableCollection<ProdottoDB>> GetProdottiTelleTo(string lang, bool img = false)
        {
            // Same contract as GetProdotti: never throws, errors become one Id "0" entry.
            ObservableCollection<ProdottoDB> lista = new ObservableCollection<ProdottoDB>();
            try
            {
                // Always the base dispatcher, as for the plain catalogue.
                if (await GetDispatcher(true))
                {
                    string url = serverName + "action/GetProdottiTelleTo.php";
                    Dictionary<string, string> parameter = new Dictionary<string, string>();
                    // The first dictionary is replaced at once; only "lang" is posted, and the
                    // server uses it for the product names it returns.
                    parameter = new Dictionary<string, string>
                    {
                        { "lang", lang }
                    };
                    string response = await Utility.PostRequestWithUrlParamsJson(url, parameter);

                    JObject obj = JObject.Parse(response);
                    // Missing "prodotti" throws and ends in the error entry below.
                    foreach (JToken elem in obj["prodotti"])
                    {
                        // Same mapping as GetProdotti; images only when img is true.
                        lista.Add(new ProdottoDB
                        {
                            Id = (string)elem["id"],
                            Nome = (string)elem["nome"],
                            Img = !img ? null : new UriImageSource
                            {
                                Uri = new Uri(serverImgName + (string)elem["path_img"])
                            },
                            Classificazione = (string)elem["classificazione"]

                        });
                    }
                }
                else
                {
                    // Dispatcher failure yields the "errore" placeholder entry.
                    lista.Add(new ProdottoDB
                    {
                        Id = "0",
                        Nome = "errore",
                        Img = null,
                        Classificazione = "",
                    });
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the entry's name so the failure is visible in the
                // list.
                lista.Add(new ProdottoDB
                {
                    Id = "0",
                    Nome = ex.ToString(),
                    Img = null,
                    Classificazione = "",
                });
            }
            return lista;
        }


        //metodo per la connessione e la lettura dal server
        public async Task<JObject> GetProdotto(string id_data = "", string CurrentLanguage="")
        {
            Console.WriteLine("CurrentLanguage:");
            Console.WriteLine(CurrentLanguage);
            // Returned unchanged when the dispatcher fails or an exception occurs before parsing,
            // so callers see an object with no "status".
            JObject ritorno = new JObject();
            try
            {
                // An id lookup forces the base dispatcher, while a tag reading goes through the
                // tag's own dispatcher (subject to the one-time caching in GetDispatcher).
                if (await GetDispatcher(id_data != ""))
                {
                    string url = serverName + "action/GetProdotto.php";
                    Dictionary<string, string> parameter = new Dictionary<string, string>();
                    // Empty id_data means the product is identified by the scanned tag rather than
                    // by an id.
                    if (id_data == "")
                    {

                        ITagInfo tagInfo = AutenticoTAG.TagInfo;
                        // The tag must hold 2 or 3 NDEF records; any other count throws a bare
                        // exception, caught below, and the empty JObject is returned.
                        if (tagInfo.Records.Length < 2 || tagInfo.Records.Length > 3)
                            throw new Exception();

                        // The payload is always the last record, e.g. index 2 when there are 3
                        // records, index 1 when there are 2.
                        string payload = tagInfo.Records[tagInfo.Records.Length - 1].Message;
                        Debug.WriteLine("uid: " + AutenticoTAG.Uid);
                        Debug.WriteLine("payload: " + payload);


                        // Tag readings send uid, last-record payload, the crypto flag and the
                        // language.
                        parameter = new Dictionary<string, string>
                        {
                            { "rfid", AutenticoTAG.Uid },
                            { "payload", payload },
                            { "crypto", isCrittografiaOk == true ? "1" : "0"},
                            { "lang", CurrentLanguage}
                        };

                    }    
                    else
                        parameter = new Dictionary<string, string>
                        {
                            { "id_data", id_data },
                            { "lang", CurrentLanguage}
                        };

                    string response = await Utility.PostRequestWithUrlParamsJson(url, parameter);

                    

                    // From here on ritorno holds the whole reply; an exception after this point
                    // returns it as parsed.
                    ritorno = JObject.Parse(response);

                    // Product data is parsed only for a positive status; 0 or negative replies are
                    // returned as they are.
                    if ((int)ritorno["status"] > 0)
                    {
                        // The full reply is kept because ritorno is reused for the "prodotto"
                        // object and restored at the end, so callers still find "status" and
                        // "clone_status".
                        JObject ritorno_backup = ritorno;

                        ritorno = (JObject)ritorno["prodotto"];

                        if (ritorno != null)
                        {
                            // A new DatiProdotto replaces any earlier one. The brand image URI is
                            // the image host plus "marchio", and Lotto comes from the reply only
                            // for tag readings; id lookups get "ND".
                            this.DatiProdotto = new DatiProdotto
                            {   Nome = (string)ritorno["nome"],
                                Produttore = (string)ritorno["produttore"],
                                MarchioUri = new UriImageSource
                                {
                                    Uri = new Uri(serverImgName + (string)ritorno["marchio"])
                                },
                                Pdf = (string)ritorno["pdf"],
                                Web = (string)ritorno["sitoweb"],
                                Lotto = id_data == "" ? (string)ritorno["lotto"] : "ND",
                                

                            };
                        }
                        // Each entry of "dati" is passed through Utility.GetUtf8 before display.
                        if (ritorno?["dati"] != null)
                        {
                            this.DatiProdotto.Info = new ObservableCollection<string>();
                            foreach (JToken dati in ritorno["dati"] as JArray)
                            {
                                this.DatiProdotto.Info.Add(Utility.GetUtf8((string)dati));
                            }
                        }

                        // Each label becomes a header/text pair, both passed through
                        // Utility.GetUtf8.
                        if (ritorno?["label"] != null)
                        {
                            this.DatiProdotto.Labels = new ObservableCollection<Labels>();
                            foreach (JToken label in ritorno["label"] as JArray)
                            {
                                this.DatiProdotto.Labels.Add(new Labels { Intestazione = Utility.GetUtf8((string)label["intestazione"]), Label= Utility.GetUtf8((string)label["label"]) });
                            }
                        }

                        // Each relative path_img is joined to serverImgName to build the gallery.
                        if (ritorno?["img"] != null)
                        {
                            this.DatiProdotto.Imgs = new ObservableCollection<UriImageSource>();
                            foreach (JToken imgs in ritorno["img"] as JArray)
                            {
                                this.DatiProdotto.Imgs.Add( new UriImageSource
                                {
                                    Uri = new Uri(serverImgName + (string)imgs["path_img"])
                                });
                            }
                        }

                        // Restores the top-level reply for LetturaProdotto's status and clone
                        // checks.
                        ritorno = ritorno_backup;
                    }
                    
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; the caller decides the outcome from whatever ritorno
                // holds.
                Console.WriteLine(e);
            }

            return ritorno;
        }


        //metodo che richiede i dati del prodotto per anno di produzione
        public async Task<JObject> GetProdottoTelleTo(string lang, string anno, string id_data = "")
        {
            // Empty object is returned when nothing could be fetched.
            JObject ritorno = new JObject();
            try
            {
                // Base dispatcher for id lookups, the tag's dispatcher for tag readings.
                if (await GetDispatcher(id_data != ""))
                {
                    string url = serverName + "action/GetProdottoTelleTo.php";
                    Dictionary<string, string> parameter = new Dictionary<string, string>();
                    // Tag-based request when no id is given.
                    if (id_data == "")
                    {

                        ITagInfo tagInfo = AutenticoTAG.TagInfo;
                        // Only tags with 2 or 3 records are accepted; others throw and return the
                        // empty object.
                        if (tagInfo.Records.Length < 2 || tagInfo.Records.Length > 3)
                            throw new Exception();

                        // Last record's message is the payload, as in GetProdotto.
                        string payload = tagInfo.Records[tagInfo.Records.Length - 1].Message;

                        // Unlike GetProdotto, the tag request also carries id_data (empty here)
                        // and the production year.
                        parameter = new Dictionary<string, string>
                        {
                            { "rfid", AutenticoTAG.Uid },
                            { "payload", payload },
                            { "crypto", isCrittografiaOk == true ? "1" : "0"},
                            {"id_data",id_data},
                            {"anno",anno },
                            {"lang",lang }
                        };

                    }
                    else
                        parameter = new Dictionary<string, string>
                        {
                            {"id_data",id_data},
                            {"anno",anno },
                            {"lang",lang }
                        };

                    // Debug output of every posted parameter; it does not affect the request.
                    foreach (var kvp in parameter)
					{
                        Debug.WriteLine("Key = {0}, Value = {1}", kvp.Key, kvp.Value);
                    }

                    string response = await Utility.PostRequestWithUrlParamsJson(url, parameter);
                    Debug.WriteLine("risposta:"+response);

                    // Full reply kept in ritorno; logged key by key below.
                    ritorno = JObject.Parse(response);

                    foreach (KeyValuePair<string, JToken> pair in ritorno)
                    {
                        Debug.WriteLine("{0}: {1}", pair.Key, pair.Value);
                    }

                    // Only a positive status fills DatiProdotto.
                    if ((int)ritorno["status"] > 0)
                    {
                        // Saved so the top-level reply can be returned after the nested object is
                        // read.
                        JObject ritorno_backup = ritorno;

                        ritorno = (JObject)ritorno["prodotto"];

                        if (ritorno != null)
                        {
                            // Same fields as GetProdotto; Lotto is "ND" for id lookups.
                            this.DatiProdotto = new DatiProdotto
                            {
                                Nome = (string)ritorno["nome"],
                                Produttore = (string)ritorno["produttore"],
                                MarchioUri = new UriImageSource
                                {
                                    Uri = new Uri(serverImgName + (string)ritorno["marchio"])
                                },
                                Pdf = (string)ritorno["pdf"],
                                Web = (string)ritorno["sitoweb"],
                                Lotto = id_data == "" ? (string)ritorno["lotto"] : "ND"

                            };
                        }
                        // Info lines decoded with Utility.GetUtf8.
                        if (ritorno?["dati"] != null)
                        {
                            this.DatiProdotto.Info = new ObservableCollection<string>();
                            foreach (JToken dati in ritorno["dati"] as JArray)
                            {
                                this.DatiProdotto.Info.Add(Utility.GetUtf8((string)dati));
                            }
                        }

                        // Label headers and texts decoded the same way.
                        if (ritorno?["label"] != null)
                        {
                            this.DatiProdotto.Labels = new ObservableCollection<Labels>();
                            foreach (JToken label in ritorno["label"] as JArray)
                            {
                                this.DatiProdotto.Labels.Add(new Labels { Intestazione = Utility.GetUtf8((string)label["intestazione"]), Label = Utility.GetUtf8((string)label["label"]) });
                            }
                        }

                        // Image paths made absolute with serverImgName.
                        if (ritorno?["img"] != null)
                        {
                            this.DatiProdotto.Imgs = new ObservableCollection<UriImageSource>();
                            foreach (JToken imgs in ritorno["img"] as JArray)
                            {
                                this.DatiProdotto.Imgs.Add(new UriImageSource
                                {
                                    Uri = new Uri(serverImgName + (string)imgs["path_img"])
                                });
                            }
                        }

                        // Top-level reply restored for the caller's status checks.
                        ritorno = ritorno_backup;
                    }

                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed.
                Console.WriteLine(e);
            }

            return ritorno;
        }
        
        //metodo che richiede i dati per la conceria
        public async Task<JObject> GetProdottoConceria(string id_data = "", string CurrentLanguage = "")
        {
            // Language is logged for debugging only.
            Console.WriteLine("CurrentLanguage:");
            Console.WriteLine(CurrentLanguage);
            // Returned empty if the dispatcher or request fails.
            JObject ritorno = new JObject();
            try
            {
                // Base dispatcher for id lookups, tag dispatcher otherwise.
                if (await GetDispatcher(id_data != ""))
                {
                    // Same endpoint and parameters as GetProdotto; only the parsed fields differ.
                    string url = serverName + "action/GetProdotto.php";
                    Dictionary<string, string> parameter = new Dictionary<string, string>();
                    if (id_data == "")
                    {

                        ITagInfo tagInfo = AutenticoTAG.TagInfo;
                        // Record count must be 2 or 3, otherwise the empty object is returned.
                        if (tagInfo.Records.Length < 2 || tagInfo.Records.Length > 3)
                            throw new Exception();

                        // Payload taken from the last record.
                        string payload = tagInfo.Records[tagInfo.Records.Length - 1].Message;
                        Debug.WriteLine("uid: " + AutenticoTAG.Uid);
                        Debug.WriteLine("payload: " + payload);


                        // Tag request: uid, payload, crypto flag and language.
                        parameter = new Dictionary<string, string>
                        {
                            { "rfid", AutenticoTAG.Uid },
                            { "payload", payload },
                            { "crypto", isCrittografiaOk == true ? "1" : "0"},
                            { "lang", CurrentLanguage}
                        };

                    }
                    else
                        parameter = new Dictionary<string, string>
                        {
                            { "id_data", id_data },
                            { "lang", CurrentLanguage}
                        };

                    // Posted as URL parameters through Utility.
                    string response = await Utility.PostRequestWithUrlParamsJson(url, parameter);

                    

                    ritorno = JObject.Parse(response);

                    // Positive status is required before product fields are read.
                    if ((int)ritorno["status"] > 0)
                    {
                        // Kept to restore the full reply after reading the nested object.
                        JObject ritorno_backup = ritorno;

                        ritorno = (JObject)ritorno["prodotto"];

                        if (ritorno != null)
                        {
                            // Besides the common fields, this variant stores Str_crittografica
                            // from the reply.
                            this.DatiProdotto = new DatiProdotto
                            {
                                Nome = (string)ritorno["nome"],
                                Produttore = (string)ritorno["produttore"],
                                MarchioUri = new UriImageSource
                                {
                                    Uri = new Uri(serverImgName + (string)ritorno["marchio"])
                                },
                                Pdf = (string)ritorno["pdf"],
                                Web = (string)ritorno["sitoweb"],
                                Lotto = id_data == "" ? (string)ritorno["lotto"] : "ND",
                                Str_crittografica = (string)ritorno["Str_crittografica"]

                            };
                            Debug.WriteLine("Str_crittografica: " + DatiProdotto.Str_crittografica);
                        }
                        // Info lines decoded with Utility.GetUtf8.
                        if (ritorno?["dati"] != null)
                        {
                            this.DatiProdotto.Info = new ObservableCollection<string>();
                            foreach (JToken dati in ritorno["dati"] as JArray)
                            {
                                this.DatiProdotto.Info.Add(Utility.GetUtf8((string)dati));
                            }
                        }

                        // Labels decoded the same way.
                        if (ritorno?["label"] != null)
                        {
                            this.DatiProdotto.Labels = new ObservableCollection<Labels>();
                            foreach (JToken label in ritorno["label"] as JArray)
                            {
                                this.DatiProdotto.Labels.Add(new Labels { Intestazione = Utility.GetUtf8((string)label["intestazione"]), Label = Utility.GetUtf8((string)label["label"]) });
                            }
                        }

                        // Image URIs built from serverImgName.
                        if (ritorno?["img"] != null)
                        {
                            this.DatiProdotto.Imgs = new ObservableCollection<UriImageSource>();
                            foreach (JToken imgs in ritorno["img"] as JArray)
                            {
                                this.DatiProdotto.Imgs.Add(new UriImageSource
                                {
                                    Uri = new Uri(serverImgName + (string)imgs["path_img"])
                                });
                            }
                        }

                        // Full reply restored for LetturaProdottoConceria.
                        ritorno = ritorno_backup;
                    }

                }
            }
            catch (Exception e)
            {
                // Errors logged; the caller works from what was returned.
                Console.WriteLine(e);
            }

            return ritorno;
        }
        //metodo per la registrazione di lettura
        public async Task<bool> SalvaLettura(string uid = "", string status_lettura="1")
        {
            // Stays false unless the server answers status 1.
            bool result = false;
            try
            {
                // Without the permissions Utility.CheckPermessi checks, nothing is sent and false
                // is returned.
                if (await Utility.CheckPermessi())
                {
                    // A fresh valid reading (empty uid, status "1") first replays uids cached
                    // while offline. Each goes through a recursive call with a non-empty uid, so
                    // recursion stops after one level. For example, a cache of ["A","B"] gives two
                    // calls, then the cache is reset, whatever those calls returned.
                    if (uid.Equals("") && status_lettura.Equals("1"))
                    {
                        List<string> offline_list = DatabaseHelper.GetCacheData();
                        if (offline_list != null)
                        {
                            foreach (string id in offline_list)
                            {
                                await this.SalvaLettura(id, "1");
                            }
                            DatabaseHelper.ResetCacheData();
                        }
                        // This branch does not call GetDispatcher itself. It uses addresses
                        // resolved by the reading that started it or by the replay calls above.
                        uid = this.AutenticoTAG.Uid;
                    }
                    else
                    {
                        try
                        {
                            // A replayed reading keeps its cached uid. Otherwise the tag or its
                            // Uid may be missing here, and either case is sent as an empty uid.
                            if (uid.Equals("")) uid = this.AutenticoTAG.Uid ?? "";
                        }
                        catch
                        {
                            // Any failure reading the tag's uid leaves the uid empty instead of
                            // aborting the save.
                            uid = "";
                        }
                        // Replayed or non-"1" readings resolve the base dispatcher; the return
                        // value is not checked, so a failure surfaces later when the request is
                        // built.
                        await GetDispatcher(true);
                    }
                    
                    IGeolocator locator = CrossGeolocator.Current;
                    Address addr = new Address();
                    // A position failure is not caught locally and ends in the outer catch with
                    // nothing sent. A reverse-geocoding failure only leaves an empty Address.
                    if (CrossGeolocator.IsSupported && locator.IsGeolocationAvailable)
                    {
                        Position position = await locator.GetPositionAsync(); 
                        try
                        {
                            addr = (await locator.GetAddressesForPositionAsync(position, null)).First();
                        }
                        catch (Exception e)
                        {
                            addr = new Address();
                            Debug.WriteLine("errore localizzazione:" + e?.ToString());
                        }
                    }
                    else
                    {
						// Uses the language part of the culture name, e.g. "it-IT" gives "it".
						// After the alert the reading is still sent, with an empty address.
						string CurrentLanguagelong = CultureInfo.CurrentCulture.ToString();
						string CurrentLanguage = CurrentLanguagelong.Split('-')[0];
						if (CurrentLanguage == "it")
						{
							await UserDialogs.Instance.AlertAsync("E' necessario consentire i permessi richiesti per utilizzare l'applicazione\nE' possibile riabilitarli manualmente dal menu delle impostazioni.");
						}
						else
						{
							await UserDialogs.Instance.AlertAsync("It is necessary to allow the permissions required to use the application\n You can manually re-enable them from the settings menu.");
						}
                    }

                    try
                    {

                        // Local device time, formatted as year-month-day hours:minutes:seconds
                        // with a 24-hour clock.
                        string timestamp = new DateTimeOffset(DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");

                        string url = serverName + "action/SalvaLettura.php";

                        string payload ="";
                        try
                        {
                            // Same record rule as the fetch methods: last record if there are 2 or
                            // 3, else empty; any exception, such as a missing tag, also leaves "".
                            payload = this.AutenticoTAG.TagInfo.Records.Length < 2 || this.AutenticoTAG.TagInfo.Records.Length > 3
                            ? ""
                            : this.AutenticoTAG.TagInfo.Records[this.AutenticoTAG.TagInfo.Records.Length - 1].Message;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("errore payload:" + e?.ToString());
                        }
                        // Missing address values become "0", or "-0" for country and postal codes.
                        // Decimal commas from the current culture become dots, e.g. 45,5 gives
                        // "45.5", and apostrophes in the street name become underscores.
                        Dictionary<string, string> parameter = new Dictionary<string, string>
                        {
                            { "uid", uid },
                            { "latitudine", addr.Latitude != 0 ? addr.Latitude.ToString().Replace(',','.') : "0"},
                            { "longitudine", addr.Longitude != 0 ? addr.Longitude.ToString().Replace(',','.') : "0"},
                            { "date", timestamp.ToString() },
                            { "id_user", "2" },
                            { "imei", Device.RuntimePlatform == "Android"? "no imei android" : "no imei iOS" },
                            { "locality", addr.Locality != null ? addr.Locality.ToString() : "0"},
                            { "sub_locality", addr.SubLocality != null ? addr.SubLocality.ToString() : "0"},
                            { "country_code", addr.CountryCode != null ? addr.CountryCode.ToString() : "-0"},
                            { "postal_code", addr.PostalCode != null ? (addr.PostalCode).ToString() : "-0"},
                            { "admin_area", addr.AdminArea != null ? addr.AdminArea.ToString() : "0"},
                            { "sub_admin_area", addr.SubAdminArea != null ? addr.SubAdminArea.ToString() : "0"},
                            { "country_name", addr.CountryName != null ? addr.CountryName.ToString() : "0"},
                            { "feature_name", addr.FeatureName != null ? (addr.FeatureName).ToString() : "0"},
                            {"local","0"},
                            { "thoroughfare", addr.Thoroughfare != null ? (addr.Thoroughfare.Replace('\'','_')) : "0"},
                            { "sub_thoroughfare", addr.SubThoroughfare != null ? addr.SubThoroughfare.ToString() : "0"},
                            { "timezone", TimeZoneInfo.Local.StandardName },
                            { "prodotto", this.AutenticoTAG.Data2 ?? ""},
                            { "lotto", this.AutenticoTAG.Data3 ?? ""},
                            { "status_lettura", status_lettura},
                            { "payload", payload }
                        };

                        // An unparseable or empty reply throws and is caught just below, leaving
                        // result false.
                        JObject response = JObject.Parse(await Utility.PostRequestWithUrlParamsJson(url, parameter));

                        Console.WriteLine("Salvataggio lettura: " + response?.ToString());

                        // Only a status of exactly 1 counts as saved.
                        result = (int)response["status"] == 1;


                    }
                    catch (Exception e)
                    {
                        // Request and reply errors end here and leave result false.
                        Console.WriteLine("Eccezione SalvaLettura: " + e.Message);
                        Debug.WriteLine("Eccezione assegnazione localizzazione: " + e.Message);
                    }
                     
                }
            }
            catch (Exception e)
            {
                // Errors before the request, including position lookup, end here and leave result
                // false.
                Debug.WriteLine("Eccezione SalvaLettura: " + e.Message);
                Console.WriteLine(e);
            }

            return result;
        }


        //invio della segnalazione
        public async Task<bool> SegnalaProdotto(string id_prodotto, string note, string status_segnalazione, string img_1 = "", string img_2 = "", string img_3="", string mail ="")
        {
            // True only for a status 1 reply.
            bool result = false;
            try
            {
                // Reports always use the base dispatcher; on failure GetDispatcher has already
                // alerted and false is returned.
                if(await GetDispatcher(true))
                {
                    string url = serverName + "action/SegnalaProdotto.php";
                    // An empty mail falls back to Settings.Email, and a missing tag sends "no" as
                    // uid.
                    Dictionary<string, string> parameter = new Dictionary<string, string>
                    {
                        { "id_prodotto", id_prodotto },
                        { "note", note ?? ""},
                        { "mail", mail == "" ? Settings.Email : mail },
                        { "uid", this.AutenticoTAG != null ? this.AutenticoTAG.Uid : "no" },
                        {"status_segnalazione",status_segnalazione }

                    };

                    // Each picture is added only when given, under keys base64_path_1 to
                    // base64_path_3, so the server sees only the images that exist.
                    if (!img_1.Equals(""))
                    {
                        parameter.Add("base64_path_1", img_1);
                    }

                    if (!img_2.Equals(""))
                    {
                        parameter.Add("base64_path_2", img_2);
                    }

                    if (!img_3.Equals(""))
                    {
                        parameter.Add("base64_path_3", img_3);
                    }

                    // Success only when the reply status is 1; any parse error reaches the catch.
                    string response = await Utility.PostRequestWithUrlParamsJson(url, parameter);
                    result = (int)JObject.Parse(response)["status"] == 1;
                } 
            }
            catch (Exception e)
            {
                // Failures alert the user in Italian and return false.
                UserDialogs.Instance.Alert("Non è stato possibile inviare la segnalazione, riprova più tardi.");
                Console.WriteLine("errore nella segnalazione del prodotto"+e?.ToString());
            }
            return result;
        }

        //invio della segnalazione
        public async Task<bool> SegnalaProdotto_ext(string id_prodotto, string note, string status_segnalazione, string img_1 = "", string img_2 = "", string img_3 = "", string mail = "", string name = "", string hospital = "", string city = "", string product = "", string reference = "", string lot = "")
		{
			// Same endpoint as SegnalaProdotto with extra form fields; the result is true only for
			// status 1.
			bool result = false;
			try
			{
				// Base dispatcher; a failed lookup returns false after GetDispatcher's alert.
				if (await GetDispatcher(true))
				{
					string url = serverName + "action/SegnalaProdotto.php";
                    // Stays empty when the tag is missing, since the exception from reading Uid is
                    // swallowed.
                    string uid = "";
                    try
                    {
                        uid = this.AutenticoTAG.Uid;
                    }
                    catch
                    {

                    }
					// Null text fields are sent as empty strings; an empty mail falls back to
					// Settings.Email.
					Dictionary<string, string> parameter = new Dictionary<string, string>
					{
						{ "id_prodotto", id_prodotto },
						{ "note", note ?? ""},
						{ "name", name ?? ""},
						{ "hospital", hospital ?? ""},
						{ "city", city ?? ""},
						{ "product", product ?? ""},
						{ "reference", reference ?? ""},
						{ "lot", lot ?? ""},
						{ "mail", mail == "" ? Settings.Email : mail },
						{ "uid", uid },
                        { "status_segnalazione",status_segnalazione}

					};

					// Images are attached only when given, numbered 1 to 3.
					if (!img_1.Equals(""))
					{
						parameter.Add("base64_path_1", img_1);
					}

					if (!img_2.Equals(""))
					{
						parameter.Add("base64_path_2", img_2);
					}

					if (!img_3.Equals(""))
					{
						parameter.Add("base64_path_3", img_3);
					}
                    Console.WriteLine(parameter);
					// The reply is logged before its status is checked.
					string response = await Utility.PostRequestWithUrlParamsJson(url, parameter);
                    Console.WriteLine(response);
					result = (int)JObject.Parse(response)["status"] == 1;
				}
			}
			catch (Exception e)
			{
                // Unlike SegnalaProdotto, errors here are only logged, with no alert.
                Console.WriteLine(e);
			}
			return result;
		}

        private async Task<string> GetGenericWithId(string url, string id)
        {
            // Stays "" on any failure, which makes GetDispatcher's JArray.Parse throw and triggers
            // its fallback to the base dispatcher.
            string response ="";
            try
            {
            Dictionary<string, string> parameter = new Dictionary<string, string> {
                { "id", id }
            };
            // The id is posted as the single "id" parameter; the raw reply text is returned
            // unparsed.
            response = await Utility.PostRequestWithUrlParamsJson(url, parameter);
            }
            catch(Exception e) 
            {
                Console.WriteLine(e);
            }
            return response;
        }

        
    }
}
