/*
 * Lets designers and property grids edit ControlState values. Strings, bools and TriBoolValue
 * members convert into a new ControlState. A ControlState converts back to a string, a bool, a
 * TriBoolValue, or an InstanceDescriptor that rebuilds it through its TriBoolValue constructor.
 * The standard values make the editor offer exactly Default, Yes and No.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ZaltaVex.Licensing.v5;

internal sealed class TriBoolConverter : TypeConverter {
	public TriBoolConverter()
	{
	}

	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
		if (sourceType == typeof(string) || sourceType == typeof(bool) || sourceType == typeof(TriBoolValue)) {
			return true;
		}
		return base.CanConvertFrom(context, sourceType);
	}

	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
		if (destinationType == typeof(string) || destinationType == typeof(bool) || destinationType == typeof(TriBoolValue) || destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
			return true;
		}
		return base.CanConvertTo(context, destinationType);
	}

	public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
		string strValue = value as string;
		if (strValue != null) {
			// Parsing ignores case, so "yes" and "YES" both match; a name that is not a
			// TriBoolValue member makes Enum.Parse throw.
			return new ControlState((TriBoolValue)Enum.Parse(typeof(TriBoolValue), strValue, true));
		}
		if (value is bool) {
			return new ControlState((bool)value);
		}
		if (value is TriBoolValue) {
			return new ControlState((TriBoolValue)value);
		}
		return base.ConvertFrom(context, culture, value);
	}

	public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
		if (destinationType == null) {
			throw new ArgumentNullException(StringResolver.Lookup(966180447));
		}
		if (destinationType == typeof(string)) {
			if (value == null) {
				return null;
			}
			// Only the string branch checks for null; a value of another type fails the cast here
			// and in each branch below.
			ControlState val1 = (ControlState)value;
			return val1.ToString(null, culture);
		}
		if (destinationType == typeof(bool)) {
			ControlState val2 = (ControlState)value;
			// Relies on a conversion to bool declared on ControlState.
			return (bool)val2;
		}
		if (destinationType == typeof(TriBoolValue)) {
			ControlState val3 = (ControlState)value;
			return val3.GetValue();
		}
		if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
			ControlState val4 = (ControlState)value;
			object[] arguments = new object[] { val4.GetValue() };
			Type[] types = new Type[] { typeof(TriBoolValue) };
			// Code serialization reads this descriptor to emit a call to the
			// ControlState(TriBoolValue) constructor with the stored value, so that constructor
			// must stay public for GetConstructor to find it.
			return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(ControlState).GetConstructor(types), arguments);
		}
		return base.ConvertTo(context, culture, value, destinationType);
	}

	public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
		return true;
	}

	public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
		// Exclusive means the editor accepts only the listed values, not free text.
		return true;
	}

	public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
		return new System.ComponentModel.TypeConverter.StandardValuesCollection(new ControlState[] { new ControlState(TriBoolValue.Default), new ControlState(TriBoolValue.Yes), new ControlState(TriBoolValue.No) });
	}
}
