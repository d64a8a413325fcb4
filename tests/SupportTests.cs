/*
 * Tests the support helpers: TypeFinder lookup, the standardized date and Guid text readers, and
 * the HTML card. The card tests build models whose PropertyTag attributes decide where each
 * property appears. They then check the emitted span classes, the property names split into words,
 * value encoding, and which properties are left out.
 */
using System;
using Common.Support;
using Common.Support.Attributes;
using Common.Support.Extensions;
using Xunit;

namespace Common.Tests
{
    public class SupportTests
    {
        [Fact]
        public void TypeFinderFindsKnownTypesAndThrowsOtherwise()
        {
            // The finder searches only the assemblies it is given.
            var finder = new TypeFinder(new[] { AboutMe.Assembly });

            Assert.Equal(typeof(TypeFinder), finder.GetTypeFromFullName("Common.Support.TypeFinder"));
            // Assert.Throws needs the exact type, so both an unknown name and a null assembly list
            // must throw plain Exception.
            Assert.Throws<Exception>(() => finder.GetTypeFromFullName("Common.Support.Missing"));
            Assert.Throws<Exception>(() => new TypeFinder(null));
        }

        [Fact]
        public void DateTextRoundTripsAndEachReadHandlesEmptyAndBadText()
        {
            // UTC kind and milliseconds check that the "o" format keeps both the ticks and the
            // kind through a round trip.
            var date = new DateTime(2026, 12, 13, 9, 30, 15, 123, DateTimeKind.Utc);
            var read = date.ToStandardizedString().ToStandardizedDateTime();
            Assert.Equal(date, read);
            Assert.Equal(DateTimeKind.Utc, read.Kind);

            // Null, empty and non-round-trip text all make the strict reader throw and the silent
            // reader return MinValue.
            foreach (var text in new[] { null, "", "13/12/2026" })
            {
                Assert.ThrowsAny<Exception>(() => text.ToStandardizedDateTime());
                Assert.Equal(DateTime.MinValue, text.ToStandardizedDateTimeSilently());
            }

            Assert.Equal(DateTime.MinValue, "".ToStandardizedDateTimeDefaultMinValue());
            // Empty text reads as the current local time, so the test accepts any value within the
            // last minute.
            Assert.InRange("".ToStandardizedDateTimeDefaultNow(), DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.Equal(date, date.ToStandardizedString().ToStandardizedDateTimeDefaultNow());
            // Only empty text gets a default; badly formed text still throws FormatException from
            // both readers.
            Assert.Throws<FormatException>(() => "bad".ToStandardizedDateTimeDefaultMinValue());
            Assert.Throws<FormatException>(() => "bad".ToStandardizedDateTimeDefaultNow());
        }

        [Fact]
        public void GuidTextIsReadAndBothErrorsCarryTheirResourceText()
        {
            var id = Guid.NewGuid();
            Assert.Equal(id, id.ToString().ToGuid(allowEmpty: false));
            Assert.Equal(Guid.Empty, "".ToGuid(allowEmpty: true));
            Assert.Equal(Guid.Empty, Guid.Empty.ToString().ToGuid(allowEmpty: true));

            Assert.Equal("The identifier is not a valid Guid.", Assert.Throws<FormatException>(() => "x".ToGuid(allowEmpty: true)).Message);
            // When allowEmpty is false, null, empty and the empty Guid all fail with the same
            // not-found message.
            foreach (var text in new[] { null, "", Guid.Empty.ToString() })
            {
                Assert.Equal("No identifier was given.", Assert.Throws<ArgumentException>(() => text.ToGuid(allowEmpty: false)).Message);
            }
        }

        /// <summary>
        /// Covers each tag case: id, header-main, untagged, detail, and an empty tag.
        /// </summary>
        class OrderCard
        {
            [PropertyTag("id")]
            public string Id { get; set; }

            [PropertyTag("header-main")]
            public string OrderDate { get; set; }

            public string CustomerName { get; set; }

            [PropertyTag("detail")]
            public string Notes { get; set; }

            [PropertyTag("")]
            public string Secret { get; set; }
        }

        [Fact]
        public void CardSortsPropertiesByTagAndEncodesValues()
        {
            // CustomerName contains markup to check HTML encoding, and the empty Notes value
            // checks the blank placeholder.
            var html = new OrderCard { Id = "A-1", OrderDate = "2026-12-13", CustomerName = "<b>&", Notes = "", Secret = "hidden" }
                .ToHTMLCard("Order", HTMLLayout.BasicLayout1);

            Assert.StartsWith("<span class=\"formatted-object\">", html);
            Assert.Contains("<span class=\"formatted-object-title\">Order</span>", html);
            // The header-main tag puts the property in the header fields, uses the tag as the
            // class prefix, and splits OrderDate into "Order Date".
            Assert.Contains("<span class=\"formatted-object-header-fields\"><span class=\"header-main-fieldname\">Order Date</span><span class=\"header-main-fieldvalue\">2026-12-13</span>", html);
            Assert.Contains("<span class=\"id-fieldname\">Id</span><span class=\"id-fieldvalue\">A-1</span>", html);
            Assert.Contains("<span class=\"fieldname\">Customer Name</span><span class=\"fieldvalue\">&lt;b&gt;&amp;</span>", html);
            // An empty value adds "-empty" to the tag prefix and shows "(blank)" in place of the
            // value.
            Assert.Contains("<span class=\"detail-empty-fieldname\">Notes</span><span class=\"detail-empty-fieldvalue\">(blank)</span>", html);
            // The property with an empty tag is left out of the card entirely, both its name and
            // its value.
            Assert.DoesNotContain("Secret", html);
            Assert.DoesNotContain("hidden", html);
        }

        [Fact]
        public void CardWithoutHeaderTagsHasNoHeaderFields()
        {
            // An anonymous type has no PropertyTag attributes, so every property is untagged and
            // no header-fields span is emitted.
            var html = new { Name = "Plain" }.ToHTMLCard("Plain card", HTMLLayout.BasicLayout1);

            Assert.Contains("<span class=\"formatted-object-title\">Plain card</span>", html);
            Assert.Contains("<span class=\"fieldname\">Name</span><span class=\"fieldvalue\">Plain</span>", html);
            Assert.DoesNotContain("formatted-object-header-fields", html);
        }
    }
}
