using System;
using System.ComponentModel;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// The [Description] text of an enum member, or its name when it has none.
    /// </summary>
    public static class EnumService
    {
        public static string GetDescription(Enum value)
        {
            // An enum's other names for a value (aliases) carry no description of their own.
            foreach (var field in value.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if (!Equals(field.GetValue(null), value))
                {
                    continue;
                }
                var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0)
                {
                    return attributes[0].Description;
                }
            }
            return value.ToString();
        }

        public static string GetEnumDesc(this Enum value)
        {
            return GetDescription(value);
        }
    }
}
