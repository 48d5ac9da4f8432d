// Stand-in for EAS.Data: the concurrency error of the EAS ORM and its enum helper.
using System;
using System.ComponentModel;

namespace EAS.Data
{
    /// <summary>Thrown when an update or delete by key finds no row.</summary>
    public class DataConcurrencyException : Exception
    {
        public DataConcurrencyException(string message) : base(message) { }
    }

    public static class EnumItem
    {
        /// <summary>The [Description] of an enum value, else its name.</summary>
        public static string GetEnumDescription(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field == null) return value.ToString();
            var d = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return d == null ? value.ToString() : d.Description;
        }
    }
}
