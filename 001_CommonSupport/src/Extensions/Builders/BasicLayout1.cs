/*
 * Renders a JObject's properties as HTML span pairs in a StringBuilder, placing each by the
 * PropertyTagAttribute its name maps to in the dictionary, where a null value means untagged. Keys
 * match JSON property names by exact string equality, so a name missing from either side is
 * skipped. Tags starting with the header prefix go to the header area, tags equal to "id" in any
 * case go to the ID area, other non-empty tags go to the tagged area, and null entries go to the
 * untagged area. Each method returns the builder so calls chain, and call order sets output order.
 */
namespace Common.Support.Extensions.Builders
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text;
    using Support.Attributes;
    using Humanizer;
    using Newtonsoft.Json.Linq;

    public static class BasicLayout1
    {
        /// <summary>
        /// Writes the title span and the header-tagged fields inside one outer header span.
        /// </summary>
        internal static StringBuilder AppendHeaderArea(this StringBuilder htmlBuilder, JObject jsonObject, IDictionary<string, PropertyTagAttribute> propertyTagAttributes, string cardName, string headerTagPropertyName)
        {
            htmlBuilder.AppendLine("<span class=\"formatted-object-header\">")
                .AppendLine($"<span class=\"formatted-object-title\">{cardName}</span>");

            // Pairs in dictionary order; StartsWith is case-sensitive, so with prefix "header"
            // both "header" and "header-left" match, and the tag becomes the class prefix, as in
            // "header-left-fieldname". ToList keeps Any and foreach from running the join twice.
            var headerProperties = propertyTagAttributes.Join(jsonObject.Properties(),
                taggedProperty => taggedProperty.Key,
                dataObject => dataObject.Name,
                (taggedProperty, dataObject) => new { taggedProperty, dataObject })
                .Where(p => !string.IsNullOrEmpty(p.taggedProperty.Value?.Tag) && p.taggedProperty.Value.Tag.StartsWith(headerTagPropertyName))
                .Select(p => new { p.taggedProperty, p.dataObject }).ToList();

            // The inner fields span opens whenever a header-tagged property exists, even if all of
            // its values turn out empty.
            if (headerProperties.Any())
            {
                htmlBuilder.Append("<span class=\"formatted-object-header-fields\">");
                
                foreach (var header in headerProperties)
                {
                    var value = header.dataObject.Value?.ToString();

                    // Null or empty header values are left out entirely, unlike the content areas,
                    // which show "(blank)".
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Humanize in title case turns "firstName" into "First Name" before HTML
                        // encoding.
                        var fieldName = WebUtility.HtmlEncode(header.dataObject.Name.Humanize(LetterCasing.Title));

                        htmlBuilder.AppendLine($"<span class=\"{header.taggedProperty.Value.Tag}-fieldname\">{fieldName}</span>" +
                                               $"<span class=\"{header.taggedProperty.Value.Tag}-fieldvalue\">{WebUtility.HtmlEncode(value)}</span>");
                    }
                }

                htmlBuilder.AppendLine("</span>");
            }

            htmlBuilder.AppendLine("</span>");

            return htmlBuilder;
        }

        /// <summary>
        /// Matches tags equal to "id" in any case, yet the class keeps the tag as written, so tag
        /// "Id" yields "Id-fieldname".
        /// </summary>
        internal static StringBuilder AppendContentAreaIDProperties(this StringBuilder htmlBuilder, JObject jsonObject, IDictionary<string, PropertyTagAttribute> propertyTagAttributes)
        {
            var idProperties = propertyTagAttributes.Join(jsonObject.Properties(),
                taggedProperty => taggedProperty.Key,
                dataObject => dataObject.Name,
                (taggedProperty, dataObject) => new { taggedProperty, dataObject })
                .Where(p => !string.IsNullOrEmpty(p.taggedProperty.Value?.Tag) && p.taggedProperty.Value.Tag.ToLower() == "id")
                .Select(p => new { p.taggedProperty, p.dataObject });

            foreach (var property in idProperties)
            {
                var value = property.dataObject.Value?.ToString();

                // A null or whitespace-only value inserts "empty-" into the class, as in
                // "id-empty-fieldvalue", and displays "(blank)".
                var labelClass = string.IsNullOrWhiteSpace(value) ? "empty-" : string.Empty;

                var humanTextValue = string.IsNullOrWhiteSpace(value) ? "(blank)" : WebUtility.HtmlEncode(value);

                var humanFieldName = WebUtility.HtmlEncode(property.dataObject.Name.Humanize(LetterCasing.Title));

                htmlBuilder.AppendLine($"<span class=\"{property.taggedProperty.Value.Tag}-{labelClass}fieldname\">{humanFieldName}</span>" +
                                       $"<span class=\"{property.taggedProperty.Value.Tag}-{labelClass}fieldvalue\">{humanTextValue}</span>");
            }

            return htmlBuilder;
        }

        /// <summary>
        /// Pick off any field values untagged
        /// </summary>
        internal static StringBuilder AppendContentAreaUntaggedProperties(this StringBuilder htmlBuilder, JObject jsonObject, IDictionary<string, PropertyTagAttribute> propertyTagAttributes)
        {
            // Holds only names whose attribute is null; a name with a non-null tag never appears
            // here.
            var untaggedProperties = propertyTagAttributes.Where(prop => prop.Value == null).Select(prop => prop.Key);

            // Walks the JSON in its own property order, not dictionary order, and skips names that
            // are not in the dictionary.
            foreach (var untaggedProperty in jsonObject.Properties().Where(p => untaggedProperties.Contains(p.Name)))
            {
                var value = untaggedProperty.Value?.ToString();

                var labelClass = string.IsNullOrWhiteSpace(value) ? "empty-" : string.Empty;

                var humanTextValue = string.IsNullOrWhiteSpace(value) ? "(blank)" : WebUtility.HtmlEncode(value);

                // Any casing of "id" prints as "ID" instead of the humanized "Id".
                var humanFieldName = untaggedProperty.Name.ToLower() == "id" ? "ID" : WebUtility.HtmlEncode(untaggedProperty.Name.Humanize(LetterCasing.Title));

                // With no tag, the classes are just "fieldname" and "fieldvalue", or their
                // "empty-" forms.
                htmlBuilder.AppendLine($"<span class=\"{labelClass}fieldname\">{humanFieldName}</span>" +
                                       $"<span class=\"{labelClass}fieldvalue\">{humanTextValue}</span>");
            }

            return htmlBuilder;
        }

        /// <summary>
        /// headerTagPropertyName should equal the prefix given to AppendHeaderArea so each tagged
        /// property lands in exactly one area.
        /// </summary>
        internal static StringBuilder AppendContentAreaTaggedProperties(this StringBuilder htmlBuilder,
            JObject jsonObject, IDictionary<string, PropertyTagAttribute> propertyTagAttributes,
            string headerTagPropertyName = "header")
        {
            // These filters complement the header and ID selections; a property whose tag is an
            // empty string is rendered by no method, since it is neither null nor a non-empty tag.
            var contentProperties = propertyTagAttributes.Join(jsonObject.Properties(),
                taggedProperty => taggedProperty.Key, // outer
                dataObject => dataObject.Name, // inner
                (taggedProperty, dataObject) => new { taggedProperty, dataObject })
                .Where(p => !string.IsNullOrEmpty(p.taggedProperty.Value?.Tag)
                                                                && !p.taggedProperty.Value.Tag.StartsWith(headerTagPropertyName)
                                                                && p.taggedProperty.Value.Tag.ToLower() != "id")
                .Select(p => new { p.taggedProperty, p.dataObject });

            foreach (var property in contentProperties)
            {
                var value = property.dataObject.Value?.ToString();

                var labelClass = string.IsNullOrWhiteSpace(value) ? "empty-" : string.Empty;

                var humanTextValue = string.IsNullOrWhiteSpace(value) ? "(blank)" : WebUtility.HtmlEncode(value);

                var humanFieldName = WebUtility.HtmlEncode(property.dataObject.Name.Humanize(LetterCasing.Title));

                htmlBuilder.AppendLine($"<span class=\"{property.taggedProperty.Value.Tag}-{labelClass}fieldname\">{humanFieldName}</span>" +
                                       $"<span class=\"{property.taggedProperty.Value.Tag}-{labelClass}fieldvalue\">{humanTextValue}</span>");
            }

            return htmlBuilder;
        }
    }
}
