/*
 * Wraps an Enum value as a ValueBase with kind tag 20 and converts other ValueBase kinds into the
 * wrapped enum's type. The target type always comes from the wrapped value, so AssignFrom and
 * SetValue need it set first. The Enum constructor sets it, but the parameterless constructor
 * leaves it null.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class EnumWrapper : ValueBase
{
    private Enum enumValue;

    public EnumWrapper() : base(20)
    {
    }

    public EnumWrapper(Enum value) : this()
    {
        // A null argument falls back to EnumDefault.Value, so the wrapper holds a non-null enum.
        enumValue = value ?? (Enum)EnumDefault.Value;
    }

    public Enum GetEnum()
    {
        return enumValue;
    }

    public void SetEnum(Enum value)
    {
        // Null is rejected, but any Enum type is accepted, even one other than the current type.
        if (value == null)
        {
            throw new ArgumentException();
        }

        enumValue = value;
    }

    [SpecialName]
    public override object GetValue()
    {
        return GetEnum();
    }

    [SpecialName]
    public override void SetValue(object value)
    {
        // Parses value.ToString() as a name or number of the current enum type; Enum.Parse throws
        // for a name that type does not define.
        SetEnum((Enum)Enum.Parse(GetEnum().GetType(), value.ToString()));
    }

    /// <summary>
    /// Copies the field transferred through SetValueType/GetValueType, then converts the source value according to
    /// its kind tag. An unknown kind throws.
    /// </summary>
    public override ValueBase AssignFrom(ValueBase value)
    {
        SetValueType(value.GetValueType());
        int kind = value.GetKind();
        switch (kind)
        {
            case 20:
                Type enumType = enumValue.GetType();
                Enum other = ((EnumWrapper)(object)value).GetEnum();
                // The same enum type is stored as it is; another enum type is converted by numeric
                // value, so a member worth 2 becomes whatever 2 means in the target type.
                if (other.GetType() == enumType)
                {
                    SetEnum(other);
                }
                else
                {
                    SetEnum((Enum)Enum.ToObject(enumType, other));
                }

                break;
            // Each numeric kind reads its box's value and turns it into the current enum type with
            // Enum.ToObject.
            case 13:
                SetEnum((Enum)(object)Enum.ToObject(enumValue.GetType(), ((SingleBox)(object)value).eyt()));
                break;
            case 2:
                SetEnum((Enum)(object)Enum.ToObject(enumValue.GetType(), ((BooleanBox)(object)value).ezy()));
                break;
            case 12:
                SetEnum((Enum)(object)Enum.ToObject(enumValue.GetType(), ((UInt64Box)(object)value).est()));
                break;
            case 0:
                SetEnum((Enum)(object)Enum.ToObject(enumValue.GetType(), ((ByteBox)(object)value).dkh()));
                break;
            case 25:
                SetEnum((Enum)(object)Enum.ToObject(enumValue.GetType(), ((Int64Box)(object)value).ery()));
                break;
            case 15:
                SetEnum((Enum)(object)Enum.ToObject(enumValue.GetType(), ((Int16Box)(object)value).eyc()));
                break;
            case 16:
                SetEnum((Enum)(object)Enum.ToObject(enumValue.GetType(), ((UInt16Box)(object)value).etc()));
                break;
            case 18:
                SetEnum((Enum)(object)Enum.ToObject(enumValue.GetType(), ((StringBox)(object)value).esw()));
                break;
            case 9:
                SetEnum((Enum)(object)Enum.ToObject(enumValue.GetType(), ((Int32Box)(object)value).GetNumber()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    public override ValueBase Clone()
    {
        // The copy shares the boxed enum, which is immutable, and keeps the same value type.
        EnumWrapper copy = new EnumWrapper(enumValue);
        copy.SetValueType(GetValueType());
        return copy;
    }

    private enum EnumDefault
    {
        Value
    }
}
