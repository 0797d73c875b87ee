/*
 * Type converter that turns a LicenseTriBool to and from a string, a bool or a TriBoolValue, and
 * into an InstanceDescriptor for code generation. The CanConvert methods list the same types the
 * Convert methods handle. Anything else falls through to the base TypeConverter, which throws for
 * unsupported conversions. The standard-values overrides give property grids a closed choice of
 * Default, Yes and No.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using ZaltaVex.Licensing.v5;

internal sealed class LicenseTriBoolConverter :
    TypeConverter
{
    #region overrides

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        if (sourceType == typeof(string) || sourceType == typeof(bool) || sourceType == typeof(TriBoolValue))
            return true;
        return base.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        if (destinationType == typeof(string) || destinationType == typeof(bool) ||
            destinationType == typeof(TriBoolValue) || destinationType == typeof(InstanceDescriptor))
            return true;
        return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        // Strings are parsed case-insensitively against TriBoolValue names, so "yes" and "YES"
        // both work; an unknown name makes Enum.Parse throw ArgumentException.
        string tristate = value as string; if (tristate != null) return new LicenseTriBool((TriBoolValue) Enum.Parse(typeof(TriBoolValue), tristate, true));
        if (value is bool) return new LicenseTriBool((bool) value);
        if (value is TriBoolValue) return new LicenseTriBool((TriBoolValue) value);
        return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == null)
            throw new ArgumentNullException(StringLookup.GetString(1159737816));
        if (destinationType == typeof(string))
        {
            // Only this branch checks for null; a null value becomes a null string.
            if (value == null)
                return null;
            LicenseTriBool
                tristate = (LicenseTriBool) value;
            // Passes a null format string together with the caller's culture.
            return tristate.ToString(null, culture);
        }
        if (destinationType == typeof(bool))
            return (bool) (LicenseTriBool) value;
        if (destinationType == typeof(TriBoolValue))
        {
            LicenseTriBool
                tristate = (LicenseTriBool) value;
            return tristate.GetValue();
        }
        if (destinationType == typeof(InstanceDescriptor))
        {
            LicenseTriBool
                tristate = (LicenseTriBool) value;
            // Describes the value as a call to the constructor taking one TriBoolValue, so
            // serializers can rebuild it from GetValue's result; if that constructor did not
            // exist, GetConstructor would return null.
            return new InstanceDescriptor(typeof(LicenseTriBool).GetConstructor(new[] {typeof(TriBoolValue)}),
                new object[] {tristate.GetValue()});
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
        // Exclusive means only the listed values are offered, not free text.
        return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        // Each call builds new instances of the three values.
        return
            new StandardValuesCollection(
                new[] {new LicenseTriBool(TriBoolValue.Default), new LicenseTriBool(TriBoolValue.Yes), new LicenseTriBool(TriBoolValue.No)});
    }
    #endregion
}
