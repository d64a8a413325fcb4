namespace Common.Support.Attributes
{
    using System;

    /// <summary>
    /// When attached to a model's property it will create a predefined tag, for example
    /// via htmlHelper to sort a field to a header.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyTagAttribute : Attribute
    {
        /// <summary>
        /// A null or empty tag leaves a property out of every tagged section of the card layout.
        /// </summary>
        public readonly string Tag;

        public PropertyTagAttribute(string tag)
        {
            Tag = tag;
        }
    }
}
