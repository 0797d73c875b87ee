/*
 * Lets property grids show enum values through the descriptions supplied by EnumDescription and
 * parse those descriptions back, for the enum type given to the constructor.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// Represents a type converter based on EnumDescription class.
	/// </summary>
	public class EnumDescriptionConverter : EnumConverter
	{
		protected Type myType;

		public EnumDescriptionConverter(Type type) : base(type)
		{
			myType = type;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// An enum becomes its description for a string target, or a one-element Enum array for
			// an Enum[] target.
			if (value is Enum)
			{
				if (destinationType == typeof(string))
					return EnumDescription.GetDescription((Enum)value);

				if (destinationType == typeof(Enum[]))
					return new Enum[] { (Enum)value };
			}

			if (value is string && destinationType == typeof(string))
				return EnumDescription.GetDescription(myType, (string)value);

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// A string is resolved to a value through EnumDescription.GetValue. An Enum input yields
		/// its description instead of a value.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
				return EnumDescription.GetValue(myType, (string)value);

			if (value is Enum)
				return EnumDescription.GetDescription((Enum)value);

			return base.ConvertFrom(context, culture, value);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// For an enum type the public static members are its fields, so the standard values
			// are the member names as strings, not enum values.
			MemberInfo[] mis = myType.GetMembers(BindingFlags.Public | BindingFlags.Static);
			List<string> names = new List<string>();
			foreach (MemberInfo mi in mis)
			{
				names.Add(mi.Name);
			}
			return new StandardValuesCollection(names);
		}
	}
}
