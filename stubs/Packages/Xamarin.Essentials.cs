// Stand-in for Xamarin.Essentials (served, but it throws off a phone): the members the app and
// the core call. Device state (network, screen, what was opened, dialled or copied) is held here
// and set by the phone stand-in or a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Unknown;
    }

    /// <summary>Kept in a file of the phone's data folder, so values last across launches.</summary>
    public static class Preferences
    {
        public static string File => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "preferences.json");

        static Dictionary<string, string> Load() => System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();

        static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(values));
        }

        public static string Get(string key, string defaultValue) => Load().TryGetValue(key, out var v) ? v : defaultValue;
        public static bool Get(string key, bool defaultValue) => Load().TryGetValue(key, out var v) ? bool.Parse(v) : defaultValue;
        public static void Set(string key, string value) { var d = Load(); d[key] = value; Save(d); }
        public static void Set(string key, bool value) => Set(key, value.ToString());
        public static void Remove(string key) { var d = Load(); d.Remove(key); Save(d); }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height) { Width = width; Height = height; }
        public double Width { get; }
        public double Height { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920);
    }

    /// <summary>What the device did: each URL opened, number dialled and text copied, in order.</summary>
    public static class Dispositivo
    {
        public static event Action<string> Azione;
        public static void Registra(string azione) => Azione?.Invoke(azione);
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) { Dispositivo.Registra("URL aperto: " + uri); return Task.CompletedTask; }
        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Dispositivo.Registra("Numero chiamato: " + number);
    }

    public static class Clipboard
    {
        public static string Text { get; private set; }
        public static Task SetTextAsync(string text) { Text = text; Dispositivo.Registra("Testo copiato: " + text); return Task.CompletedTask; }
    }
}
