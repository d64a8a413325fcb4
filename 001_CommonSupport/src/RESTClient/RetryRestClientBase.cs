/*
 * Wraps each inherited command and query in a loop that reruns the request after a transient
 * failure. DoWithRetry collects every exception it sees. IsTransient walks the exception and its
 * inner exceptions, and the IsTransientCore overloads decide by exception type.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Support.RESTClient
{
    public abstract class RetryRestClientBase : RestClient
    {
        const int AUTOMATIC_RETRY_COUNT = 3;

        protected override Task ProcessCommand(HttpClient client, Uri uri, string jsonBody)
        {
            // Returning true gives the command a result, so it fits the generic retry helper.
            return DoWithRetry(async () => { await base.ProcessCommand(client, uri, jsonBody); return true; });
        }

        protected override Task<TReturn> ProcessQuery<TReturn>(HttpClient client, Uri uri)
        {
            return DoWithRetry(() => base.ProcessQuery<TReturn>(client, uri));
        }

        protected override Task<TReturn> ProcessQuery<TReturn>(HttpClient client, Uri uri, string jsonBody)
        {
            return DoWithRetry(() => base.ProcessQuery<TReturn>(client, uri, jsonBody));
        }

        async Task<TReturn> DoWithRetry<TReturn>(Func<Task<TReturn>> toDo)
        {
            var retryCount = 0;
            var exceptions = new List<Exception>();

            while (true)
            {
                try
                {
                    return await toDo();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    retryCount++;

                    // Three attempts at most in all. For example, three timeouts leave retryCount
                    // at 3 and throw all three exceptions together, while a failure that is not
                    // transient throws at once.
                    if (!IsTransient(ex) || retryCount >= AUTOMATIC_RETRY_COUNT)
                    {
                        throw new AggregateException(exceptions);
                    }
                }
            }
        }

        private bool IsTransient(Exception exception)
        {
            // Dynamic typing picks the IsTransientCore overload from the runtime type.
            // TimeoutException and WebException reach their own versions, and every other type
            // falls to the Exception version, which returns false.
            dynamic ex = exception;

            while (ex != null)
            {
                if (IsTransientCore(ex))
                    return true;

                ex = ex.InnerException;
            }

            return false;
        }

        static bool IsTransientCore(Exception ex)
        {
            return false;
        }

        static bool IsTransientCore(TimeoutException ex)
        {
            return true;
        }

        static bool IsTransientCore(WebException ex)
        {
            var transientStatusSet = new HashSet<WebExceptionStatus>
            {
                WebExceptionStatus.ConnectFailure,
                WebExceptionStatus.Pending,
                WebExceptionStatus.RequestCanceled,
                WebExceptionStatus.SendFailure
            };

            return transientStatusSet.Contains(ex.Status);
        }
    }
}
