namespace Common.Support.Extensions
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Reads and writes dates and identifiers in one fixed, culture-independent text form.
    /// </summary>
    public static class StandardTextExtensions
    {
        /// <summary>
        /// The round-trip form, so the text reads back to the same DateTime and kind.
        /// </summary>
        const string StandardDateTimeFormat = "o";

        public static string ToStandardizedString(this DateTime value)
        {
            return value.ToString(StandardDateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Throws on null, empty or badly formed text.
        /// </summary>
        public static DateTime ToStandardizedDateTime(this string value)
        {
            return DateTime.ParseExact(value, StandardDateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        /// <summary>
        /// Gives DateTime.MinValue where ToStandardizedDateTime would throw.
        /// </summary>
        public static DateTime ToStandardizedDateTimeSilently(this string value)
        {
            DateTime result;
            return DateTime.TryParseExact(value, StandardDateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out result)
                ? result
                : DateTime.MinValue;
        }

        public static DateTime ToStandardizedDateTimeDefaultMinValue(this string value)
        {
            return string.IsNullOrEmpty(value) ? DateTime.MinValue : value.ToStandardizedDateTime();
        }

        public static DateTime ToStandardizedDateTimeDefaultNow(this string value)
        {
            return string.IsNullOrEmpty(value) ? DateTime.Now : value.ToStandardizedDateTime();
        }

        /// <summary>
        /// Null or empty text, or the empty Guid, is refused unless allowEmpty, which gives
        /// Guid.Empty.
        /// </summary>
        public static Guid ToGuid(this string value, bool allowEmpty)
        {
            Guid result = Guid.Empty;
            if (!string.IsNullOrEmpty(value) && !Guid.TryParse(value, out result))
            {
                throw new FormatException(ErrorMessages.Guid_NotValid);
            }

            if (result == Guid.Empty && !allowEmpty)
            {
                throw new ArgumentException(ErrorMessages.Guid_NotFound);
            }

            return result;
        }
    }
}
