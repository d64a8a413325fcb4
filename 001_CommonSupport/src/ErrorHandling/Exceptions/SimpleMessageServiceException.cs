/*
 * Builds a GeneralServiceException from a friendly message and request, stamped with local time;
 * other fields stay null.
 */
namespace Common.Support.ErrorHandling.Exceptions
{
    using System;

    public class SimpleMessageServiceException : GeneralServiceException
    {
        public SimpleMessageServiceException(string friendlyMessage, string request) : base (new ServiceErrorResponse
        {   FriendlyMessage = friendlyMessage,
            Request = request,
            Timestamp = DateTime.Now})
        {
            
        }
    }
}
