/*
 * Base for JSON REST calls: subclasses set BaseApiUri, then pass an HttpClient from Client() and a
 * target Uri. Commands POST a UTF-8 JSON body and only check that the status is a success. Queries
 * GET or POST and turn the response body into TReturn with Json.NET. A status that is not a
 * success surfaces as HttpRequestException.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Common.Support.RESTClient
{
    /// <summary>
    /// Base rest client that handles making and processing json based rest queries. You get to set the baseApiUrl and we look after the rest.
    /// </summary>
    public abstract class RestClient
    {
        protected Uri BaseApiUri { get; set; }

        protected HttpClient Client()
        {
            // Each call builds a new HttpClient, and response content over 256000 bytes fails when
            // it is buffered.
            return new HttpClient { MaxResponseContentBufferSize = 256000 };
        }

        protected virtual async Task ProcessCommand(HttpClient client, Uri uri, string jsonBody)
        {
                var response = await client.PostAsync(uri, new StringContent(jsonBody, Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
        }

        protected virtual async Task<TReturn> ProcessQuery<TReturn>(HttpClient client, Uri uri)
        {
            if (uri != null)
            {
                var response = await client.GetAsync(uri);
                response.EnsureSuccessStatusCode();

                var result = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<TReturn>(result);
            }
            // A null uri fails here, before any request is sent.
            throw new Exception("bad query");
        }

        protected virtual async Task<TReturn> ProcessQuery<TReturn>(HttpClient client, Uri uri, string jsonBody)
        {
            var response = await client.PostAsync(uri, new StringContent(jsonBody, Encoding.UTF8, "application/json"));

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<TReturn>(result);
            }
            throw new HttpRequestException(response.ReasonPhrase);
        }
    }
}
