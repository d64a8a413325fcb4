/*
 * Carries error details as plain settable properties; HttpResponseMessageExtensions fills it from
 * response bodies, and an unset Timestamp stays DateTime.MinValue.
 */
namespace Common.Support.ErrorHandling
{
    using System;

    public class ServiceErrorResponse
    {
        public string FriendlyMessage { get; set; }

        public string DebugMessage { get; set; }

        public string SuggestedAction { get; set; }

        public string Request { get; set; }

        public string RequestParameterName { get; set; }

        public string RequestParameterValue { get; set; }

        public string Trace { get; set; }

        public string MachineName { get; set; }

        public string Source { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
