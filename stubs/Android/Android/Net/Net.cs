// Stand-in for Android.Net: Uri and a ConnectivityManager that reports a connected Wi-Fi network.
namespace Android.Net
{
    public abstract partial class Uri : Java.Lang.Object
    {
        sealed class StringUri : Uri { }
        string s;
        public static Uri Parse(string uriString) => new StringUri { s = uriString };
        public string Scheme { get { var i = s?.IndexOf(':') ?? -1; return i > 0 ? s.Substring(0, i).ToLowerInvariant() : null; } }
        public override string ToString() => s;
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1, Ethernet = 9 }

    public partial class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }
}
