/*
 * Base class for the typed value wrappers. Each subclass passes a fixed kind number to this
 * constructor, and callers branch on GetKind, as Int32Box.AssignFrom does. Wrap turns any object
 * and an optional Type into a wrapper: an existing ValueBase is returned unchanged; otherwise the
 * type is normalized by TypeResolver2.fgo and classified by fgs, and the matching subclass is
 * created and loaded through SetValue.
 */
using System;

internal abstract class ValueBase
{
    private readonly int kind;

    /// <summary>
    /// Optional Type recorded alongside the value; subclasses copy it in Clone and AssignFrom.
    /// </summary>
    private Type valueType;

    protected ValueBase(int discriminator)
    {
        kind = discriminator;
    }

    public abstract object GetValue();

    public abstract void SetValue(object p0);

    public int GetKind()
    {
        return kind;
    }

    public Type GetValueType()
    {
        return valueType;
    }

    public void SetValueType(Type type)
    {
        valueType = type;
    }

    public static ValueBase Wrap(object value, Type type)
    {
        if (value is ValueBase result)
        {
            return result;
        }
        // Without a type, the value's runtime type is used; a null value with no type yields an
        // empty ObjectBox.
        if (type == null)
        {
            if (value != null)
            {
                type = value.GetType();
            }
            else
            {
                return new ObjectBox();
            }
        }
        type = TypeResolver2.fgo(type);
        int num = TypeResolver2.fgs(type);
        // Each case creates the wrapper for one code returned by fgs; any code not listed falls
        // back to ObjectBox.
        switch (num)
        {
            case 10:
                result = new StringValue();
                break;
            case 8:
                result = new UInt64Value();
                break;
            case 22:
                result = new Int64Value();
                break;
            case 15:
                result = new ByteValue();
                break;
            case 6:
                result = new DecimalValue();
                break;
            case 14:
                result = new CharValue();
                break;
            case 3:
                result = new BooleanValue();
                break;
            case 16:
                result = new SByteValue();
                break;
            case 13:
                result = new UInt32Value();
                break;
            case 1:
                result = new Int32Box();
                break;
            case 26:
                result = new SingleValue();
                break;
            case 12:
                result = new Int16Value();
                break;
            case 17:
                result = new UInt16Value();
                break;
            case 0:
                result = new IntPtrValue();
                break;
            case 20:
                result = new UIntPtrValue();
                break;
            case 7:
                result = new ObjectBox();
                // The value's own runtime type is recorded unless it is TypeResolver2.fgg.
                if (value != null && (object)value.GetType() != (object)TypeResolver2.fgg)
                {
                    result.SetValueType(value.GetType());
                }
                break;
            case 9:
                result = new GuidValue();
                break;
            // Returns early because EnumValue takes its value in the constructor rather than
            // through SetValue. A null value becomes the enum's zero value, except for enums
            // nested in an open generic type, which are parsed from a looked-up string; otherwise
            // Enum.ToObject converts value.
            case 19:
                {
                    Enum value2;
                    if (value == null)
                    {
                        if (type.IsNested && type.DeclaringType.ContainsGenericParameters)
                        {
                            value2 = (Enum)Enum.Parse(type, StringLookup.GetString(1159767917));
                        }
                        else
                        {
                            value2 = (Enum)Activator.CreateInstance(type);
                        }
                    }
                    else
                    {
                        value2 = (Enum)Enum.ToObject(type, value);
                    }
                    result = new EnumValue(value2);
                    return result;
                }
            case 5:
                result = new ObjectBox();
                // For this code the normalized type itself is recorded on the ObjectBox.
                result.SetValueType(type);
                break;
            // Also returns early. A null value becomes a default instance of type unless type is
            // TypeResolver2.fgk; a value of another type goes through Convert.ChangeType, and the
            // original value is kept if that conversion throws.
            case 25:
                {
                    if (value == null)
                    {
                        if ((object)type != (object)TypeResolver2.fgk)
                        {
                            value = Activator.CreateInstance(type);
                        }
                    }
                    else if ((object)value.GetType() != (object)type)
                    {
                        try
                        {
                            value = System.Convert.ChangeType(value, type);
                        }
                        catch
                        {
                        }
                    }
                    result = new ConvertedValue(value);
                    return result;
                }
            default:
                result = new ObjectBox();
                break;
        }
        // A null value leaves the new wrapper in its default state.
        if (value != null)
        {
            result.SetValue(value);
        }
        return result;
    }

    public abstract ValueBase AssignFrom(ValueBase p0);

    public abstract ValueBase Clone();
}
