/*
 * Wraps a ServiceErrorResponse in an exception whose Message is its FriendlyMessage, keeping the
 * full response for callers.
 */
namespace Common.Support.ErrorHandling.Exceptions
{
    using System;

    public class GeneralServiceException : Exception
    {
        public ServiceErrorResponse ServiceErrorReponse { get; }

        public GeneralServiceException(ServiceErrorResponse content) : base (content.FriendlyMessage)
        {
            ServiceErrorReponse = content;
        }
    }
}
