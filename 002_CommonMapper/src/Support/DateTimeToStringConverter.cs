using AutoMapper;
using Common.Support.Extensions;
using System;

namespace Common.Mapper.Support
{
    public class DateTimeToStringConverter : ITypeConverter<DateTime, string>, ITypeConverter<DateTime?, string>
    {
        string ITypeConverter<DateTime, string>.Convert(ResolutionContext context)
        {
            return ((DateTime)context.SourceValue).ToStandardizedString();
        }

        string ITypeConverter<DateTime?, string>.Convert(ResolutionContext context)
        {
            var value = (DateTime?)context.SourceValue;
            // A null source date maps to a null string, not to the text of DateTime.MinValue.
            if (value == null) return null;

            return value.Value.ToStandardizedString();
        }
    }
}
