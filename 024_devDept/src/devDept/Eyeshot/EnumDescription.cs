using System;
using System.ComponentModel;
using System.Reflection;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Reads the <see cref="DescriptionAttribute"/> texts of enum members, and finds members back from them.
    /// A member without the attribute is described by its own name.
    /// </summary>
    internal static class EnumDescription
    {
        /// <summary>
        /// Gets the description of <paramref name="value"/>.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            return GetDescription(value.GetType(), value.ToString());
        }

        /// <summary>
        /// Gets the description of the member of <paramref name="enumType"/> named <paramref name="name"/>;
        /// the name itself when no such member carries a description.
        /// </summary>
        public static string GetDescription(Type enumType, string name)
        {
            FieldInfo field = enumType.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null)
                return name;

            DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute != null ? attribute.Description : name;
        }

        /// <summary>
        /// Gets the member of <paramref name="enumType"/> whose description (or name) is <paramref name="description"/>.
        /// </summary>
        public static object GetValue(Type enumType, string description)
        {
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (GetDescription(enumType, field.Name) == description)
                    return field.GetValue(null);
            }

            return Enum.Parse(enumType, description);
        }
    }
}
