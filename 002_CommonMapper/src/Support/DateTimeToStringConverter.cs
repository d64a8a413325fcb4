/*
 * AutoMapper type converter that renders DateTime and DateTime? values through
 * ToStandardizedString, so both types share one text format.
 */
using AutoMapper;
using Common.Support.Extensions;
using System;

namespace Common.Mapper.Support
{
    public class DateTimeToStringConverter : ITypeConverter<DateTime, string>, ITypeConverter<DateTime?, string>
    {
        string ITypeConverter<DateTime, string>.Convert(DateTime source, string destination, ResolutionContext context)
        {
            return source.ToStandardizedString();
        }

        string ITypeConverter<DateTime?, string>.Convert(DateTime? source, string destination, ResolutionContext context)
        {
            // A null DateTime? maps to a null string rather than to text for a default date.
            if (source == null) return null;

            return source.Value.ToStandardizedString();
        }
    }
}
