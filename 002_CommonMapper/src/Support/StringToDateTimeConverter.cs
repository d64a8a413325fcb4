/*
 * AutoMapper type converter that reads strings into DateTime and DateTime?. The two interface
 * methods differ only in how null or empty text is handled.
 */
using AutoMapper;
using Common.Support.Extensions;
using System;

namespace Common.Mapper.Support
{
    public class StringToDateTimeConverter : ITypeConverter<string, DateTime>, ITypeConverter<string, DateTime?>
    {
        DateTime? ITypeConverter<string, DateTime?>.Convert(string source, DateTime? destination, ResolutionContext context)
        {
            // Null or empty text maps to null; anything else is parsed by ToStandardizedDateTime.
            if (!string.IsNullOrEmpty(source))
            {
                return source.ToStandardizedDateTime();
            }

            return null;
        }

        DateTime ITypeConverter<string, DateTime>.Convert(string source, DateTime destination, ResolutionContext context)
        {
            // A null or empty value maps through the MinValue default; other text is read
            // strictly.
            return source.ToStandardizedDateTimeDefaultMinValue();
        }
    }
}
