using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using CoreAutentico.model;
using Newtonsoft.Json.Linq;
using NordeRa.Phone;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xunit;

namespace NordeRa.Tests
{
    [CollectionDefinition("Dispositivo", DisableParallelization = true)]
    public class Dispositivo { }

    // The phone as the tests hold it: a data folder of its own, the headless platform, the
    // service's addresses as the app sets them at start, and the device state each test sets.
    static class Ambiente
    {
        static Ambiente()
        {
            Piattaforma.Avvia(Directory.CreateTempSubdirectory("nordera").FullName);
        }

        public static void Online(bool rete = true)
        {
            Connections.Protocol = "https://";
            Connections.DispatcherUrl = "https://winery.example/dispatcher/GetDispatcher.php";
            Connections.DispatcherBase = "1";
            Connections.Api = "api/";
            Connectivity.NetworkAccess = rete ? NetworkAccess.Internet : NetworkAccess.None;
            CrossConnectivity.Current.IsConnected = rete;
            CrossPermissions.Current.Risposta = PermissionStatus.Granted;
            CrossPermissions.Current.Stato.Clear();
            CrossGeolocator.Current.Posizione = new Position(39.16, 8.52);
            Plugin.LatestVersion.CrossLatestVersion.Current.VersioneStore = null;
        }

        static readonly HttpClient client = new HttpClient();

        /// <summary>What the service was sent, once it holds an entry of the list that fits.</summary>
        public static async Task<JArray> Ricevuti(string elenco, Func<JToken, bool> cerca)
        {
            for (int i = 0; i < 100; i++)
            {
                var lista = (JArray)JObject.Parse(await client.GetStringAsync("https://winery.example/ricevuti"))[elenco];
                foreach (var voce in lista)
                    if (cerca(voce))
                        return lista;
                await Task.Delay(100);
            }
            throw new TimeoutException("il servizio non ha ricevuto " + elenco);
        }
    }
}
