using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Support.RESTProxy
{
    public class ProxyRequestCreator
    {
        public async Task<HttpRequestMessage> CreateRequestForNewUri(HttpRequestMessage incomingRequestMessage, Uri newRequestUri)
        {
            // Only the method is copied here; the target address is replaced entirely by
            // newRequestUri.
            var newRequestMsg = new HttpRequestMessage(incomingRequestMessage.Method, newRequestUri);

            if (incomingRequestMessage.Content != null)
            {
                //
                // By calling ReadAsStreamAsync, we make sure even large payloads are being transported.
                //
                var incomingStream = await incomingRequestMessage.Content.ReadAsStreamAsync();
                // The new content wraps the incoming body stream rather than a buffered copy, so
                // the incoming request's content is read through when the new request is sent.
                newRequestMsg.Content = new StreamContent(incomingStream);
            }

            foreach (var prop in incomingRequestMessage.Properties)
            {
                newRequestMsg.Properties.Add(prop);
            }

            foreach (var header in incomingRequestMessage.Content == null
                ? incomingRequestMessage.Headers
                : incomingRequestMessage.Headers.Concat(incomingRequestMessage.Content.Headers))
            {
                // Content headers such as Content-Type cannot be added to request headers; when
                // that add fails and a body exists, the header is retried on the content instead.
                if (
                    !newRequestMsg.Headers.TryAddWithoutValidation(header.Key, header.Value.ToArray()) &&
                    newRequestMsg.Content != null)
                {
                    newRequestMsg.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value.ToArray());
                }
            }

            // The new address names its own host, so the proxy's Host header is not forwarded.
            newRequestMsg.Headers.Host = null;

            //
            // Select the HTTP protocol specified on the incoming request.
            //
            newRequestMsg.Version = incomingRequestMessage.Version;

            return newRequestMsg;
        }

    }
}
