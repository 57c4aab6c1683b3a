// Stand-in for Xamarin.Android.Net.AndroidClientHandler: on this host it is a plain HttpClientHandler that counts requests in flight for the device's idle wait.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref global::Android.Host.Host.HttpInFlight);
            try { return await base.SendAsync(request, cancellationToken).ConfigureAwait(false); }
            finally { Interlocked.Decrement(ref global::Android.Host.Host.HttpInFlight); }
        }
    }
}
