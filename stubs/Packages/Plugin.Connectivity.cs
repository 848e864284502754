// Stand-in for Xam.Plugin.Connectivity: whether the device is connected is device state, set by
// the phone stand-in or a test.
namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : Abstractions.IConnectivity
    {
        public bool IsConnected { get; set; }
    }

    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }
}
