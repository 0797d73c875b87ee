using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace devDept.Eyeshot.Converters
{
    /// <summary>
    /// Enum converter that shows descriptions from EnumDescription instead of raw member names.
    /// </summary>
    public class EnumDescriptionConverter : EnumConverter
    {
        /// <summary>
        /// The enum type used for every description lookup.
        /// </summary>
        protected Type myType;

        public EnumDescriptionConverter(Type type) : base(type) {
            myType = type;
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value is Enum)
            {
                // An Enum value converted to string yields its description, not its member name.
                if (destinationType == typeof(String))
                    return EnumDescription.GetDescription((Enum)value);

                else if (destinationType == typeof(Enum[]))
                    return new Enum[] { (Enum)value };
            }
            else if (value is String && destinationType == typeof(String))
            {
                // A string input is treated as a name of myType and mapped to its description.
                return EnumDescription.GetDescription(myType, (String)value);
            }

            // Code of the inherited function from TypeConverter here
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // string value - use EnumDescription.GetValue()            
            if (value is string) 
            {
                // Text is mapped back to an enum value of myType through EnumDescription.GetValue.
                return EnumDescription.GetValue(myType, (string)value);
            }
            else if (value is Enum) // enum value use - EnumDescription.GetDescription((Enum)value)
            {
                return EnumDescription.GetDescription((Enum)value);
            }

            // Code of the inherited function from TypeConverter here
            return base.ConvertFrom(context, culture, value);
        }


        /// <summary>
        /// Lists public static member names of myType, which for an enum are its member names, not
        /// their descriptions.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Get the names of the values of the enum type
            MemberInfo[] values = myType.GetMembers(BindingFlags.Public | BindingFlags.Static);
            List<String> collection = new List<string>();

            // add the names into an array, then add them the list of legal values.

            foreach (MemberInfo temp in values)
            {
                collection.Add(temp.Name);
            }

            return new StandardValuesCollection(collection);
        }
    }
}
