/*
 * User account model whose methods call server scripts. Each method creates an AutenticoProdotto
 * and awaits GetDispatcher(true); only if that succeeds does it post form parameters to ServerName
 * plus an action path and read the status in the JSON reply. Any exception, whether from the
 * network, from parsing or from a missing field, is caught and logged, and the method returns its
 * default of false or null. The methods use no fields of the instance they run on.
 */
using CoreAutentico.utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CoreAutentico.model
{
    public class Utente
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string Email { get; set; }
        public string Passw { get; set; }

        public Utente()
        {
        }

        public async Task<bool> RegistraUtente(string email, string password, string nome, string cognome)
        {
            bool registrazione = false;
            try
            {
                AutenticoProdotto autenticoProdotto = new AutenticoProdotto();
                // When the dispatcher lookup fails, no request is made and false is returned.
                if ((await autenticoProdotto.GetDispatcher(true)))
                {

                    // The path is appended with no separator, so the slash must come from
                    // ServerName.
                    string url = autenticoProdotto.ServerName + "action/RegistraUtente.php";
                    System.Diagnostics.Debug.WriteLine(url);
                    Dictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add("email", email);
                    parameter.Add("password", password);
                    parameter.Add("nome", nome);
                    parameter.Add("cognome", cognome);
                    string response = await Utility.PostRequestWithUrlParamsJson(url, parameter);
                    System.Diagnostics.Debug.WriteLine(response);
                    JObject obj = JObject.Parse(response);
                    // Any positive status counts as registered; a missing status throws and the
                    // result is false.
                    registrazione = (int)obj["status"] > 0;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return registrazione;
        }

        /// <summary>
        /// Returns a filled Utente only when the reply's status is exactly 1; any other status, a
        /// failed dispatcher lookup or any error gives null.
        /// </summary>
        public async Task<Utente> GetUtente(string email, string password)
        {
            Utente utente = null;
            try
            {
                AutenticoProdotto autenticoProdotto = new AutenticoProdotto();
                if ((await autenticoProdotto.GetDispatcher(true)))
                {
                    string url = autenticoProdotto.ServerName + "action/GetUtente.php";
                    Dictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add("email", email);
                    parameter.Add("password", password);
                    string response = await Utility.PostRequestWithUrlParamsJson(url, parameter);
                    JObject obj = JObject.Parse(response);
                    if ((int)obj["status"] == 1) //esiste utente
                    {
                        JToken obj_utente = obj["utente"];
                        // String fields missing from the reply become null, while a missing id or
                        // missing utente object throws, and the result is null.
                        utente = new Utente
                        {
                            Id = (int)obj_utente["id"],
                            Nome = (string)obj_utente["nome"],
                            Cognome = (string)obj_utente["cognome"],
                            Email = (string)obj_utente["email"],
                            Passw = (string)obj_utente["passw"]
                        };
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return utente;
        }

        /// <summary>
        /// Sends only the message text; as in RegistraUtente, any positive status counts as
        /// success.
        /// </summary>
        public async Task<bool> SendMail(string messaggio)
        {
            bool send = false;
            try
            {
                AutenticoProdotto autenticoProdotto = new AutenticoProdotto();
                if ((await autenticoProdotto.GetDispatcher(true)))
                {
                    string url = autenticoProdotto.ServerName + "action/SendMail.php";
                    Dictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add("messaggio", messaggio);
                    string response = await Utility.PostRequestWithUrlParamsJson(url, parameter);
                    JObject obj = JObject.Parse(response);
                    send = (int)obj["status"] > 0;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return send;

        }
    }
}
