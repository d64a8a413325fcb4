namespace Common.Support.ErrorHandling
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Exceptions;

    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// Does nothing for success codes; otherwise it always throws, trying each known error
        /// shape in turn and falling back to a generic error.
        /// </summary>
        public static async Task EnsureSuccessStatusCodeOrThrowServiceException(this HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // A 404 is reported before the body is read, so its content is never inspected.
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    throw new NotFoundServiceException(response.RequestMessage?.RequestUri?.AbsoluteUri);
                }

                var content = await response.Content.ReadAsStringAsync();

                // The order matters: each Try method throws on the first shape that deserializes,
                // and any JSON object deserializes into ServiceErrorResponse, so the Web API error
                // shape, known by its keys, is tried first.
                TryHttpError(content);
                TryGeneralServiceException(content);
                TryHttpRequestException(content);

                // can't figure out what the error is so we'll return the generic error
                throw new GeneralServiceException(new ServiceErrorResponse
                {
                    FriendlyMessage = response.ReasonPhrase,
                    DebugMessage = content
                });
            }
        }

        internal static void TryHttpError(string rawContent)
        {
            ServiceErrorResponse extractedErrorResponse = null;

            try
            {
                // A body that is not a JSON object ends in the catch and falls through; nested
                // values, such as an InnerException object, are read as JSON text.
                var errorStore = JsonConvert.DeserializeObject<Dictionary<string, object>>(rawContent);

                // A Web API error carries "Message", and "ExceptionMessage" with the error detail.
                if (!errorStore.ContainsKey("Message") && !errorStore.ContainsKey("ExceptionMessage"))
                {
                    return;
                }

                extractedErrorResponse = new ServiceErrorResponse();

                extractedErrorResponse.DebugMessage = rawContent;
                // The timestamp is local time taken when the error is parsed, not the time the
                // server reported.
                extractedErrorResponse.Timestamp = DateTime.Now;

                if (errorStore.ContainsKey("ExceptionMessage"))
                {
                    extractedErrorResponse.FriendlyMessage = errorStore["ExceptionMessage"]?.ToString();
                }
                else if (errorStore.ContainsKey("Message"))
                {
                    extractedErrorResponse.FriendlyMessage = errorStore["Message"]?.ToString();
                }

                if (errorStore.ContainsKey("StackTrace"))
                {
                    extractedErrorResponse.Trace = errorStore["StackTrace"]?.ToString();
                }
            }
            catch
            {
                // discard any serialization exception; not a JSON error
            }

            if (extractedErrorResponse != null)
            {
                throw new GeneralServiceException(extractedErrorResponse);
            }
        }

        private static void TryHttpRequestException(string rawContent)
        {
            HttpRequestException extractedErrorResponse = null;

            try
            {
                extractedErrorResponse = JsonConvert.DeserializeObject<HttpRequestException>(rawContent);
            }
            catch
            {
                // discard any serialization exception; not a JSON error
            }

            if (extractedErrorResponse != null)
            {
                throw new GeneralServiceException(new ServiceErrorResponse
                {
                    DebugMessage = extractedErrorResponse.GetBaseException().Message,
                    FriendlyMessage = extractedErrorResponse.Message,
                    Trace = extractedErrorResponse.StackTrace,
                    Source = extractedErrorResponse.Source,
                    Timestamp = DateTime.Now
                });
            }
        }

        private static void TryGeneralServiceException(string rawContent)
        {
            ServiceErrorResponse extractedErrorResponse = null;

            try
            {
                extractedErrorResponse = JsonConvert.DeserializeObject<ServiceErrorResponse>(rawContent);
            }
            catch
            {
                // discard any serialization exception; not a JSON error
            }

            if (extractedErrorResponse != null)
            {
                throw new GeneralServiceException(extractedErrorResponse);
            }
        }
    }
}
