using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;

namespace CoreAutentico.utils
{
    public static class Utility
    {
        private static readonly HttpClient client = new HttpClient();

        public static bool ValidateData(string data)
        {
            return !string.IsNullOrWhiteSpace(data);
        }

        //invio in POST dei parametri, ritorna il testo della risposta
        public static async Task<string> PostRequestWithUrlParamsJson(string url, Dictionary<string, string> parameters)
        {
            var content = new FormUrlEncodedContent(parameters ?? new Dictionary<string, string>());
            HttpResponseMessage response = await client.PostAsync(url, content);
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// One point for each source that sees Internet access: 2 only when both
        /// Xamarin.Essentials and CrossConnectivity do.
        /// </summary>
        public static Task<int> IsAutenticoOk()
        {
            int status = 0;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                status++;
            if (CrossConnectivity.Current.IsConnected)
                status++;
            return Task.FromResult(status);
        }

        /// <summary>
        /// Repairs text whose UTF-8 bytes were read as Latin-1 ("Ã¨" for "è"); any other text is
        /// returned as it is.
        /// </summary>
        public static string GetUtf8(string testo)
        {
            if (string.IsNullOrEmpty(testo))
                return testo;
            foreach (char c in testo)
            {
                if (c > 0xFF)
                    return testo;
            }
            try
            {
                byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(testo);
                return new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (ArgumentException)
            {
                return testo;
            }
        }

        //permesso di localizzazione, richiesto se manca
        public static async Task<bool> CheckPermessi()
        {
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();
            if (status != PermissionStatus.Granted)
            {
                status = await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();
            }
            return status == PermissionStatus.Granted;
        }
    }
}
