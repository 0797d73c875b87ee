/*
 * Implements part of a stack-based interpreter. Static handlers with the shape (ILInterpreter,
 * StackValue) pop operands from the evaluation stack, convert or combine them, and push the
 * result; their StackValue argument is the decoded operand, and many handlers ignore it. Instance
 * helpers do several jobs: they decode operands while keeping Offset in step with the reader,
 * resolve tokens by seeking the shared body reader under a lock, write values through tagged
 * references, and invoke methods while temporarily swapping the generic-argument context. The
 * static MethodCache and PendingMethods dictionaries let threads share invoker delegates, so each
 * method's delegate is built by one thread at a time.
 */
#pragma warning disable 1591
#pragma warning disable 1573
#pragma warning disable 1572
#pragma warning disable 0414
#pragma warning disable 0162

using System;
using System.Reflection;
using System.Collections.Generic;
using System.Threading;

internal sealed partial class ILInterpreter
{
    #region Static Members
    /// <summary>
    /// Pops one value and treats its source as unsigned before a checked conversion to int. The
    /// whole expression is checked, so the (uint) or (ulong) cast of a negative input throws
    /// OverflowException. For example, Int32 -1 or Int64 0x80000000 both throw, while 7 becomes 7.
    /// Doubles are truncated, and NaN or out-of-range values throw. Native ints are read through
    /// int or long depending on the pointer size. Any other kind throws InvalidOperationException.
    /// </summary>
    private static void ConvertToInt32(ILInterpreter a, StackValue b) {
        StackValue c = a.PopValue();
        int d = c.GetKind();
        int e;

        switch (d) {
            case 21:
                e = checked((int)(uint)((Int32Value)c).GetInt32());
                break;
            case 10:
                e = checked((int)(ulong)((Int64Value)c).GetInt64());
                break;
            case 19:
                e = checked((int)Convert.ToUInt64(((EnumOperand)c).GetEnumValue()));
                break;
            case 22:
                e = checked((int)((DoubleValue)c).GetDouble());
                break;
            case 12:
                if (IntPtr.Size == 4) {
                    e = checked((int)(uint)(int)((IntPtrValue)c).GetIntPtr());
                }
                else {
                    e = checked((int)(ulong)(long)((IntPtrValue)c).GetIntPtr());
                }
                break;
            default:
                throw new InvalidOperationException();
        }

        a.PushValue(new Int32Value(e));
    }
    #endregion

    #region Instance implementation
    /// <summary>
    /// Reads the operand whose encoding is selected by b. Offset is advanced by exactly the number
    /// of bytes consumed, because Offset is tracked separately from the reader; a wrong increment
    /// would desynchronise later jumps. Encoding 10 has no operand and leaves Offset unchanged.
    /// </summary>
    private StackValue DecodeOperand(StreamValueReader a, byte b) {
        switch (b) {
            case 10:
                {
                    return null;
                }
            case 6:
                {
                    Offset += 1;
                    SByteValue d = new SByteValue();
                    d.SetValue(a.ReadSByte());
                    return d;
                }
            case 1:
            case 8:
                {
                    Offset += 4;
                    return new Int32Value(a.ReadInt32());
                }
            case 11:
                {
                    Offset += 8;
                    return new Int64Value(a.ReadInt64());
                }
            case 3:
            case 9:
                {
                    Offset += 1;
                    ByteValue d = new ByteValue();
                    d.SetByte(a.ReadByte());
                    return d;
                }
            case 2:
            case 7:
                {
                    Offset += 2;
                    StringValue2 d = new StringValue2();
                    d.SetUInt16(a.ReadUInt16());
                    return d;
                }
            case 5:
                {
                    Offset += 4;
                    BranchTarget d = new BranchTarget();
                    d.SetSingle(a.ReadSingle2());
                    return d;
                }
            case 4:
                {
                    Offset += 8;
                    DoubleValue d = new DoubleValue();
                    d.SetDouble(a.ReadDouble2());
                    return d;
                }
            case 12:
                {
                    Offset += 4;

                    UnsignedIntVariant d = new UnsignedIntVariant();
                    d.SetValue(a.ReadUInt32());
                    return d;
                }
            case 0:
                {
                    // A table operand is a 32-bit count followed by that many 32-bit entries, so 3
                    // entries consume (3 + 1) * 4 = 16 bytes.
                    int e = a.ReadInt32();
                    Int32Value[] d = new Int32Value[e];
                    for (int f = 0; f < e; f++) {
                        d[f] = new Int32Value(a.ReadInt32());
                    }
                    Offset += (uint)((e + 1) * 4);

                    ArrayValue g = new ArrayValue();
                    g.SetArray(d);
                    return g;
                }
            default:
                // An unknown operand encoding cannot be skipped, because its size is unknown.
                throw new Exception(StringResolver.Lookup(966133161));
        }
    }

    /// <summary>
    /// Reads a 16-bit count followed by that many clauses, in stream order; a count of zero yields
    /// an empty array.
    /// </summary>
    private static ExceptionClause[] ReadValueArray(StreamValueReader a) {
        int c = a.ReadInt16();
        ExceptionClause[] d = new ExceptionClause[c];
        for (int f = 0; f < c; f++) {
            d[f] = ReadMethodBodyHeader(a);
        }
        return d;
    }
    #endregion

    #region Static Members
    /// <summary>
    /// Pops a value that must be a DoubleValue, otherwise the cast throws. NaN and both infinities
    /// throw OverflowException. A finite value is pushed back as the same instance, so on success
    /// the stack is unchanged.
    /// </summary>
    private static void CheckFiniteDouble(ILInterpreter a, StackValue b) {
        DoubleValue c = (DoubleValue)a.PopValue();
        if (double.IsNaN(c.GetDouble()) || double.IsInfinity(c.GetDouble())) {
            throw new OverflowException(StringResolver.Lookup(966133843));
        }

        a.PushValue(c);
    }
    #endregion

    #region Instance implementation
    /// <summary>
    /// Writes b into the location described by a, chosen by its kind: 24 assigns through a wrapped
    /// inner value, 15 assigns to the local slot numbered by the tag, 26 sets a reflected field,
    /// and 2 or 20 replace a stored boxed value. In the field and boxed cases the value is first
    /// converted to the destination type through StackValue.Create.
    /// </summary>
    private void StoreToTarget(TaggedValueBase a, StackValue b) {
        switch (a.GetKind()) {
            case 24:
                {
                    TaggedReference e = (TaggedReference)a;
                    e.GetInner().Assign(b);
                    break;
                }
            case 15:
                {
                    IntegerTagValue e = (IntegerTagValue)a;
                    Locals[e.GetTag()].Assign(b);
                    break;
                }
            case 26:
                {
                    FieldReference e = (FieldReference)a;
                    System.Reflection.FieldInfo f = e.GetField();
                    StackValue g = StackValue.Create(b.GetValue(), f.FieldType);
                    f.SetValue(e.GetTarget(), g.GetValue());
                    TaggedValueBase h = e.GetParent();
                    // Setting a field of a struct changes only the boxed copy held as the target.
                    // That box is therefore written back into its parent location recursively;
                    // otherwise the update would be lost when the struct lives in a local,
                    // argument or another field.
                    if ((h != null) && f.DeclaringType.IsValueType) {
                        StoreToTarget(h, StackValue.Create(e.GetTarget(), null));
                    }
                    break;
                }
            case 2:
            case 20:
                {
                    TypedValue e = (TypedValue)a;
                    StackValue f = StackValue.Create(b.GetValue(), e.GetValueType());
                    e.SetBoxed(f.GetValue());
                    break;
                }
            default:
                {
                    throw new ArgumentOutOfRangeException();
                }
        }
    }
    #endregion

    #region Static Members
    /// <summary>
    /// Delegates to StoreArrayElementOfType with float as the element type; b is unused.
    /// </summary>
    private static void PushDefaultFloat(ILInterpreter a, StackValue b) {
        a.StoreArrayElementOfType(typeof(float));
    }

    /// <summary>
    /// Delegates to LoadElementOfType with IntPtrType.
    /// </summary>
    private static void PushDefaultObject(ILInterpreter a, StackValue b) {
        a.LoadElementOfType(IntPtrType);
    }

    private static void PushZeroInt(ILInterpreter a, StackValue b) {
        a.PushInt32(0);
    }

    /// <summary>
    /// Delegates to LoadIndirectOfType with int.
    /// </summary>
    private static void PushDefaultInt(ILInterpreter a, StackValue b) {
        a.LoadIndirectOfType(typeof(int));
    }

    /// <summary>
    /// The operand is a type token. The popped value is rebuilt as a StackValue of the resolved
    /// type, so later handlers see the converted representation.
    /// </summary>
    private static void LoadTypedValue(ILInterpreter a, StackValue b) {
        int c = ((Int32Value)b).GetInt32();
        Type d = a.ResolveType(c, true);
        StackValue e = StackValue.Create(a.PopValue().GetValue(), d);
        a.PushValue(e);
    }

    /// <summary>
    /// Pops in reverse push order: the value first, then the index as a long, then the array.
    /// short, ushort and char arrays are written directly after conversion. Enum arrays go through
    /// StoreArrayValue with the enum type, and every other element type falls back to
    /// StoreArrayValue with short.
    /// </summary>
    private static void StoreArrayElement2(ILInterpreter a, StackValue b) {
        object c = a.PopValue().GetValue();
        long d = a.ReadStackAsLong();
        Array e = (Array)a.PopValue().GetValue();
        Type f = e.GetType().GetElementType();

        if (f == typeof(short)) {
            StackValue g = StackValue.Create(c, typeof(short));
            ((short[])e)[d] = (short)g.GetValue();
            return;
        }
        if (f == typeof(ushort)) {
            StackValue h = StackValue.Create(c, typeof(ushort));
            ((ushort[])e)[d] = (ushort)h.GetValue();
            return;
        }
        if (f == typeof(char)) {
            StackValue i = StackValue.Create(c, typeof(char));
            ((char[])e)[d] = (char)i.GetValue();
            return;
        }
        if (f.IsEnum) {
            a.StoreArrayValue(f, c, d, e);
            return;
        }

        a.StoreArrayValue(typeof(short), c, d, e);
    }
    #endregion

    #region Static Members
    /// <summary>
    /// Delegates to PushArgumentCopy with the fixed index 3; b is unused.
    /// </summary>
    private static void PushConstantThree(ILInterpreter a, StackValue b) {
        a.PushArgumentCopy(3);
    }

    /// <summary>
    /// The top of the stack is the right operand. After pushing 2 and then 5, the handler evaluates
    /// IsLessThan2(2, 5) and pushes 1 or 0 as an Int32Value.
    /// </summary>
    private static void CompareEqual2(ILInterpreter a, StackValue b) {
        StackValue c = a.PopValue();
        StackValue d = a.PopValue();

        a.PushValue(new Int32Value((IsLessThan2(d, c)) ? 1 : 0));
    }

    /// <summary>
    /// Pushes a TaggedReference wrapping the argument slot selected by the 16-bit operand.
    /// StoreToTarget's kind-24 branch assigns through GetInner, so writes reach the argument
    /// itself.
    /// </summary>
    private static void LoadArgument2(ILInterpreter a, StackValue b) {
        StringValue2 c = (StringValue2)b;
        TaggedReference e = new TaggedReference();
        e.SetInner(a.Arguments[c.GetUInt16()]);
        a.PushValue(e);
    }

    /// <summary>
    /// Uses the same operand order as the comparisons: the value below the top is the first
    /// argument to ExecuteShiftRight, and the flag a is passed through unchanged.
    /// </summary>
    private void CompareOperation(bool a) {
        StackValue c = PopValue();
        StackValue d = PopValue();
        PushValue(ExecuteShiftRight(d, c, a));
    }

    /// <summary>
    /// The operand packs two flags into its top bits. Bit 31 selects a direct InvokeMethodToken
    /// call with no generic context, bit 30 is forwarded as InvokeMethodToken's last argument, and
    /// the low 30 bits are the token. For example, 0xC0000005 gives direct = true, the second flag
    /// true, and token 5.
    /// </summary>
    private static void CallMethod2(ILInterpreter a, StackValue b) {
        int c = ((Int32Value)b).GetInt32();
        bool e = (c & unchecked((int)0x80000000)) != 0;
        bool d = (c & 0x40000000) != 0;
        c = c & 0x3FFFFFFF;

        if (e) {
            a.InvokeMethodToken(c, null, null, d);
            return;
        }

        CallSite g = (CallSite)a.ResolveToken(c).GetEntry();
        a.InvokeMethod(g);
    }

    /// <summary>
    /// Returns the same fixed value on every call.
    /// </summary>
    private int GetHandlerId() {
        return unchecked((int)0x389A110B);
    }

    /// <summary>
    /// Always throws; nothing is popped or pushed.
    /// </summary>
    private static void ThrowUnsupported(ILInterpreter a, StackValue b) {
        throw new NotSupportedException(StringResolver.Lookup(966133173));
    }

    /// <summary>
    /// When a is true, the conversion is checked and values outside 0..65535 throw
    /// OverflowException; for instance, a negative Int32 throws at the (uint) cast. When a is
    /// false, integers keep their low 16 bits, so 70000 becomes 4464. The result is pushed widened
    /// as an Int32Value.
    /// </summary>
    private void ConvertToUInt16(bool a) {
        StackValue d = PopValue();
        int c = d.GetKind();
        ushort e;

        switch (c) {
            case 21:
                if (a) {
                    e = checked((ushort)(uint)((Int32Value)d).GetInt32());
                }
                else {
                    e = (ushort)((Int32Value)d).GetInt32();
                }
                break;
            case 10:
                if (a) {
                    e = checked((ushort)(ulong)((Int64Value)d).GetInt64());
                }
                else {
                    e = (ushort)((Int64Value)d).GetInt64();
                }
                break;
            case 19:
                if (a) {
                    e = checked((ushort)Convert.ToUInt64(((EnumOperand)d).GetEnumValue()));
                }
                else {
                    e = (ushort)Convert.ToUInt64(((EnumOperand)d).GetEnumValue());
                }
                break;
            case 22:
                if (a) {
                    e = checked((ushort)((DoubleValue)d).GetDouble());
                }
                else {
                    e = (ushort)((DoubleValue)d).GetDouble();
                }
                break;
            case 12:
                if (IntPtr.Size == 4) {
                    if (a) {
                        e = checked((ushort)(int)((IntPtrValue)d).GetIntPtr());
                    }
                    else {
                        e = (ushort)(int)((IntPtrValue)d).GetIntPtr();
                    }
                }
                else {
                    if (a) {
                        e = checked((ushort)(long)((IntPtrValue)d).GetIntPtr());
                    }
                    else {
                        e = (ushort)(long)((IntPtrValue)d).GetIntPtr();
                    }
                }
                break;
            default:
                throw new InvalidOperationException();
        }

        PushValue(new Int32Value(e));
    }

    /// <summary>
    /// Issues a full memory fence; the stack is untouched.
    /// </summary>
    private static void EmitMemoryBarrier(ILInterpreter a, StackValue b) {
        System.Threading.Thread.MemoryBarrier();
    }

    /// <summary>
    /// a is a byte position in the body reader's source, not a metadata token. The lock keeps the
    /// Seek and the following reads together, so a concurrent resolve cannot move the position in
    /// between. A leading kind byte of 0 means a raw 32-bit token follows; any other kind means a
    /// metadata entry follows. BodyReader must be set beforehand.
    /// </summary>
    private MemberToken ResolveToken(int a) {
        if (BodyReader == null) {
            throw new InvalidOperationException();
        }

        lock (BodyReader.GetSource()) {
            BodyReader.GetSource().Seek(a, 0);

            MemberToken b = new MemberToken();
            b.SetTokenKind(BodyReader.ReadByte());

            if (b.GetTokenKind() == 0) {
                b.SetToken(BodyReader.ReadInt32());
            }
            else {
                b.SetEntry(ReadMetadataEntry(BodyReader));
            }

            return b;
        }
    }
    #endregion

    #region Static Members
    /// <summary>
    /// Delegates to StoreArrayElementOfType with the object type.
    /// </summary>
    private static void PushNullReference(ILInterpreter a, StackValue b) {
        a.StoreArrayElementOfType(TypeHelpers.ObjectType);
    }
    #endregion

    #region Instance implementation
    /// <summary>
    /// Pushes the local index wrapped as an IntegerTagValue; StoreToTarget's kind-15 branch later
    /// writes Locals[index].
    /// </summary>
    private void PushLocalReference(int a) {
        IntegerTagValue b = new IntegerTagValue();
        b.SetTag(a);
        PushValue(b);
    }
    #endregion

    #region Static Members
    /// <summary>
    /// Delegates to StoreSlot with 1; b is unused.
    /// </summary>
    private static void PushConstantOne(ILInterpreter a, StackValue b) {
        a.StoreSlot(1);
    }

    /// <summary>
    /// Loads the local selected by the operand's 16-bit value.
    /// </summary>
    private static void LoadArgumentIndex(ILInterpreter a, StackValue b) {
        a.LoadLocal(((StringValue2)b).GetUInt16());
    }

    private static void ExecuteEndFinally(ILInterpreter a, StackValue b) {
        a.EndFinally();
    }

    /// <summary>
    /// Delegates to CompareTopTwo with true.
    /// </summary>
    private static void ExecuteTailPrefix(ILInterpreter a, StackValue b) {
        a.CompareTopTwo(true);
    }

    /// <summary>
    /// Returns the cached invoker for the key, building it at most once per method even under
    /// concurrent calls. A thread that misses the cache marks the MethodBase as pending; other
    /// threads asking for the same method wait on PendingMethods until it is cleared. Pending is
    /// keyed by MethodBase rather than MethodKey, so virtual and non-virtual requests for one
    /// method also wait for each other. The delegate is built outside both locks, so unrelated
    /// methods are not blocked.
    /// </summary>
    private static CachedHandler GetOrCreateHandler(MethodKey a) {
        CachedHandler c;
        lock (MethodCache) {
            MethodCache.TryGetValue(a, out c);
        }
        if (c != null) {
            return c;
        }

        MethodBase d = a.GetMethod();
        lock (PendingMethods) {
            while (PendingMethods.ContainsKey(d)) {
                Monitor.Wait(PendingMethods);
            }

            PendingMethods[d] = null;
        }

        try {
            // Do it again, in case it was generated
            lock (MethodCache) {
                MethodCache.TryGetValue(a, out c);
            }
            if (c == null) {
                c = CreateInvokerDelegate(d, a.GetIsVirtual());
                lock (MethodCache) {
                    MethodCache[a] = c;
                }
            }

            return c;
        }
        finally {
            lock (PendingMethods) {
                PendingMethods.Remove(d);
                Monitor.PulseAll(PendingMethods);
            }
        }
    }
    #endregion

    #region Instance implementation
    /// <summary>
    /// Resolves the call site's token to a MethodBase. Bit 30 of the flags is split off as a
    /// separate switch, and the remaining flags are passed on. The method's own and its declaring
    /// type's generic arguments are installed for the call; constructors get null for method
    /// arguments.
    /// </summary>
    private void InvokeMethod(CallSite a) {
        MemberToken c = ResolveToken(a.GetToken());
        MethodReference e = (MethodReference)c.GetEntry();

        MethodBase d = ResolveMemberBase(a.GetToken(), c);

        ParameterInfo[] b = d.GetParameters();
        int f = a.GetFlags();
        bool g = (f & 0x40000000) != 0;
        f = f & ~0x40000000;

        Type[] h = MethodTypeArguments;
        Type[] i = DeclaringTypeArguments;
        try {
            MethodTypeArguments = d is ConstructorInfo ? null : d.GetGenericArguments();
            DeclaringTypeArguments = d.DeclaringType.GetGenericArguments();
            InvokeMethodToken(f, MethodTypeArguments, DeclaringTypeArguments, g);
        }
        finally {
            MethodTypeArguments = h;
            DeclaringTypeArguments = i;
        }
    }
    #endregion

    #region Static Members
    private static void ExecuteStoreIndirect(ILInterpreter a, StackValue b) {
        a.StoreThroughReference();
    }

    /// <summary>
    /// Pops the right operand first, then the left, and pushes 1 if IsLessThan(left, right) holds,
    /// else 0.
    /// </summary>
    private static void CompareOrdered(ILInterpreter a, StackValue b) {
        StackValue c = a.PopValue();
        StackValue d = a.PopValue();

        a.PushValue(new Int32Value((IsLessThan(d, c)) ? 1 : 0));
    }
    #endregion

    #region Instance implementation
    private void CheckAccess(MethodContext a) {
        // The check runs only when AlwaysFalseFlag() returns true. It then throws if a
        // non-critical current method targets a method that is security critical without being
        // safe-critical.
        if (AlwaysFalseFlag() && !CurrentMethod.IsSecurityCritical() && a.IsSecurityCritical() && !a.IsSecuritySafeCritical()) {
            string d = DescribeMember(a);
            throw CreateAccessException(DescribeMember(CurrentMethod), d);
        }
    }
    #endregion

    #region Static Members
    /// <summary>
    /// Pushes the handler's operand b itself; nothing is popped.
    /// </summary>
    private static void DuplicateTop(ILInterpreter a, StackValue b) {
        a.PushValue(b);
    }

    /// <summary>
    /// c selects unsigned arithmetic. Two Int32 values are handled directly: signed -1 % 3 gives
    /// -1, while unsigned treats -1 as 4294967295, giving 0. An Int32 mixed with an Int64 is
    /// sign-extended to Int64 and sent to ExecuteRemainder. Enums are first unwrapped to Int32 or
    /// Int64 according to their underlying type. Doubles pair only with doubles, and any other mix
    /// throws InvalidOperationException. A zero integer divisor throws DivideByZeroException.
    /// </summary>
    private static StackValue Remainder(StackValue a, StackValue b, bool c) {
        if (a.GetKind() == 21) {
            if (b.GetKind() == 21) {
                if (!c) {
                    int i = ((Int32Value)a).GetInt32();
                    int j = ((Int32Value)b).GetInt32();

                    return new Int32Value(i % j);
                }

                uint f = (uint)((Int32Value)a).GetInt32();
                uint g = (uint)((Int32Value)b).GetInt32();

                return new Int32Value((int)(f % g));
            }

            if (b.GetKind() == 10) {
                return ExecuteRemainder(new Int64Value(((Int32Value)a).GetInt32()), b, c);
            }

            if (b.GetKind() == 19) {
                Type d = b.GetValue().GetType().GetEnumUnderlyingType();
                if (d == typeof(long) || d == typeof(ulong)) {
                    return ExecuteRemainder(new Int64Value(((Int32Value)a).GetInt32()), new Int64Value(Convert.ToInt64(b.GetValue())), c);
                }

                return Remainder(a, new Int32Value(Convert.ToInt32(b.GetValue())), c);
            }
        }

        if (a.GetKind() == 10) {
            if (b.GetKind() == 10) {
                return ExecuteRemainder(a, b, c);
            }

            if (b.GetKind() == 21) {
                return ExecuteRemainder(a, new Int64Value(((Int32Value)b).GetInt32()), c);
            }

            if (b.GetKind() == 19) {
                Type e = b.GetValue().GetType().GetEnumUnderlyingType();
                if (e == typeof(long) || e == typeof(ulong)) {
                    return ExecuteRemainder(a, new Int64Value(Convert.ToInt64(b.GetValue())), c);
                }

                return ExecuteRemainder(a, new Int32Value(Convert.ToInt32(b.GetValue())), c);
            }
        }

        if (a.GetKind() == 22 && b.GetKind() == 22) {
            DoubleValue k = new DoubleValue();
            k.SetDouble(((DoubleValue)a).GetDouble() % ((DoubleValue)b).GetDouble());
            return k;
        }

        if (a.GetKind() == 19) {
            Type h = a.GetValue().GetType().GetEnumUnderlyingType();
            if (h == typeof(long) || h == typeof(ulong)) {
                return Remainder(new Int64Value(Convert.ToInt64(a.GetValue())), b, c);
            }

            return Remainder(new Int32Value(Convert.ToInt32(a.GetValue())), b, c);
        }

        throw new InvalidOperationException();
    }

    /// <summary>
    /// c requests overflow checking and d requests unsigned arithmetic, and widening follows the
    /// same rules as Remainder. Unchecked signed 0x40000000 * 2 wraps to -2147483648. Checked
    /// unsigned 65536 * 65536 exceeds 2^32 - 1 and throws OverflowException, where unchecked gives
    /// 0.
    /// </summary>
    private static StackValue Multiply(StackValue a, StackValue b, bool c, bool d) {
        if (a.GetKind() == 21) {
            if (b.GetKind() == 21) {
                if (!d) {
                    int e = ((Int32Value)a).GetInt32();
                    int f = ((Int32Value)b).GetInt32();

                    int g;
                    if (c) {
                        g = checked(e * f);
                    }
                    else {
                        g = unchecked(e * f);
                    }

                    return new Int32Value(g);
                }

                uint h = (uint)((Int32Value)a).GetInt32();
                uint i = (uint)((Int32Value)b).GetInt32();

                uint j;
                if (c) {
                    j = checked(h * i);
                }
                else {
                    j = unchecked(h * i);
                }

                return new Int32Value((int)j);
            }

            if (b.GetKind() == 10) {
                return MultiplyValues(new Int64Value(((Int32Value)a).GetInt32()), b, c, d);
            }

            if (b.GetKind() == 19) {
                Type k = b.GetValue().GetType().GetEnumUnderlyingType();
                if (k == typeof(long) || k == typeof(ulong)) {
                    return MultiplyValues(new Int64Value(((Int32Value)a).GetInt32()), new Int64Value(Convert.ToInt64(b.GetValue())), c, d);
                }

                return Multiply(a, new Int32Value(Convert.ToInt32(b.GetValue())), c, d);
            }
        }

        if (a.GetKind() == 10) {
            if (b.GetKind() == 10) {
                return MultiplyValues(a, b, c, d);
            }

            if (b.GetKind() == 21) {
                return MultiplyValues(a, new Int64Value(((Int32Value)b).GetInt32()), c, d);
            }

            if (b.GetKind() == 19) {
                Type l = b.GetValue().GetType().GetEnumUnderlyingType();
                if (l == typeof(long) || l == typeof(ulong)) {
                    return MultiplyValues(a, new Int64Value(Convert.ToInt64(b.GetValue())), c, d);
                }

                return MultiplyValues(a, new Int32Value(Convert.ToInt32(b.GetValue())), c, d);
            }
        }

        if (a.GetKind() == 22 && b.GetKind() == 22) {
            DoubleValue n = new DoubleValue();
            n.SetDouble(((DoubleValue)a).GetDouble() * ((DoubleValue)b).GetDouble());
            return n;
        }

        if (a.GetKind() == 19) {
            Type m = a.GetValue().GetType().GetEnumUnderlyingType();
            if (m == typeof(long) || m == typeof(ulong)) {
                return Multiply(new Int64Value(Convert.ToInt64(a.GetValue())), b, c, d);
            }

            return Multiply(new Int32Value(Convert.ToInt32(a.GetValue())), b, c, d);
        }

        throw new InvalidOperationException();
    }

    /// <summary>
    /// Builds a readable signature: the declaring type's full name, the method name, and each
    /// parameter formatted with its type and name, joined by a separator. With no parameters the
    /// list part is empty.
    /// </summary>
    private static string DescribeMethod(MethodBase a) {
        Type d = a.DeclaringType;
        ParameterInfo[] b = a.GetParameters();

        string[] c = new string[b.Length];
        for (int e = 0; e < b.Length; e++) {
            ParameterInfo f = b[e];
            c[e] = string.Format(StringResolver.Lookup(966134241), f.ParameterType, f.Name);
        }
        string g = string.Join(StringResolver.Lookup(966134271), c);

        return d.FullName + StringResolver.Lookup(966134216) + a.Name + StringResolver.Lookup(966134208) + g + StringResolver.Lookup(966134232);
    }

    /// <summary>
    /// Resolves the field token through the cache and pushes a FieldReference with null as its
    /// second constructor argument.
    /// </summary>
    private static void PushFieldReference(ILInterpreter a, StackValue b) {
        int c = ((Int32Value)b).GetInt32();
        FieldInfo d = a.ResolveFieldCached(c);
        a.PushValue(new FieldReference(d, null));
    }

    /// <summary>
    /// Lookup only; returns null when the key is absent. It takes the same lock GetOrCreateHandler
    /// uses for writes.
    /// </summary>
    private static CachedHandler TryGetCachedHandler(MethodKey a) {
        lock (MethodCache) {
            CachedHandler c;
            MethodCache.TryGetValue(a, out c);
            return c;
        }
    }
    #endregion

    #region Static Members
    /// <summary>
    /// Delegates to LoadElementOfType with double.
    /// </summary>
    private static void PushDefaultDouble(ILInterpreter a, StackValue b) {
        a.LoadElementOfType(typeof(double));
    }
    #endregion

    #region Instance implementation
    /// <summary>
    /// A field that is not init-only is always writable. An init-only field is writable only when
    /// its static-ness matches the current method, the current method has one of two specific
    /// names, and the current method's declaring type resolves to the field's declaring type.
    /// </summary>
    private bool IsFieldWritable(FieldReference a) {
        if (!a.GetField().IsInitOnly) {
            return true;
        }

        if (a.GetField().IsStatic != CurrentMethod.IsStatic()) {
            return false;
        }

        if (CurrentMethod.GetName() != StringResolver.Lookup(966134766) &&
            CurrentMethod.GetName() != StringResolver.Lookup(966134778)) {

            return false;
        }

        return ResolveType(CurrentMethod.GetDeclaringTypeToken(), true) == a.GetField().DeclaringType;
    }

    /// <summary>
    /// The reads must follow the serialized layout exactly: flags byte, name, parameters, declaring
    /// type token, signature items, then return type token. Reordering them would misread every
    /// later field.
    /// </summary>
    private MethodContext ReadExceptionClause(StreamValueReader a) {
        MethodContext b = new MethodContext();
        b.SetFlags(a.ReadByte());
        b.SetName(a.ReadString());
        b.SetParameters(ReadSignatureParameters(a));
        b.SetDeclaringTypeToken(a.ReadInt32());
        b.SetSignatureItems(ReadSignatureItems(a));
        b.SetReturnTypeToken(a.ReadInt32());
        return b;
    }
    #endregion

    #region Static Members
    /// <summary>
    /// Both message parts share the same closing text; the first part describes the calling member
    /// and the second the target member.
    /// </summary>
    private static Exception CreateAccessException(string a, string b) {
        string d = StringResolver.Lookup(966135446);
        string c = StringResolver.Lookup(966135362);

        return new System.MethodAccessException(BuildErrorMessage(d + a + StringResolver.Lookup(966135370), c + b + StringResolver.Lookup(966135370)));
    }

    /// <summary>
    /// Delegates to LoadLocal with index 0; b is unused.
    /// </summary>
    private static void PushArgumentZero(ILInterpreter a, StackValue b) {
        a.LoadLocal(0);
    }
    #endregion

    #region Instance implementation
    /// <summary>
    /// The value sits on top with the target reference beneath it. A target that is not a
    /// TaggedValueBase fails the cast.
    /// </summary>
    private void StoreThroughReference() {
        StackValue c = PopValue();
        TaggedValueBase d = (TaggedValueBase)PopValue();
        StoreToTarget(d, c);
    }
    #endregion

    #region Static Members
    /// <summary>
    /// Pops three values: the top must be an Int64, the next must be kind 9 or 16 and is encoded
    /// with ObjectEncoder, and the third must be an Int32 record count. Any other kind throws
    /// InvalidOperationException after the values have already been popped.
    /// </summary>
    private static SerializedState ReadBlobInfo(ILInterpreter a) {
        StackValue d = a.PopValue();
        StackValue c = a.PopValue();
        StackValue e = a.PopValue();

        if (d.GetKind() != 10) {
            throw new InvalidOperationException();
        }

        long g = ((Int64Value)d).GetInt64();

        switch (c.GetKind()) {
            case 9:
            case 16:
                byte[] f = ObjectEncoder.Encode(c.GetValue());

                if (e.GetKind() != 21) {
                    throw new InvalidOperationException();
                }

                int h = ((Int32Value)e).GetInt32();

                SerializedState i = new SerializedState();
                i.SetRecordCount(h);
                i.SetPayload(f);
                i.SetTimestamp(g);
                return i;
        }

        throw new InvalidOperationException();
    }

    /// <summary>
    /// Pops an Int32 region id. At least two frames are required so that an outer frame is left to
    /// restore after the inner one is removed. The removed frame's record count must equal the id.
    /// Execution then continues at Offset plus the frame's stored version; for example, Offset 100
    /// plus 12 resumes at 112. The using block disposes the removed frame even when the id check
    /// throws.
    /// </summary>
    private static void LeaveProtectedRegion(ILInterpreter a, StackValue b) {
        StackValue d = a.PopValue();
        if (d.GetKind() != 21) {
            throw new InvalidOperationException();
        }
        int c = ((Int32Value)d).GetInt32();

        Stack<CleanupState> e = a.GetExceptionFrames();
        if (e.Count < 2) {
            throw new InvalidOperationException();
        }

        using (CleanupState f = e.Pop()) {
            if (f == null || f.context.GetRecordCount() != c) {
                throw new InvalidOperationException();
            }

            CleanupState g = e.Peek();
            a.RestoreFrame(g);
            a.Offset += (uint)f.context.GetVersion();
            a.SeekToOffset(a.Offset);
        }
    }

    /// <summary>
    /// Builds one StackValue per declared parameter type, each with a null value of its resolved
    /// type; a method without parameters yields an empty array.
    /// </summary>
    private StackValue[] BuildParameterValues() {
        Counter[] d = CurrentMethod.GetParameterTypes();
        int a = d.Length;
        StackValue[] c = new StackValue[a];

        for (int b = 0; b < a; b++) {
            c[b] = StackValue.Create(null, ResolveType(d[b].GetTotal(), false));
        }

        return c;
    }
    #endregion
}
