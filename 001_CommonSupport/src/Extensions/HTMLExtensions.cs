namespace Common.Support.Extensions
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using Builders;
    using Support.Attributes;
    using Newtonsoft.Json.Linq;

    public static class HTMLExtensions
    {
        /// <summary>
        /// Renders the model as a card in the given layout; its properties are sorted into the
        /// card's areas by their PropertyTagAttribute tags.
        /// </summary>
        public static string ToHTMLCard(this object model, string cardName, HTMLLayout layout, string headerTagPropertyName = "header")
        {
            var jsonObject = JObject.FromObject(model);

            // An untagged property maps to null, which is how the layout reads it as untagged.
            var propertyTagAttributes = model.GetType().GetProperties()
                .ToDictionary(p => p.Name, p => p.GetCustomAttribute<PropertyTagAttribute>());

            switch (layout)
            {
                case HTMLLayout.BasicLayout1:
                    return new StringBuilder().AppendLine("<span class=\"formatted-object\">")
                        .AppendHeaderArea(jsonObject, propertyTagAttributes, cardName, headerTagPropertyName)
                        .AppendContentAreaIDProperties(jsonObject, propertyTagAttributes)
                        .AppendContentAreaUntaggedProperties(jsonObject, propertyTagAttributes)
                        .AppendContentAreaTaggedProperties(jsonObject, propertyTagAttributes, headerTagPropertyName)
                        .AppendLine("</span>")
                        .ToString();
                default:
                    throw new ArgumentOutOfRangeException(nameof(layout));
            }
        }
    }
}
