// Stand-in for Xam.Plugin.LatestVersion: there is no store here. The installed version and the
// store's version are device state, set by the phone stand-in or a test; opening the store page is
// recorded as something the device did.
using System;
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public class LatestVersionImplementation
    {
        public string VersioneInstallata { get; set; }
        public string VersioneStore { get; set; }

        public Task<bool> IsUsingLatestVersion()
        {
            if (VersioneStore == null || VersioneInstallata == null)
                throw new InvalidOperationException("versione dello store non disponibile");
            return Task.FromResult(new Version(VersioneInstallata) >= new Version(VersioneStore));
        }

        public Task OpenAppInStore()
        {
            Xamarin.Essentials.Dispositivo.Registra("Store aperto");
            return Task.CompletedTask;
        }
    }

    public static class CrossLatestVersion
    {
        public static LatestVersionImplementation Current { get; } = new LatestVersionImplementation();
    }
}
