/*
 * Part of a stack-based interpreter that runs a custom encoded instruction stream over a stack of
 * VariantValue objects. DispatchNextOpcode reads a 4-byte opcode key and finds a CacheEntry in
 * opcodeHandlers. CreateStackValue decodes that entry's operand by its flags byte, and the static
 * handler then receives the interpreter and that operand. Every decoding step advances
 * CurrentTarget by the bytes it consumed, and branch handlers only record pendingBranchTarget
 * instead of jumping. Arithmetic and conversion helpers switch on integer type codes, widen mixed
 * Int32/Long pairs, and unwrap enums by their underlying type. CreateInvokeStub emits
 * DynamicMethod stubs that call reflected methods from an object array, and
 * ReadSignatureDescriptor parses the member descriptors used to find them.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.IO;

internal sealed partial class IlInterpreter
{
    /// <summary>
    /// Handler for storing into an array. Stack order is array, then index, then value, so they are
    /// popped in reverse. Element types short, ushort and char are stored through a typed array
    /// cast. Enums and every other element type are handed to StoreTypedElement.
    /// </summary>
    private static void StoreArrayElement(IlInterpreter a, VariantValue b)
    {
        // The value is on top, then the index, which is read as a 64-bit integer so it can index
        // the array directly.
        var g = a.PopValue().GetValue();
        long h = a.PopInt64();
        // A non-array object makes this cast throw InvalidCastException; a null array reference
        // fails on the GetType call that follows.
        var c = (Array)a.PopValue().GetValue();
        Type d = c.GetType().GetElementType();
        if (d == typeof(short))
        {
            // The raw value is first coerced to the element type through FromObject, because
            // unboxing a boxed int straight to short would throw InvalidCastException.
            VariantValue f = VariantValue.FromObject(g, typeof(short));
            ((short[])c)[h] = (short)f.GetValue();
        }
        else if (d == typeof(ushort))
        {
            VariantValue i = VariantValue.FromObject(g, typeof(ushort));
            ((ushort[])c)[h] = (ushort)i.GetValue();
        }
        else if (d == typeof(char))
        {
            VariantValue j = VariantValue.FromObject(g, typeof(char));
            ((char[])c)[h] = (char)j.GetValue();
        }
        else if (d.IsEnum)
        {
            // For enum arrays the enum type itself is passed, so the stored element keeps its enum
            // type.
            a.StoreTypedElement(d, g, h, c);
        }
        else
        {
            a.StoreTypedElement(typeof(short), g, h, c);
        }
    }

    /// <summary>
    /// Fixed-operand handler: the decoded operand b is ignored and the constant 2 is passed to
    /// ExecuteLoadLocalIndex.
    /// </summary>
    private static void PushNativeTwo(IlInterpreter a, VariantValue b)
    {
        a.ExecuteLoadLocalIndex(2);
    }

    /// <summary>
    /// True only when the method is virtual and the type declaring the running method body is a
    /// strict subclass of the method's declaring type. IsSubclassOf is false when both types are
    /// the same, so a method on the body's own type gives false.
    /// </summary>
    private bool IsVirtualOverridden(MethodBase a)
    {
        if (!a.IsVirtual)
        {
            return false;
        }

        // The declaring type comes from the method body's own token, resolved with the second flag
        // set to true.
        if (ResolveType(MethodBody.GetDeclaringTypeToken(), true).IsSubclassOf(a.DeclaringType))
        {
            return true;
        }

        return false;
    }

    private void EvaluateComparison(bool a)
    {
        // The right operand is on top and is popped first; ShiftRight receives (left, right,
        // flag).
        var c = PopValue();
        var d = PopValue();
        this.PushValue(this.ShiftRight(d, c, a));
    }

    private static void PushNativeZero(IlInterpreter a, VariantValue b)
    {
        a.ExecuteLoadLocalIndex(0);
    }

    /// <summary>
    /// Operand ignored; forwards the constant true to ExecuteConvertToInt16.
    /// </summary>
    private static void PushTrue(IlInterpreter a, VariantValue b)
    {
        a.ExecuteConvertToInt16(true);
    }

    private static void CopyTopValue(IlInterpreter a, VariantValue b)
    {
        // The top value stays in place and a clone of it is pushed above it, leaving two stack
        // slots.
        var c = a.PeekValue();
        a.PushValue(c.Clone());
    }

    /// <summary>
    /// Produces one VariantValue per declared argument slot of the current body, each built from
    /// null and typed by resolving the slot's type token. A body with no arguments yields an empty
    /// array.
    /// </summary>
    private VariantValue[] BuildArgumentValues()
    {
        var d = MethodBody.GetArguments();
        int g = d.Length;
        var h = new VariantValue[g];
        for (int i = 0; i < g; i++)
        {
            ArgumentSlot j = d[i];
            h[i] = VariantValue.FromObject(null, ResolveType(j.GetTypeToken(), false));
        }

        return h;
    }

    private void MarkHalted()
    {
        // Only sets the IsFinished flag; nothing else is changed here.
        IsFinished = true;
    }

    private static void PushInt32Zero(IlInterpreter a, VariantValue b)
    {
        a.PushInt32(0);
    }

    /// <summary>
    /// Operand ignored; forwards typeof(short) to CastToType.
    /// </summary>
    private static void PushDefaultInt16(IlInterpreter a, VariantValue b)
    {
        a.CastToType(typeof(short));
    }

    /// <summary>
    /// Decodes the inline operand selected by the flags byte and advances CurrentTarget by exactly
    /// the bytes read, so CurrentTarget stays in step with the reader. Sizes are: 9 none; 6, 4 and
    /// 7 one byte; 2 and 11 two bytes; 0, 5, 3 and 10 four bytes; 8 and 12 eight bytes. Code 1 is a
    /// counted table of Int32 values. Any other code throws.
    /// </summary>
    private VariantValue CreateStackValue(PrimitiveReader a, byte b)
    {
        switch (b)
        {
            case 9:
                {
                    // Code 9 means the instruction has no operand, so nothing is read and the
                    // handler receives null.
                    return null;
                }
            case 6:
                {
                    // Signed single byte; CurrentTarget moves one byte, matching ReadSByte.
                    CurrentTarget += 1;
                    var s = new SByteValue();
                    s.SetSByte(a.ReadSByte());
                    return s;
                }
            case 0:
            case 5:
                {
                    // Codes 0 and 5 share the same 4-byte signed layout; handlers cast this
                    // operand to Int32Value, for example as a metadata token.
                    CurrentTarget += 4;
                    return new Int32Value(a.ReadInt32());
                }
            case 8:
                {
                    CurrentTarget += 8;
                    return new LongValue(a.ReadInt64());
                }
            case 4:
            case 7:
                {
                    // Codes 4 and 7 are one unsigned byte, which StoreByteValue and
                    // StoreNativeByte read back with GetByte.
                    CurrentTarget += 1;
                    var g = new ByteValue();
                    g.SetByte(a.ReadByte());
                    return g;
                }
            case 2:
            case 11:
                {
                    // Two-byte unsigned index wrapped in ArgumentIndex, later read by
                    // LoadIndirectTarget through GetIndex.
                    CurrentTarget += 2;
                    var x = new ArgumentIndex();
                    x.SetIndex(a.ReadUInt16());
                    return x;
                }
            case 3:
                {
                    CurrentTarget += 4;
                    var fv = new FloatValue();
                    fv.SetValue(a.ReadSingle2());
                    return fv;
                }
            case 12:
                {
                    CurrentTarget += 8;
                    var ff = new DoubleValue();
                    ff.SetDouble(a.ReadDouble2());
                    return ff;
                }
            case 10:
                {
                    // Code 10 is the 4-byte unsigned operand that branch handlers cast to
                    // UnsignedIntegerValue for their target.
                    CurrentTarget += 4;
                    var u = new UnsignedIntegerValue();
                    u.SetValue(a.ReadUInt32());
                    return u;
                }
            case 1:
                {
                    // The count comes first, followed by that many Int32 entries. A negative count
                    // makes the array allocation throw OverflowException.
                    int l = a.ReadInt32();
                    var m = new Int32Value[l];
                    for (int i = 0; i < l; i++)
                    {
                        m[i] = new Int32Value(a.ReadInt32());
                    }

                    // The count field and every entry are 4 bytes each. For example, a table of 3
                    // entries advances CurrentTarget by (3 + 1) * 4 = 16.
                    CurrentTarget += (uint)((l + 1) * 4);
                    var n = new ArrayValue();
                    n.SetElements(m);
                    return n;
                }
            default:
                {
                    throw new Exception(ResourceStrings.GetString(984722577));
                }
        }
    }

    /// <summary>
    /// Pops one value and pushes it as a LongValue. The flag chooses checked casts, which throw
    /// OverflowException when out of range, or unchecked ones. Type codes handled are 12
    /// (Int32Value), 6 (LongValue), 2 (EnumValue), 14 (DoubleValue) and 11 (NativeIntValue2);
    /// anything else throws InvalidOperationException.
    /// </summary>
    private void ConvertToInt64(bool a)
    {
        var c = PopValue();
        int d = c.GetTypeCode();
        long e;
        switch (d)
        {
            case 12:
                {
                    // Widening int to long cannot overflow, so both branches give the same result.
                    if (a) e = checked((long)((Int32Value)c).GetInt32());
                    else e = (long)((Int32Value)c).GetInt32();
                    break;
                }
            case 6:
                {
                    if (a) e = checked((long)((LongValue)c).GetValue3());
                    else e = (long)((LongValue)c).GetValue3();
                    break;
                }
            case 2:
                {
                    // The enum payload goes through Convert.ToUInt64 first, so the checked cast to
                    // long throws for values above long.MaxValue.
                    if (a) e = checked((long)Convert.ToUInt64(((EnumValue)c).GetEnumValue()));
                    else e = (long)Convert.ToUInt64(((EnumValue)c).GetEnumValue());
                    break;
                }
            case 14:
                {
                    // In checked mode NaN or a double outside the long range throws; the unchecked
                    // cast does not throw.
                    if (a) e = checked((long)((DoubleValue)c).GetDouble());
                    else e = (long)((DoubleValue)c).GetDouble();
                    break;
                }
            case 11:
                {
                    if (a) e = checked((long)((NativeIntValue2)c).GetIntPtr());
                    else e = (long)((NativeIntValue2)c).GetIntPtr();
                    break;
                }
            default:
                throw new InvalidOperationException();
        }

        var f = new LongValue();
        f.SetValue(e);
        this.PushValue(f);
    }

    private static void StoreByteValue(IlInterpreter a, VariantValue b)
    {
        // The byte operand decoded for flags 4 or 7 is the index passed to StoreElementAt.
        a.StoreElementAt(((ByteValue)b).GetByte());
    }

    private static Exception CreateFieldAccessException(string a, string b)
    {
        // The message is assembled from resource strings wrapped around the two supplied names and
        // passed through BuildErrorMessage; the exception is returned, not thrown.
        return new FieldAccessException(BuildErrorMessage(ResourceStrings.GetString(984722762) + a + ResourceStrings.GetString(984722790), ResourceStrings.GetString(984722718) + b + ResourceStrings.GetString(984722790)));
    }

    /// <summary>
    /// The Int32 operand is a method token. It is resolved to a MethodBase, which is pushed wrapped
    /// in a MethodHandleValue.
    /// </summary>
    private static void CreateMethodReference(IlInterpreter a, VariantValue b)
    {
        var c = (Int32Value)b;
        var h = a.ResolveMethodBase(c.GetInt32());
        var d = a;
        MethodHandleValue j = new MethodHandleValue();
        j.SetMethod(h);
        d.PushValue(j);
    }

    private static void PushSingleDefault(IlInterpreter a, VariantValue b)
    {
        // Operand ignored; StoreTypedElement is called with typeof(float) as the only argument.
        a.StoreTypedElement(typeof(float));
    }

    private static void PushBoolTrue(IlInterpreter a, VariantValue b)
    {
        a.ConvertToNativeInt2(true);
    }

    private static void StoreNativeByte(IlInterpreter a, VariantValue b)
    {
        // The one-byte operand is the local slot number given to StoreLocal.
        var c = (ByteValue)b;
        a.StoreLocal(c.GetByte());
    }

    private static void EvaluateBitwiseOp(IlInterpreter a, VariantValue b)
    {
        a.EvaluateBitwiseOpChecked(true);
    }

    private static void PushDefaultObject(IlInterpreter a, VariantValue b)
    {
        // Same shape as PushSingleDefault, but passes the object type.
        a.StoreTypedElement(TypeHelpers.ObjectType);
    }

    /// <summary>
    /// Pushes Int32 1 when LessThanValues(left, right) holds and 0 otherwise; right is popped
    /// first.
    /// </summary>
    private static void CompareEqual(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        var d = a.PopValue();
        a.PushValue(new Int32Value(LessThanValues(d, c) ? 1 : 0));
    }

    /// <summary>
    /// The token names a static field. The popped value is coerced to the field's declared type
    /// through FromObject, so a boxed int can be written to a short field, and then it is set with
    /// a null target.
    /// </summary>
    private static void StoreStaticField(IlInterpreter a, VariantValue b)
    {
        int c = ((Int32Value)b).GetInt32();
        FieldInfo d = a.GetFieldByToken(c);
        var f = VariantValue.FromObject(a.PopValue().GetValue(), d.FieldType);
        d.SetValue(null, f.GetValue());
    }

    /// <summary>
    /// Adds two stack values. The flag c selects checked arithmetic and d selects unsigned
    /// arithmetic. Int32+Int32 is handled here. Any pair involving a Long is widened and sent to
    /// AddValues2. Double+Double is added directly. Enum operands are replaced by a Long or Int32
    /// of their underlying value and the method recurses. Any other pair, such as Int32 with
    /// Double, throws InvalidOperationException.
    /// </summary>
    private static VariantValue AddValues(VariantValue a, VariantValue b, bool c, bool d)
    {
        if (a.GetTypeCode() == 12)
        {
            if (b.GetTypeCode() == 12)
            {
                if (!d)
                {
                    // Signed 32-bit path: in checked mode int.MaxValue + 1 throws
                    // OverflowException; unchecked it wraps to int.MinValue.
                    int f = ((Int32Value)a).GetInt32(), g = ((Int32Value)b).GetInt32();

                    int o;
                    if (c) o = checked(f + g);
                    else o = f + g;

                    return new Int32Value(o);
                }
                else
                {
                    // Unsigned path: the bits are reinterpreted, so -1 becomes 4294967295.
                    // Checked, -1 + 1 throws because 4294967295 + 1 exceeds uint; unchecked it
                    // gives 0.
                    uint i = unchecked((uint)((Int32Value)a).GetInt32()), j = unchecked((uint)((Int32Value)b).GetInt32());

                    uint q;
                    if (c) q = checked(i + j);
                    else q = i + j;

                    // The unsigned sum goes back onto the stack as the same 32 bits in an
                    // Int32Value.
                    return new Int32Value(unchecked((int)q));
                }
            }
            else if (b.GetTypeCode() == 6)
            {
                // An Int32 combined with a Long is sign-extended to long before the 64-bit add.
                return AddValues2(new LongValue((long)(((Int32Value)a).GetInt32())), b, c, d);
            }
            else if (b.GetTypeCode() == 2)
            {
                Type t = System.Enum.GetUnderlyingType(b.GetValue().GetType());
                // Enums backed by long or ulong need 64-bit arithmetic; any other underlying type
                // fits an Int32Value.
                if (t == typeof(long) || t == typeof(ulong))
                {
                    return AddValues2(new LongValue((long)(((Int32Value)a).GetInt32())), new LongValue(Convert.ToInt64(b.GetValue())), c, d);
                }

                return AddValues(a, new Int32Value(Convert.ToInt32(b.GetValue())), c, d);
            }
        }

        if (a.GetTypeCode() == 6)
        {
            if (b.GetTypeCode() == 6)
            {
                return AddValues2(a, b, c, d);
            }
            else if (b.GetTypeCode() == 12)
            {
                return AddValues2(a, new LongValue((long)(((Int32Value)b).GetInt32())), c, d);
            }
            else if (b.GetTypeCode() == 2)
            {
                Type t = System.Enum.GetUnderlyingType(b.GetValue().GetType());
                if (t == typeof(long) || t == typeof(ulong))
                {
                    return AddValues2(a, new LongValue(Convert.ToInt64(b.GetValue())), c, d);
                }

                return AddValues2(a, new Int32Value(Convert.ToInt32(b.GetValue())), c, d);
            }
        }

        if (a.GetTypeCode() == 14 && b.GetTypeCode() == 14)
        {
            var y = new DoubleValue();
            y.SetDouble(((DoubleValue)a).GetDouble() + ((DoubleValue)b).GetDouble());
            return y;
        }

        // When the left operand is an enum, it is rewrapped and the call recurses with b
        // unchanged, so a second pass handles b.
        if (a.GetTypeCode() == 2)
        {
            Type t = System.Enum.GetUnderlyingType(a.GetValue().GetType());
            if (t == typeof(long) || t == typeof(ulong))
            {
                return AddValues(new LongValue(Convert.ToInt64(a.GetValue())), b, c, d);
            }

            return AddValues(new Int32Value(Convert.ToInt32(a.GetValue())), b, c, d);
        }

        throw new InvalidOperationException();
    }

    private static void PassThroughValue(IlInterpreter a, VariantValue b)
    {
        a.PushValue(b);
    }

    /// <summary>
    /// Reads a fixed 21-byte record: one byte, one Int32, then four UInt32 fields, in that order.
    /// The read order must match the layout in the stream.
    /// </summary>
    private static RecordLayout ReadMethodBodyHeader(PrimitiveReader a)
    {
        var b = new RecordLayout();
        b.SetLength(a.ReadByte());
        b.SetPosition(a.ReadInt32());
        b.SetSize(a.ReadUInt32());
        b.SetCapacity(a.ReadUInt32());
        b.SetOffset(a.ReadUInt32());
        b.SetChecksum(a.ReadUInt32());
        return b;
    }

    /// <summary>
    /// Both operands must be LongValue, or the casts throw. Signed division throws
    /// DivideByZeroException for a zero divisor. The unsigned path reinterprets both operands, so
    /// -2 / 2 gives 18446744073709551614 / 2 = 9223372036854775807.
    /// </summary>
    private static VariantValue DivideValues(VariantValue a, VariantValue b, bool c)
    {
        if (!c)
        {
            long f = ((LongValue)a).GetValue3(), g = ((LongValue)b).GetValue3();
            return new LongValue(f / g);
        }

        long i = ((LongValue)a).GetValue3();
        ulong j = unchecked((ulong)((LongValue)b).GetValue3());
        return new LongValue(unchecked((long)((ulong)i / j)));
    }

    private static void PushDefaultSByte(IlInterpreter a, VariantValue b)
    {
        a.PushDefaultValue(typeof(sbyte));
    }

    private static void ThrowNotSupported2(IlInterpreter a, VariantValue b)
    {
        // Raises NotSupportedException with a resource message; the operand is ignored.
        throw new System.NotSupportedException(ResourceStrings.GetString(984722243));
    }

    /// <summary>
    /// Pops the instance for an instance field reference. When the instance is a ManagedPointer,
    /// the value it refers to is fetched through ResolveOperandValue. The pointer itself, or null,
    /// is stored in the FieldReferenceValue next to the field and the instance object.
    /// </summary>
    private static void PushFieldReference(IlInterpreter a, VariantValue b)
    {
        int f = ((Int32Value)b).GetInt32();
        FieldInfo g = a.GetFieldByToken(f);
        var k = a.PopValue();
        object l;
        var h = k as ManagedPointer;
        if (h != null)
        {
            l = a.ResolveOperandValue(h).GetValue();
        }
        else
        {
            l = k.GetValue();
        }

        a.PushValue(new FieldReferenceValue(g, l, h));
    }

    /// <summary>
    /// The right operand is popped first. The branch is taken when AreEqual(left, right) is false,
    /// and only then is the pending target set from the UnsignedIntegerValue operand. A branch not
    /// taken leaves pendingBranchTarget as it was.
    /// </summary>
    private static void BranchIfNotEqual(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        if (!AreEqual(a.PopValue(), c))
        {
            uint e = ((UnsignedIntegerValue)b).GetValue2();
            a.SetPendingBranchTarget(e);
        }
    }

    private static bool AlwaysFalse()
    {
        return false;
    }

    private static void BranchIfEqual2(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        // The branch is taken when LessThanValues(left, right) holds.
        if (LessThanValues(a.PopValue(), c))
        {
            uint e = ((UnsignedIntegerValue)b).GetValue2();
            a.SetPendingBranchTarget(e);
        }
    }

    /// <summary>
    /// Resolves the operand token to a type and pops one value. The same value is pushed back when
    /// IsInstanceOfType accepts it; otherwise InvalidCastException is thrown and the stack stays
    /// one value shorter.
    /// </summary>
    private static void CheckCastInstance(IlInterpreter a, VariantValue b)
    {
        int c = ((Int32Value)b).GetInt32();
        Type d = a.ResolveType(c, true);
        var e = a.PopValue();
        if (a.IsInstanceOfType(e, d))
        {
            a.PushValue(e);
            return;
        }

        throw new InvalidCastException();
    }

    private static void SetHaltFlag(IlInterpreter a, VariantValue b)
    {
        a.MarkHalted();
    }

    private void LoadMethodBodyFromStream(Stream a, string b)
    {
        // Loads the body from the start of the stream, at offset 0.
        LoadMethodBody(a, 0, b);
    }

    /// <summary>
    /// Int32 counterpart of ConvertToInt64, using the same type codes and the same checked flag,
    /// and pushing an Int32Value.
    /// </summary>
    private void ConvertToInt32(bool a)
    {
        var c = PopValue();
        int d = c.GetTypeCode();
        int e;
        switch (d)
        {
            case 12:
                {
                    if (a) e = checked((int)((Int32Value)c).GetInt32());
                    else e = (int)((Int32Value)c).GetInt32();
                    break;
                }
            case 6:
                {
                    // Narrowing from long: checked, 4294967296 throws; unchecked it truncates to
                    // 0.
                    if (a) e = checked((int)((LongValue)c).GetValue3());
                    else e = (int)((LongValue)c).GetValue3();
                    break;
                }
            case 2:
                {
                    if (a) e = checked((int)Convert.ToUInt64(((EnumValue)c).GetEnumValue()));
                    else e = (int)Convert.ToUInt64(((EnumValue)c).GetEnumValue());
                    break;
                }
            case 14:
                {
                    if (a) e = checked((int)((DoubleValue)c).GetDouble());
                    else e = (int)((DoubleValue)c).GetDouble();
                    break;
                }
            case 11:
                {
                    // With 4-byte pointers the native value always fits an int, so both branches
                    // use the same explicit conversion.
                    if (IntPtr.Size == 4)
                    {
                        if (a) e = (int)((NativeIntValue2)c).GetIntPtr();
                        else e = (int)((NativeIntValue2)c).GetIntPtr();
                    }
                    else
                    {
                        // With 8-byte pointers the value goes through long first. Checked,
                        // anything outside the int range throws; unchecked it keeps the low 32
                        // bits.
                        if (a) e = checked((int)(long)((NativeIntValue2)c).GetIntPtr());
                        else e = unchecked((int)(long)((NativeIntValue2)c).GetIntPtr());
                    }

                    break;
                }
            default:
                throw new InvalidOperationException();
        }

        var f = new Int32Value();
        f.SetInt32(e);
        this.PushValue(f);
    }

    private static void PushBitwiseNot(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        // Pops one value and pushes the result of ComputeBitwiseNot in its place.
        a.PushValue(a.ComputeBitwiseNot(c));
    }

    /// <summary>
    /// True as soon as any parameter type is by-ref (ref or out); false for a method with no
    /// parameters.
    /// </summary>
    private static bool HasByRefParameter(MethodBase a)
    {
        foreach (var b in a.GetParameters())
        {
            if (b.ParameterType.IsByRef) return true;
        }

        return false;
    }

    private void SetPendingBranchTarget(uint a)
    {
        // Records the target for a branch that was taken; this method changes nothing else.
        pendingBranchTarget = a;
    }

    private static void PushStaticFieldReference(IlInterpreter a, VariantValue b)
    {
        int c = ((Int32Value)b).GetInt32();
        FieldInfo d = a.GetFieldByToken(c);
        // A static field has no instance, so the reference is built with a null object.
        a.PushValue(new FieldReferenceValue(d, null));
    }

    private static void PushInt32Seven(IlInterpreter a, VariantValue b)
    {
        a.PushInt32(7);
    }

    /// <summary>
    /// A leading tag byte selects the descriptor kind: 0 member entry, 1 typed entry, 2 method
    /// signature, 3 integer range, 4 type name. Any other tag throws ArgumentOutOfRangeException.
    /// Every token is read as a fixed Int32 and wrapped in a MemberReference of kind 1. Every count
    /// is 7-bit encoded.
    /// </summary>
    private EntryBase ReadSignatureDescriptor(PrimitiveReader a)
    {
        switch (a.ReadByte())
        {
            case 0:
                {
                    var b = new MemberEntry();
                    b.SetName(a.ReadString());
                    b.SetIsReadOnly(a.ReadBoolean());
                    b.SetIsStatic(a.ReadBoolean());
                    b.SetExtraIndex(a.ReadInt32());
                    b.SetParamIndex(a.ReadInt32());
                    // Read7BitEncodedInt takes one byte for counts up to 127 and two bytes for
                    // counts up to 16383 (for example 200), followed by that many 4-byte tokens.
                    int g = a.Read7BitEncodedInt();
                    var i = new MemberReference[g];
                    for (int e = 0; e < g; e++)
                    {
                        var s = new MemberReference();
                        s.SetKind(1);
                        s.SetToken(a.ReadInt32());
                        i[e] = s;
                    }

                    b.SetParameters(i);
                    return b;
                }
            case 1:
                {
                    var t = new TypedEntry();
                    var v = new MemberReference();
                    v.SetKind(1);
                    v.SetToken(a.ReadInt32());
                    t.SetTarget(v);
                    t.SetName(a.ReadString());
                    t.SetEnabled(a.ReadBoolean());
                    return t;
                }
            case 3:
                {
                    var w = new RangeEntry();
                    w.SetMinValue(a.ReadInt32());
                    w.SetMaxValue(a.ReadInt32());
                    return w;
                }
            case 2:
                {
                    // Fields are read in this exact order: declaring type token, flags byte, name,
                    // return type token, parameter type tokens, then generic argument tokens.
                    // ResolveMethodReference later consumes all of them.
                    var c = new FunctionPointerSignature();
                    var y = new MemberReference();
                    y.SetKind(1);
                    y.SetToken(a.ReadInt32());
                    c.SetDeclaringType(y);
                    c.SetFlags(a.ReadByte());
                    c.SetName(a.ReadString());
                    var r = new MemberReference();
                    r.SetKind(1);
                    r.SetToken(a.ReadInt32());
                    c.SetReturnType(r);
                    int j = a.Read7BitEncodedInt();
                    var l = new MemberReference[j];
                    for (int p = 0; p < j; p++)
                    {
                        var q = new MemberReference();
                        q.SetKind(1);
                        q.SetToken(a.ReadInt32());
                        l[p] = q;
                    }

                    c.SetParameterTypes(l);
                    // The generic argument list is a second 7-bit count followed by its tokens; a
                    // count of 0 gives an empty array, not null.
                    int n = a.Read7BitEncodedInt();
                    var o = new MemberReference[n];
                    for (int m = 0; m < n; m++)
                    {
                        var k = new MemberReference();
                        k.SetKind(1);
                        k.SetToken(a.ReadInt32());
                        o[m] = k;
                    }

                    c.SetGenericArguments(o);
                    return c;
                }
            case 4:
                {
                    var z = new NamedTypeSignature();
                    z.SetTypeName(a.ReadString());
                    return z;
                }
            default:
                {
                    throw new ArgumentOutOfRangeException();
                }
        }
    }

    private static void PushNativeOne(IlInterpreter a, VariantValue b)
    {
        a.ExecuteLoadLocalIndex(1);
    }

    /// <summary>
    /// Pops one value and pushes the result of NegateValue on it.
    /// </summary>
    private static void LoadIndirectValue(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        a.PushValue(a.NegateValue(c));
    }

    /// <summary>
    /// Emits the shortest ldc.i4 form for a constant. Values -1 through 8 have dedicated opcodes,
    /// -128 through 127 use ldc.i4.s with a one-byte operand, and anything else uses the 4-byte
    /// ldc.i4. For example, 100 emits ldc.i4.s and 200 emits ldc.i4.
    /// </summary>
    private static void EmitLoadInt32Constant(ILGenerator a, int b)
    {
        switch (b)
        {
            case -1:
                {
                    a.Emit(OpCodes.Ldc_I4_M1);
                    return;
                }
            case 0:
                {
                    a.Emit(OpCodes.Ldc_I4_0);
                    return;
                }
            case 1:
                {
                    a.Emit(OpCodes.Ldc_I4_1);
                    return;
                }
            case 2:
                {
                    a.Emit(OpCodes.Ldc_I4_2);
                    return;
                }
            case 3:
                {
                    a.Emit(OpCodes.Ldc_I4_3);
                    return;
                }
            case 4:
                {
                    a.Emit(OpCodes.Ldc_I4_4);
                    return;
                }
            case 5:
                {
                    a.Emit(OpCodes.Ldc_I4_5);
                    return;
                }
            case 6:
                {
                    a.Emit(OpCodes.Ldc_I4_6);
                    return;
                }
            case 7:
                {
                    a.Emit(OpCodes.Ldc_I4_7);
                    return;
                }
            case 8:
                {
                    a.Emit(OpCodes.Ldc_I4_8);
                    return;
                }
            default:
                {
                    // The bounds -129 and 128 are exclusive, so this is exactly the sbyte range,
                    // and the cast below cannot lose bits.
                    if ((b > -129) && (b < 128))
                    {
                        a.Emit(OpCodes.Ldc_I4_S, (sbyte)b);
                        return;
                    }

                    a.Emit(OpCodes.Ldc_I4, b);
                    return;
                }
        }
    }

    private static void BranchIfRelationHolds(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        // The branch is taken when IsGreaterThan2(left, right) holds; the right operand was popped
        // first.
        if (IsGreaterThan2(a.PopValue(), c))
        {
            uint e = ((UnsignedIntegerValue)b).GetValue2();
            a.SetPendingBranchTarget(e);
        }
    }

    private static void PushInt32Three(IlInterpreter a, VariantValue b)
    {
        a.PushInt32(3);
    }

    /// <summary>
    /// Emits a stub with the shape (object target, object[] args) returning object. It unboxes or
    /// casts each argument into a typed local, loads the target and the locals, makes the call or
    /// newobj, and boxes the result, giving null for void. When a parameter is by-ref, the call
    /// sits in a try/finally that copies the locals back into args, so ref and out results reach
    /// the caller even if the call throws.
    /// </summary>
    private static CachedInvoker CreateInvokeStub(MethodBase a, bool b)
    {
        // Attaching the method to this module with skipVisibility set to true lets the stub call
        // non-public members.
        var e = new System.Reflection.Emit.DynamicMethod(string.Empty, TypeHelpers.ObjectType, new Type[] { TypeHelpers.ObjectType, argumentsArrayType }, typeof(IlInterpreter).Module, true);

        ILGenerator f = e.GetILGenerator();
        ParameterInfo[] g = a.GetParameters();
        var d = new Type[g.Length];
        bool n = false;
        for (int p = 0; p < g.Length; p++)
        {
            Type q = g[p].ParameterType;
            if (q.IsByRef)
            {
                n = true;
                // By-ref parameters get a local of their element type; the call receives the
                // local's address instead.
                q = q.GetElementType();
            }

            d[p] = q;
        }

        var k = new LocalBuilder[d.Length];
        if (k.Length != 0)
        {
            // InitLocals is set only when locals exist, so locals start zeroed before the argument
            // copies.
            e.InitLocals = true;
        }

        for (int r = 0; r < d.Length; r++)
        {
            k[r] = f.DeclareLocal(d[r]);
        }

        for (int s = 0; s < d.Length; s++)
        {
            // Each args[s] is loaded through ldarg.1 and ldelem.ref, then unboxed or cast to the
            // parameter type before being stored in its local.
            f.Emit(OpCodes.Ldarg_1);
            EmitLoadInt32Constant(f, s);
            f.Emit(OpCodes.Ldelem_Ref);
            EmitUnboxOrCast(f, d[s]);
            f.Emit(OpCodes.Stloc, k[s]);
        }

        if (n)
        {
            // The try block opens before the target and arguments are loaded, so the finally
            // copy-back covers the whole call.
            f.BeginExceptionBlock();
        }

        // Constructors create their own object through newobj, and static methods need no target,
        // so only instance methods load arg 0.
        if (!a.IsStatic && !a.IsConstructor)
        {
            f.Emit(OpCodes.Ldarg_0);
            Type u = a.DeclaringType;
            if (u.IsValueType)
            {
                // Unbox yields a pointer into the boxed value, so an instance call on a struct
                // works on the boxed copy. Callvirt is turned off because a struct receiver is
                // called directly.
                f.Emit(OpCodes.Unbox, u);
                b = false;
            }
            else
            {
                ApplyCastclass(f, u);
            }
        }

        for (int v = 0; v < d.Length; v++)
        {
            if (g[v].ParameterType.IsByRef)
            {
                f.Emit(OpCodes.Ldloca_S, k[v]);
            }
            else
            {
                f.Emit(OpCodes.Ldloc, k[v]);
            }
        }

        if (a.IsConstructor)
        {
            f.Emit(OpCodes.Newobj, (ConstructorInfo)a);
            BoxIfNeeded(f, a.DeclaringType);
        }
        else
        {
            var h = (MethodInfo)a;
            // The flag selects callvirt for virtual dispatch on reference-type instance methods;
            // static calls always use call.
            if (b && !a.IsStatic)
            {
                f.EmitCall(OpCodes.Callvirt, h, null);
            }
            else
            {
                f.EmitCall(OpCodes.Call, h, null);
            }

            if (h.ReturnType == voidType)
            {
                // Void methods push null so that the stub always returns an object.
                f.Emit(OpCodes.Ldnull);
            }
            else
            {
                BoxIfNeeded(f, h.ReturnType);
            }
        }

        if (n)
        {
            // A value cannot remain on the evaluation stack across the end of a protected block,
            // so the result is parked in a local and reloaded after EndExceptionBlock.
            System.Reflection.Emit.LocalBuilder l = f.DeclareLocal(TypeHelpers.ObjectType);
            f.Emit(OpCodes.Stloc, l);
            f.BeginFinallyBlock();
            for (int w = 0; w < d.Length; w++)
            {
                if (g[w].ParameterType.IsByRef)
                {
                    f.Emit(OpCodes.Ldarg_1);
                    EmitLoadInt32Constant(f, w);
                    f.Emit(OpCodes.Ldloc, k[w]);
                    // Value types and generic parameter types must be boxed before stelem.ref;
                    // reference types are stored as they are.
                    if (k[w].LocalType.IsValueType || TypeHelpers.GetInnermostElementType(k[w].LocalType).IsGenericParameter)
                    {
                        f.Emit(OpCodes.Box, k[w].LocalType);
                    }

                    f.Emit(OpCodes.Stelem_Ref);
                }
            }

            f.EndExceptionBlock();
            f.Emit(OpCodes.Ldloc, l);
        }

        f.Emit(OpCodes.Ret);
        return (CachedInvoker)e.CreateDelegate(typeof(CachedInvoker));
    }

    /// <summary>
    /// Resolves the declaring type and the binding flags, then resolves each generic argument
    /// token; null entries stay null. It then scans the methods of that name and keeps the one with
    /// the highest score from MatchesMethodSignature. A new candidate must score strictly higher,
    /// so the first match wins a tie. If no candidate matches, the method throws.
    /// </summary>
    private MethodBase ResolveMethodReference(FunctionPointerSignature a)
    {
        Type k = this.ResolveType(a.GetDeclaringType().GetToken(), false);
        BindingFlags o = this.GetBindingFlags(a.GetFlags());
        Type[] g = null;
        var i = a.GetGenericArguments();
        if (i != null)
        {
            g = new Type[i.Length];
            for (int j = 0; j < g.Length; j++)
            {
                MemberReference l = i[j];
                if (l != null)
                {
                    g[j] = this.ResolveType(l.GetToken(), true);
                }
            }
        }

        MemberInfo[] p = k.GetMember(a.GetName(), MemberTypes.Method, o);
        MethodInfo q = null;
        // Starting at -1 lets a matching candidate with score 0 be selected.
        int r = -1;
        foreach (MethodInfo m in p)
        {
            int s;
            if (MatchesMethodSignature(m, a, g, out s) && (s > r))
            {
                q = m;
                r = s;
            }
        }

        if (q == null)
        {
            throw new Exception(string.Format(ResourceStrings.GetString(984719490), k.Name, a.GetName()));
        }

        // The chosen method is instantiated with the resolved generic arguments before it is
        // returned.
        return q.MakeGenericMethod(g);
    }

    private void DispatchNextOpcode()
    {
        // The start offset is saved before any bytes are consumed, so InstructionOffset marks the
        // opcode while CurrentTarget moves past the opcode and its operand.
        InstructionOffset = CurrentTarget;
        int a = Reader.ReadInt32();
        CurrentTarget += 4;
        CacheEntry b;
        opcodeHandlers.TryGetValue(a, out b);
        // The entry's flags byte decides how many operand bytes CreateStackValue reads before the
        // handler runs.
        b.handler(this, this.CreateStackValue(Reader, b.flags));
    }

    private static void SetPendingCastType(IlInterpreter a, VariantValue b)
    {
        int c = ((Int32Value)b).GetInt32();
        // Stores the resolved type in PendingDeclaringType without touching the stack; it is kept
        // for a later instruction to use.
        a.PendingDeclaringType = a.ResolveType(c, true);
    }

    private static void CompareUnsignedLess(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        var d = a.PopValue();
        // Pushes Int32 1 when IsLessThan(left, right) holds and 0 otherwise.
        a.PushValue(new Int32Value(IsLessThan(d, c) ? 1 : 0));
    }

    private static void PushDefaultReference(IlInterpreter a, VariantValue b)
    {
        // Operand ignored; forwards the object type to CastToType.
        a.CastToType(TypeHelpers.ObjectType);
    }

    /// <summary>
    /// Always checked: pushes the value narrowed to byte, widened back to an Int32Value. Signed
    /// inputs are first reinterpreted as unsigned, so -1 becomes 4294967295 and throws
    /// OverflowException; 255 passes and 256 throws.
    /// </summary>
    private static void ConvertToByte(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        int d = c.GetTypeCode();
        byte e;
        switch (d)
        {
            case 12:
                {
                    e = checked((byte)(uint)((Int32Value)c).GetInt32());
                    break;
                }
            case 6:
                {
                    e = checked((byte)(ulong)((LongValue)c).GetValue3());
                    break;
                }
            case 2:
                {
                    e = checked((byte)Convert.ToUInt64(((EnumValue)c).GetEnumValue()));
                    break;
                }
            case 14:
                {
                    e = checked((byte)((DoubleValue)c).GetDouble());
                    break;
                }
            case 11:
                {
                    // The native value is reinterpreted as unsigned at the current pointer width
                    // before the checked narrowing.
                    if (IntPtr.Size == 4)
                    {
                        e = checked((byte)(uint)(int)((NativeIntValue2)c).GetIntPtr());
                    }
                    else
                    {
                        e = checked((byte)(ulong)(long)((NativeIntValue2)c).GetIntPtr());
                    }

                    break;
                }
            default:
                throw new InvalidOperationException();
        }

        a.PushValue(new Int32Value(e));
    }

    private static void InvokeMethodPlain(IlInterpreter a, VariantValue b)
    {
        // Operand ignored; calls CompareAndPush with both flags false.
        a.CompareAndPush(false, false);
    }

    private void PushInt32(int a)
    {
        PushValue(new Int32Value(a));
    }

    private void SkipOperand(PrimitiveReader a)
    {
    }

    private static void PushInt32Two(IlInterpreter a, VariantValue b)
    {
        a.PushInt32(2);
    }

    /// <summary>
    /// Same pattern as ConvertToByte with a ushort target: 65535 passes, while 65536 or -1 throws
    /// OverflowException. The result is pushed as an Int32Value.
    /// </summary>
    private static void ConvertToUInt16(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        int d = c.GetTypeCode();
        ushort e;
        switch (d)
        {
            case 12:
                {
                    e = checked((ushort)(uint)((Int32Value)c).GetInt32());
                    break;
                }
            case 6:
                {
                    e = checked((ushort)(ulong)((LongValue)c).GetValue3());
                    break;
                }
            case 2:
                {
                    e = checked((ushort)Convert.ToUInt64(((EnumValue)c).GetEnumValue()));
                    break;
                }
            case 14:
                {
                    e = checked((ushort)((DoubleValue)c).GetDouble());
                    break;
                }
            case 11:
                {
                    if (IntPtr.Size == 4)
                    {
                        e = checked((ushort)(uint)(int)((NativeIntValue2)c).GetIntPtr());
                    }
                    else
                    {
                        e = checked((ushort)(ulong)(long)((NativeIntValue2)c).GetIntPtr());
                    }

                    break;
                }
            default:
                throw new InvalidOperationException();
        }

        a.PushValue(new Int32Value(e));
    }

    private static void StoreIndirectValue(IlInterpreter a, VariantValue b)
    {
        // Operand ignored; calls LoadElementAt with the constant 2.
        a.LoadElementAt(2);
    }

    private static void ApplyBinaryOp(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        var d = a.PopValue();
        // The right operand is popped first; ExecuteXor receives (left, right).
        a.PushValue(a.ExecuteXor(d, c));
    }

    private static void CompareGreaterOrEqual(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        var d = a.PopValue();
        // Pushes Int32 1 when IsGreaterThan(left, right) holds and 0 otherwise.
        a.PushValue(new Int32Value(IsGreaterThan(d, c) ? 1 : 0));
    }

    /// <summary>
    /// Pops one value and decides whether it counts as true for its type code. Integers and native
    /// ints are true when non-zero, enums go through Convert.ToBoolean, and object values are true
    /// when their payload is non-null. Any other kind is true when GetValue is non-null.
    /// </summary>
    private static void BranchIfTrueValue(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        bool d = false;
        switch (c.GetTypeCode())
        {
            case 12:
                d = ((Int32Value)c).GetInt32() != 0;
                break;
            case 6:
                d = ((LongValue)c).GetValue3() != 0;
                break;
            case 11:
                d = ((NativeIntValue2)c).GetIntPtr() != IntPtr.Zero;
                break;
            case 17:
                d = ((NativeIntValue)c).GetValue7() != UIntPtr.Zero;
                break;
            case 2:
                d = Convert.ToBoolean(((EnumValue)c).GetEnumValue());
                break;
            case 4:
                d = ((ObjectValue)c).GetValue5() != null;
                break;
            default:
                d = c.GetValue() != null;
                break;
        }

        if (d)
        {
            // Only a true value sets the pending target; false leaves it unchanged.
            uint f = ((UnsignedIntegerValue)b).GetValue2();
            a.SetPendingBranchTarget(f);
        }
    }

    private static void ReturnValue(IlInterpreter a, VariantValue b)
    {
        // Forwards the operand to EnterTryBlock.
        a.EnterTryBlock(b);
    }

    private static void LoadIndirectTarget(IlInterpreter a, VariantValue b)
    {
        // The ArgumentIndex operand decoded for flags 2 or 11 supplies the index passed to
        // PushInt322.
        a.PushInt322(((ArgumentIndex)b).GetIndex());
    }

    private static void ThrowNotSupportedInstruction(IlInterpreter a, VariantValue b)
    {
        throw new System.NotSupportedException(ResourceStrings.GetString(984719586));
    }

    /// <summary>
    /// The value is rounded to float precision but pushed as a DoubleValue. For example, int
    /// 16777217 becomes 16777216. Native ints (code 11) are not handled and throw
    /// InvalidOperationException.
    /// </summary>
    private static void ConvertToSingle(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        int d = c.GetTypeCode();
        float e;
        switch (d)
        {
            case 12:
                {
                    e = ((Int32Value)c).GetInt32();
                    break;
                }
            case 6:
                {
                    e = ((LongValue)c).GetValue3();
                    break;
                }
            case 2:
                {
                    e = (float)Convert.ToUInt64(((EnumValue)c).GetEnumValue());
                    break;
                }
            case 14:
                {
                    e = (float)((DoubleValue)c).GetDouble();
                    break;
                }
            default:
                throw new InvalidOperationException();
        }

        var f = a;
        DoubleValue i = new DoubleValue();
        i.SetDouble(e);
        f.PushValue(i);
    }

    /// <summary>
    /// Remainder follows the same widening and enum-unwrapping rules as AddValues, with c selecting
    /// unsigned mode. Signed -1 % 10 gives -1, while unsigned it gives 4294967295 % 10 = 5. A zero
    /// integer divisor throws DivideByZeroException.
    /// </summary>
    private static VariantValue RemainderValues(VariantValue a, VariantValue b, bool c)
    {
        if (a.GetTypeCode() == 12)
        {
            if (b.GetTypeCode() == 12)
            {
                if (!c)
                {
                    int f = ((Int32Value)a).GetInt32();
                    int g = ((Int32Value)b).GetInt32();
                    return new Int32Value(f % g);
                }
                else
                {
                    int h = ((Int32Value)a).GetInt32();
                    uint i = unchecked((uint)((Int32Value)b).GetInt32());
                    return new Int32Value(unchecked((int)((uint)h % i)));
                }
            }
            else if (b.GetTypeCode() == 6)
            {
                return Remainder(new LongValue((long)(((Int32Value)a).GetInt32())), b, c);
            }
            else if (b.GetTypeCode() == 2)
            {
                Type d = Enum.GetUnderlyingType(b.GetValue().GetType());
                if (d == typeof(long) || d == typeof(ulong))
                {
                    return Remainder(new LongValue((long)(((Int32Value)a).GetInt32())), new LongValue(Convert.ToInt64(b.GetValue())), c);
                }

                return RemainderValues(a, new Int32Value(Convert.ToInt32(b.GetValue())), c);
            }
        }

        if (a.GetTypeCode() == 6)
        {
            if (b.GetTypeCode() == 6)
            {
                return Remainder(a, b, c);
            }
            else if (b.GetTypeCode() == 12)
            {
                return Remainder(a, new LongValue((long)(((Int32Value)b).GetInt32())), c);
            }
            else if (b.GetTypeCode() == 2)
            {
                Type d = Enum.GetUnderlyingType(b.GetValue().GetType());
                if (d == typeof(long) || d == typeof(ulong))
                {
                    return Remainder(a, new LongValue(Convert.ToInt64(b.GetValue())), c);
                }

                return Remainder(a, new Int32Value(Convert.ToInt32(b.GetValue())), c);
            }
        }

        if (a.GetTypeCode() == 14 && b.GetTypeCode() == 14)
        {
            var h = new DoubleValue();
            // Floating remainder keeps the dividend's sign; 7.5 % 2 gives 1.5.
            h.SetDouble(((DoubleValue)a).GetDouble() % ((DoubleValue)b).GetDouble());
            return h;
        }

        if (a.GetTypeCode() == 2)
        {
            Type d = Enum.GetUnderlyingType(a.GetValue().GetType());
            if (d == typeof(long) || d == typeof(ulong))
            {
                return RemainderValues(new LongValue(Convert.ToInt64(a.GetValue())), b, c);
            }

            return RemainderValues(new Int32Value(Convert.ToInt32(a.GetValue())), b, c);
        }

        throw new InvalidOperationException();
    }

    private static void PushSingleZero(IlInterpreter a, VariantValue b)
    {
        a.CastToType(typeof(float));
    }

    private static void PushTrueValue(IlInterpreter a, VariantValue b)
    {
        a.ConvertToUInt32(true);
    }

    private void EvaluateBitwiseOpChecked(bool a)
    {
        // The right operand is popped first; Divide receives (left, right, flag).
        var c = PopValue();
        var d = PopValue();
        PushValue(Divide(d, c, a));
    }

    /// <summary>
    /// Bitwise complement for Int32 and Long, so ~5 gives -6. Enums become a Long or Int32 of their
    /// underlying value first. Doubles and any other kind throw InvalidOperationException.
    /// </summary>
    private VariantValue ComputeBitwiseNot(VariantValue a)
    {
        if (a.GetTypeCode() == 12)
        {
            int c = ((Int32Value)a).GetInt32();
            var e = new Int32Value();
            e.SetInt32(~c);
            return e;
        }
        else if (a.GetTypeCode() == 6)
        {
            long d = ((LongValue)a).GetValue3();
            var f = new LongValue();
            f.SetValue(~d);
            return f;
        }
        else if (a.GetTypeCode() == 2)
        {
            Type b = Enum.GetUnderlyingType(a.GetValue().GetType());
            if (b == typeof(long) || b == typeof(ulong))
            {
                return new LongValue(~Convert.ToInt64(a.GetValue()));
            }

            return new Int32Value(~Convert.ToInt32(a.GetValue()));
        }

        throw new InvalidOperationException();
    }

    private static void PushNativeThree(IlInterpreter a, VariantValue b)
    {
        a.ExecuteLoadLocalIndex(3);
    }

    private static void ComputeOverflowFlag(IlInterpreter a, VariantValue b)
    {
        // Operand ignored; calls ConvertToUInt64 with the flag false.
        a.ConvertToUInt64(false);
    }

    /// <summary>
    /// Checks one parameter type against a descriptor reference and reports a match score in c,
    /// which stays 0 when no scoring happens. Generic parameter types, including T[] and by-ref T,
    /// match without resolving the token unless the descriptor is a MemberEntry marked non-static.
    /// Other types are resolved and scored by TypeMatcher.MatchScore.
    /// </summary>
    private bool MatchesParameterType(Type a, MemberReference b, out int c)
    {
        c = 0;
        MemberEntry d = (MemberEntry)b.GetDefinition();
        if (TypeHelpers.GetInnermostElementType(a).IsGenericParameter)
        {
            if ((d != null) && !d.GetIsStatic()) return false;
            return true;
        }

        Type e = ResolveType(b.GetToken(), false);
        if (!TypeMatcher.MatchScore(a, e, out c)) return false;
        return true;
    }

    private static void LoadArgumentTrue(IlInterpreter a, VariantValue b)
    {
        a.ConvertToNativeInt(true);
    }

    private static void PushValueUnchanged(IlInterpreter a, VariantValue b)
    {
        // Pushes the decoded operand itself, so inline constants from CreateStackValue land
        // directly on the stack.
        a.PushValue(b);
    }

    private static void PushDefaultUInt16(IlInterpreter a, VariantValue b)
    {
        a.PushDefaultValue(typeof(ushort));
    }

    private static void BranchIfNotLessOrEqual(IlInterpreter a, VariantValue b)
    {
        var c = a.PopValue();
        // The branch is taken when IsLessThan(left, right) is false.
        if (!IsLessThan(a.PopValue(), c))
        {
            uint e = ((UnsignedIntegerValue)b).GetValue2();
            a.SetPendingBranchTarget(e);
        }
    }

    /// <summary>
    /// Value types and generic parameters use unbox.any, which unboxes value types and acts as a
    /// cast for reference-type instantiations. Other reference types get castclass through
    /// ApplyCastclass. A null argument for a value-type parameter throws NullReferenceException
    /// inside the stub.
    /// </summary>
    private static void EmitUnboxOrCast(ILGenerator a, Type b)
    {
        if (b.IsValueType || TypeHelpers.GetInnermostElementType(b).IsGenericParameter)
        {
            a.Emit(OpCodes.Unbox_Any, b);
        }
        else
        {
            ApplyCastclass(a, b);
        }
    }
}
