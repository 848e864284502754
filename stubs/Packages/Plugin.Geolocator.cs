// Stand-in for Xam.Plugin.Geolocator: the position is device state (none until the phone stand-in
// or a test sets one). Reverse geocoding needs a map service that can't be had: the address of a
// position carries its coordinates only.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position() { }
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Address
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Locality { get; set; }
        public string SubLocality { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        public string AdminArea { get; set; }
        public string SubAdminArea { get; set; }
        public string CountryName { get; set; }
        public string FeatureName { get; set; }
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null);
    }
}

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation : IGeolocator
    {
        public Position Posizione { get; set; }

        /// <summary>
        /// This stub reports availability only when a position has been set, whereas the real
        /// plugin reports whether the device can use location.
        /// </summary>
        public bool IsGeolocationAvailable => Posizione != null;

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            => Posizione != null ? Task.FromResult(Posizione) : Task.FromException<Position>(new InvalidOperationException("posizione non disponibile"));

        public Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null)
            => Task.FromResult<IEnumerable<Address>>(new[] { new Address { Latitude = position.Latitude, Longitude = position.Longitude } });
    }

    public static class CrossGeolocator
    {
        public static bool IsSupported => true;
        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }
}
