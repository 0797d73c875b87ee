using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Collections.Generic;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Represents a type converter for standard enums. Make use of enum attribute to add descriptions to enums.
    /// </summary>
    public class EnumDescriptionConverter : EnumConverter
    {
        #region Fields
        /// <summary>
        /// Holds the enum type that descriptions are looked up against.
        /// </summary>
        protected Type myType;
        #endregion

        #region Constructors
        public EnumDescriptionConverter(Type type) : base(type) { myType = type; }
        #endregion

        #region Methods
        /// <summary>
        /// Converts the enum to the specified type.
        /// </summary>
        /// <param name="destinationType">The type to convert object to.</param>
        /// <returns>An object of specified type with the same state as the enum parameter.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // An enum value becomes its description for string output, or a one-element array for
            // Enum[].
            if (value is Enum)
            {
                if (destinationType == typeof(string)) 
                    return EnumDescription.GetDescription((Enum)value); 
                if (destinationType == typeof(Enum[])) 
                    return new Enum[] { (Enum)value };
            }
            // A string input is treated as a member name and converted to its description.
            if (value is string && destinationType == typeof(string))
                return EnumDescription.GetDescription(myType, (string)value);

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
		/// Converts the given object to the type of this converter.
		/// </summary>    
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Strings are parsed as descriptions back into enum values; an Enum input returns its
			// description, not a value.
			if (value is string) 
				return EnumDescription.GetValue(myType, (string)value);
            if (value is Enum) 
				return EnumDescription.GetDescription((Enum)value);
				
			return base.ConvertFrom(context, culture, value);
		} 

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            System.Reflection.MemberInfo[] members;
            // Public static members of an enum are its named values, so the list holds member
            // names, not descriptions.
            members = myType.GetMembers(BindingFlags.Public | BindingFlags.Static);
            var l = new List<string>();
            foreach (var item in members)
                l.Add(item.Name);
            return new StandardValuesCollection(l);
        }
        #endregion
    }
}
