/*
 * Builds a GeneralServiceException for a not-found request, with a fixed friendly message and
 * suggested action, plus local time.
 */
namespace Common.Support.ErrorHandling.Exceptions
{
    using System;

    public class NotFoundServiceException : GeneralServiceException
    {
        public NotFoundServiceException(string request) : base (new ServiceErrorResponse
        {   FriendlyMessage = "404 - Not Found",
            Request = request,
            SuggestedAction = "Make sure the server up and you are connected",
            Timestamp = DateTime.Now})
        {
            
        }
    }
}
