// Stand-in for Xamarin.Android.Net.AndroidClientHandler: on this host it is a plain HttpClientHandler.
using System.Net.Http;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
    }
}
