/*
 * Tests the REST client, retry client, service-error reading and proxy request copying. TestServer
 * runs a real HttpListener on the loopback address and hands each request to a per-test handler
 * along with a running count. Clients hit routes that the handler matches by method and path.
 * Error tests build HttpResponseMessage objects directly, so no network is involved there.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Support.ErrorHandling;
using Common.Support.ErrorHandling.Exceptions;
using Common.Support.RESTClient;
using Common.Support.RESTProxy;
using Newtonsoft.Json;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Serves each request through the handler, given the request's number, at a free port on
    /// 127.0.0.1.
    /// </summary>
    sealed class TestServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        int _requests;

        public TestServer(Func<HttpListenerContext, int, Task> handle)
        {
            // Binding a TcpListener to port 0 lets the system choose a free port; it is read and
            // then stopped so HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Uri = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
            probe.Stop();

            _listener.Prefixes.Add(Uri.AbsoluteUri);
            _listener.Start();
            // The accept loop runs in the background until the listener closes. Each handler is
            // started without being awaited, so a slow handler does not hold up the next request;
            // the stalling retry test depends on this.
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    // Interlocked.Increment returns the new count, so the first request is
                    // numbered 1 even when requests overlap.
                    _ = handle(context, Interlocked.Increment(ref _requests));
                }
            });
        }

        public Uri Uri { get; }

        public int Requests => _requests;

        /// <summary>
        /// The status code is set before any body bytes are written, because writing starts the
        /// response; Close then completes it.
        /// </summary>
        public static async Task Reply(HttpListenerContext context, int status, string body = "")
        {
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(body);
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose() => _listener.Close();
    }

    public class Item
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    class ItemClient : RestClient
    {
        /// <summary>
        /// Every ItemClient URI starts with "api", so Get("7") requests /api/items/7, which the
        /// first route in the query test matches.
        /// </summary>
        public ItemClient(Uri baseUri) { BaseApiUri = baseUri.Append("api"); }

        public Task<Item> Get(string id) => ProcessQuery<Item>(Client(), BaseApiUri.Append("items", id));

        /// <summary>
        /// The server echoes this body only for a POST with a JSON content type, so a "found" reply
        /// shows ProcessQuery sent the query that way.
        /// </summary>
        public Task<Item> Find(Item query) => ProcessQuery<Item>(Client(), BaseApiUri.Append("items/find"), JsonConvert.SerializeObject(query));

        public Task Save(string path, Item item) => ProcessCommand(Client(), BaseApiUri.Append(path), JsonConvert.SerializeObject(item));
    }

    class RetryItemClient : RetryRestClientBase
    {
        public RetryItemClient(Uri baseUri) { BaseApiUri = baseUri; }

        /// <summary>
        /// The 500 ms timeout is shorter than the 2000 ms stall in the retry test, so the first
        /// attempt times out and is retried.
        /// </summary>
        public Task<Item> Get(string id) => ProcessQuery<Item>(new HttpClient { Timeout = TimeSpan.FromMilliseconds(500) }, BaseApiUri.Append("items", id));
    }

    public class HttpTests
    {
        [Fact]
        public async Task RestClientQueriesAndSendsCommands()
        {
            using var server = new TestServer(async (context, number) =>
            {
                var request = context.Request;
                var body = await new StreamReader(request.InputStream).ReadToEndAsync();
                switch (request.HttpMethod + " " + request.Url.AbsolutePath)
                {
                    case "GET /api/items/7":
                        await TestServer.Reply(context, 200, "{\"Id\":\"7\",\"Name\":\"seven\"}");
                        break;
                    case "POST /api/items/find" when request.ContentType.StartsWith("application/json"):
                        await TestServer.Reply(context, 200, body);
                        break;
                    // A 204 with an empty body must complete Save without error. Any other path
                    // falls through to the 500 below.
                    case "POST /api/items":
                        await TestServer.Reply(context, 204);
                        break;
                    default:
                        await TestServer.Reply(context, 500);
                        break;
                }
            });
            var client = new ItemClient(server.Uri);

            Assert.Equal("seven", (await client.Get("7")).Name);
            Assert.Equal("found", (await client.Find(new Item { Id = "8", Name = "found" })).Name);
            await client.Save("items", new Item { Id = "9" });
            // The "broken" path gets a 500, which ProcessCommand must surface as
            // HttpRequestException.
            await Assert.ThrowsAsync<HttpRequestException>(() => client.Save("broken", new Item()));
        }

        [Fact]
        public async Task RetryClientRetriesTransientFailuresOnly()
        {
            // Only request number 1 stalls. Getting a result plus a count of 2 shows exactly one
            // retry after the timeout.
            using (var stalling = new TestServer(async (context, number) =>
            {
                if (number == 1)
                {
                    await Task.Delay(2000);
                }
                await TestServer.Reply(context, 200, "{\"Id\":\"7\"}");
            }))
            {
                Assert.Equal("7", (await new RetryItemClient(stalling.Uri).Get("7")).Id);
                Assert.Equal(2, stalling.Requests);
            }

            // Every request here gets a 500. The single inner HttpRequestException and a count of
            // 1 show that a server error is not retried.
            using var failing = new TestServer((context, number) => TestServer.Reply(context, 500));
            var error = await Assert.ThrowsAsync<AggregateException>(() => new RetryItemClient(failing.Uri).Get("7"));
            Assert.IsType<HttpRequestException>(error.InnerExceptions.Single());
            Assert.Equal(1, failing.Requests);
        }

        /// <summary>
        /// Record.ExceptionAsync returns null when nothing is thrown, which lets the success case
        /// be checked. RequestMessage provides the URI that the not-found error records.
        /// </summary>
        static async Task<Exception> Fail(HttpStatusCode status, string body, string reason = null)
        {
            var response = new HttpResponseMessage(status)
            {
                Content = new StringContent(body),
                ReasonPhrase = reason,
                RequestMessage = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/items/1")
            };
            return await Record.ExceptionAsync(() => response.EnsureSuccessStatusCodeOrThrowServiceException());
        }

        [Fact]
        public async Task ServiceErrorsAreReadFromEachKnownShape()
        {
            // The exception-detail shape: ExceptionMessage becomes the message, StackTrace becomes
            // Trace, and the whole body is kept as DebugMessage.
            var webApiError = "{\"Message\":\"An error has occurred.\",\"ExceptionMessage\":\"Boom\",\"ExceptionType\":\"System.Exception\",\"StackTrace\":\"at X\"}";
            var error = Assert.IsType<GeneralServiceException>(await Fail(HttpStatusCode.InternalServerError, webApiError));
            Assert.Equal("Boom", error.Message);
            Assert.Equal("at X", error.ServiceErrorReponse.Trace);
            Assert.Equal(webApiError, error.ServiceErrorReponse.DebugMessage);

            // With a nested InnerException, the outer ExceptionMessage is still used as the
            // message.
            error = Assert.IsType<GeneralServiceException>(await Fail(HttpStatusCode.InternalServerError, "{\"Message\":\"An error has occurred.\",\"ExceptionMessage\":\"Outer\",\"StackTrace\":null,\"InnerException\":{\"Message\":\"Inner\"}}"));
            Assert.Equal("Outer", error.Message);

            // If only Message is present, it becomes the exception message.
            error = Assert.IsType<GeneralServiceException>(await Fail(HttpStatusCode.InternalServerError, "{\"Message\":\"An error has occurred.\"}"));
            Assert.Equal("An error has occurred.", error.Message);

            // The friendly shape supplies the message and SuggestedAction, here on a 503.
            error = Assert.IsType<GeneralServiceException>(await Fail(HttpStatusCode.ServiceUnavailable, "{\"FriendlyMessage\":\"Try later\",\"SuggestedAction\":\"Wait\"}"));
            Assert.Equal("Try later", error.Message);
            Assert.Equal("Wait", error.ServiceErrorReponse.SuggestedAction);

            // A 404 gets its own exception type, and Request carries the URI of the failed
            // request.
            var notFound = Assert.IsType<NotFoundServiceException>(await Fail(HttpStatusCode.NotFound, "{\"FriendlyMessage\":\"Try later\"}"));
            Assert.Equal("http://127.0.0.1/items/1", notFound.ServiceErrorReponse.Request);

            // A body that is not JSON falls back to the reason phrase as the message and keeps the
            // raw body as DebugMessage.
            error = Assert.IsType<GeneralServiceException>(await Fail(HttpStatusCode.BadGateway, "oops", "Bad Gateway"));
            Assert.Equal("Bad Gateway", error.Message);
            Assert.Equal("oops", error.ServiceErrorReponse.DebugMessage);

            // A success status returns normally, so no exception is recorded.
            Assert.Null(await Fail(HttpStatusCode.OK, "oops"));
        }

        [Fact]
        public async Task ProxyRequestCopiesMethodBodyHeadersPropertiesAndVersion()
        {
            var incoming = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1/a")
            {
                Content = new StringContent("{\"x\":1}", Encoding.UTF8, "application/json"),
                Version = HttpVersion.Version10
            };
            incoming.Headers.Add("X-Trace", "7");
            // The Host header is set so that assertion 457 can show it is not carried over to the
            // new URI.
            incoming.Headers.Host = "proxy.local";
            incoming.Options.Set(new HttpRequestOptionsKey<string>("trace"), "seven");
            var creator = new ProxyRequestCreator();

            var request = await creator.CreateRequestForNewUri(incoming, new Uri("http://127.0.0.1/b"));

            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Equal("http://127.0.0.1/b", request.RequestUri.AbsoluteUri);
            Assert.Equal("{\"x\":1}", await request.Content.ReadAsStringAsync());
            Assert.Equal("application/json", request.Content.Headers.ContentType.MediaType);
            Assert.Equal("7", request.Headers.GetValues("X-Trace").Single());
            Assert.Null(request.Headers.Host);
            Assert.True(request.Options.TryGetValue(new HttpRequestOptionsKey<string>("trace"), out var trace) && trace == "seven");
            Assert.Equal(HttpVersion.Version10, request.Version);

            // A request without content produces a copy whose Content is null.
            Assert.Null((await creator.CreateRequestForNewUri(new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/a"), new Uri("http://127.0.0.1/b"))).Content);
        }
    }
}
