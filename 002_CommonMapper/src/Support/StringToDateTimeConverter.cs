using AutoMapper;
using Common.Support.Extensions;
using System;

namespace Common.Mapper.Support
{
    public class StringToDateTimeConverter : ITypeConverter<string, DateTime>, ITypeConverter<string, DateTime?>
    {
        DateTime? ITypeConverter<string, DateTime?>.Convert(ResolutionContext context)
        {
            string value = (string)context.SourceValue;
            if (!string.IsNullOrEmpty(value))
            {
                return value.ToStandardizedDateTime();
            }

            return null;
        }

        DateTime ITypeConverter<string, DateTime>.Convert(ResolutionContext context)
        {
            string value = (string)context.SourceValue;

            // A null or empty value with a member name other than DateCreated falls through to the
            // strict parse and throws with that member name attached.
            if (string.IsNullOrEmpty(value))
            {
                if (string.IsNullOrEmpty(context.MemberName))
                {
                    // With no member name, as when a bare string is mapped, an empty value maps
                    // through the MinValue default.
                    return value.ToStandardizedDateTimeDefaultMinValue();
                }
                else if (context.MemberName == "DateCreated")
                {
                    // An empty DateCreated is filled through the Now default rather than failing.
                    return value.ToStandardizedDateTimeDefaultNow();
                }
            }

            try
            {
                return value.ToStandardizedDateTime();
            }
            catch (Exception ex)
            {
                // Wraps the parse error so the failing member's name appears in the message; the
                // original is kept as the inner exception.
                throw new Exception($"Member name: {context.MemberName}", ex);
            }
        }
    }
}
