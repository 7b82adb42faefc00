/*
 * An HttpClientHandler whose SendAsync override hands each request and its cancellation token to
 * the base handler unchanged.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace designIT7.Helpers
{
    public class BypassCacheHttpRequestHandler : HttpClientHandler
    {
        protected override Task<HttpResponseMessage>SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return base.SendAsync(request, cancellationToken);
        }
    }
}
