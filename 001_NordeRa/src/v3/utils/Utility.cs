/*
 * Thin wrappers that pass data checks and POST requests on to the core library's Utility, plus two
 * helpers: one turns an image into raw bytes and one formats a byte as hexadecimal text.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NordeRa.v3.utils
{
    public static class Utility
    {
        public static bool ValidateData(string data)
        {
            return CoreAutentico.utils.Utility.ValidateData(data);
        }

        public static Task<string> PostRequestWithUrlParamsJson(string url, Dictionary<string, string> parameters)
        {
            return CoreAutentico.utils.Utility.PostRequestWithUrlParamsJson(url, parameters);
        }

        //byte dell'immagine, letti dal suo stream
        public static byte[] ImageSourceToByteArray(ImageSource source)
        {
            // The cast works only for a StreamImageSource; any other kind of ImageSource throws
            // InvalidCastException here. The stream is disposed once it has been copied into
            // memory.
            Stream stream = ((StreamImageSource)source).Stream(CancellationToken.None).Result;
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                stream.Dispose();
                return ms.ToArray();
            }
        }

        public static string HexByte(byte b)
        {
            // "X2" gives two uppercase hex digits with a leading zero, so 10 becomes "0A" and 255
            // becomes "FF".
            return b.ToString("X2");
        }
    }
}
