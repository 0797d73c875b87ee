/*
 * Runs part of a stack-based interpreter over CIL-style instructions held in a byte stream. Opcode
 * handlers take the interpreter and a decoded operand, pop their inputs from the value stack
 * (right operand first, then left), and then push a result or record a branch target through
 * SetPendingUnsigned. Arithmetic, comparison and conversion helpers choose a path from
 * StackValue.GetKind() and widen mixed int32, int64 and enum operands before computing.
 * LoadMethodBody must run first to fill the header, CurrentMethod, the sorted exceptionClauses and
 * ilBytes. RunLoop then calls ExecuteInlineCall until the end offset or a halt, and sends any
 * exception to PrepareFrames, which pushes CallFrames for the enclosing clauses and runs
 * ProcessFrames. InvokeMethod calls reflected members, first through reflection and later through
 * cached delegates emitted as DynamicMethods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;


internal sealed partial class ILInterpreter
{

    /// <summary>
    /// Adds left operand a to right operand b. The flag c turns on overflow checking and d selects
    /// unsigned arithmetic. Two int32 values are added here. Int64 pairs go to AddValues, and int32
    /// or enum operands mixed with int64 are widened and passed there too. An enum is reduced to
    /// int32 or int64 by its underlying type, then the method runs again. Example: int32 5 plus an
    /// enum with a long underlying type and value 7 becomes Int64Value 5 + Int64Value 7, which is
    /// sent to AddValues.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static StackValue AddValues2(StackValue a, StackValue b, bool c, bool d)
    {
        if (a.GetKind() == 21)
        {
            if (b.GetKind() == 21)
            {
                int num;
                int num2;
                // Signed path. With c set, int.MaxValue + 1 throws OverflowException. Without c it
                // wraps to int.MinValue.
                if (!d)
                {
                    num = ((Int32Value)(object)a).GetInt32();
                    num2 = ((Int32Value)(object)b).GetInt32();
                    if (c)
                    {
                        checked
                        {
                            return new Int32Value(num + num2);
                        }
                    }
                    return new Int32Value(num + num2);
                }
                // Unsigned path. The bits are reinterpreted as uint, so -1 becomes 0xFFFFFFFF.
                // With c set, adding 1 throws OverflowException. Without c it wraps to 0, which is
                // stored back as int 0.
                uint num3 = (uint)((Int32Value)(object)a).GetInt32();
                uint num4 = (uint)((Int32Value)(object)b).GetInt32();
                uint value;
                if (c)
                {
                    checked
                    {
                        value = num3 + num4;
                    }
                }
                else
                {
                    value = num3 + num4;
                }
                return new Int32Value((int)value);
            }
            // An int32 left operand is sign-extended so that int32 + int64 runs as a 64-bit
            // addition.
            if (b.GetKind() == 10)
            {
                return AddValues(new Int64Value(((Int32Value)(object)a).GetInt32()), b, c, d);
            }
            // An enum right operand goes 64-bit only when its underlying type is long or ulong.
            // Smaller enums become Int32Value and this method runs again. Convert.ToInt64 throws
            // OverflowException for a ulong enum value above long.MaxValue.
            if (b.GetKind() == 19)
            {
                Type underlyingType = Enum.GetUnderlyingType(b.GetValue().GetType());
                if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                {
                    return AddValues(new Int64Value(((Int32Value)(object)a).GetInt32()), new Int64Value(Convert.ToInt64(b.GetValue())), c, d);
                }
                return AddValues2(a, new Int32Value(Convert.ToInt32(b.GetValue())), c, d);
            }
        }
        // Int64 left operands are handled entirely by AddValues once the right operand has been
        // brought to a numeric kind.
        if (a.GetKind() == 10)
        {
            if (b.GetKind() == 10)
            {
                return AddValues(a, b, c, d);
            }
            if (b.GetKind() == 21)
            {
                return AddValues(a, new Int64Value(((Int32Value)(object)b).GetInt32()), c, d);
            }
            if (b.GetKind() == 19)
            {
                Type underlyingType2 = Enum.GetUnderlyingType(b.GetValue().GetType());
                if (underlyingType2 == typeof(long) || underlyingType2 == typeof(ulong))
                {
                    return AddValues(a, new Int64Value(Convert.ToInt64(b.GetValue())), c, d);
                }
                return AddValues(a, new Int32Value(Convert.ToInt32(b.GetValue())), c, d);
            }
        }
        // Doubles are added only when both sides are kind 22. The c and d flags play no part here,
        // so infinities and NaN pass through unchanged.
        if (a.GetKind() == 22 && b.GetKind() == 22)
        {
            DoubleValue obj = new DoubleValue();
            obj.SetDouble(((DoubleValue)(object)a).GetDouble() + ((DoubleValue)(object)b).GetDouble());
            return obj;
        }
        // An enum left operand is converted by its underlying width and sent through the whole
        // dispatch again. Enum + enum therefore takes two passes: the left side is converted
        // first, then the right.
        if (a.GetKind() == 19)
        {
            Type underlyingType3 = Enum.GetUnderlyingType(a.GetValue().GetType());
            if (underlyingType3 == typeof(long) || underlyingType3 == typeof(ulong))
            {
                return AddValues2(new Int64Value(Convert.ToInt64(a.GetValue())), b, c, d);
            }
            return AddValues2(new Int32Value(Convert.ToInt32(a.GetValue())), b, c, d);
        }
        // Reached for any pairing not listed above, for example int32 + double, double + int64, or
        // an object reference.
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Sorts exceptionClauses in place. The comparison delegate is built from
    /// SortOrder.Default.Compare2 on the first call and kept in SortOrder.SortComparison for later
    /// calls. PrepareFrames walks the clauses in this order, so the sort must happen after the
    /// clauses are read and before any frame is prepared.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void SortExceptionClauses()
    {
        SortArray(exceptionClauses, SortOrder.SortComparison ?? (SortOrder.SortComparison = SortOrder.Default.Compare2));
    }

    /// <summary>
    /// Reports work left to do: true while an exception is recorded, or, when none is, while the
    /// value stack still holds values.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private bool HasPendingWork()
    {
        if (currentException == null)
        {
            return valueStack.Count != 0;
        }
        return true;
    }

    /// <summary>
    /// Builds reflection lookup flags. Public and NonPublic are always included, and a selects
    /// Static when true or Instance when false, never both.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static BindingFlags BuildBindingFlags(bool a)
    {
        BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic;
        if (a)
        {
            bindingFlags |= BindingFlags.Static;
        }
        else
        {
            bindingFlags |= BindingFlags.Instance;
        }
        return bindingFlags;
    }

    /// <summary>
    /// Opcode slot that ignores its operand and forwards to ConvertToInt32 with false.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteBranchFalseCheck(ILInterpreter a, StackValue b)
    {
        a.ConvertToInt32(false);
    }

    /// <summary>
    /// Opcode slot that ignores its operand and calls LoadLocal with index 1.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteFirstArgument(ILInterpreter a, StackValue b)
    {
        a.LoadLocal(1);
    }

    /// <summary>
    /// Builds a readable signature string: the declaring type's full name, a looked-up separator,
    /// the member name, an opening string, the parameter type names joined by another looked-up
    /// separator, and a closing string.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private string DescribeMember(MethodContext a)
    {
        Type type = ResolveType(a.GetDeclaringTypeToken(), false);
        RetryState[] array = a.GetParameterEntries();
        string[] array2 = new string[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            // A parameter token that resolves to no type gives a null entry, which string.Join
            // writes as an empty string between separators.
            array2[i] = ResolveType(array[i].GetCount(), false)?.FullName;
        }
        string text = string.Join(StringResolver.Lookup(966134271), array2);
        return type.FullName + StringResolver.Lookup(966134216) + a.GetName() + StringResolver.Lookup(966134208) + text + StringResolver.Lookup(966134232);
    }

    /// <summary>
    /// Pops the right operand, then the left, and pushes ComputeBitwiseXor(left, right). The
    /// operand b is not used.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteEquals(ILInterpreter a, StackValue b)
    {
        StackValue a2 = a.PopValue();
        StackValue b2 = a.PopValue();
        a.PushValue(a.ComputeBitwiseXor(b2, a2));
    }

    /// <summary>
    /// Tests whether a supplied type a can bind to the parameter described by b. The match score
    /// comes back through c, which stays 0 when no type comparison is made.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private bool IsCompatibleParameter(Type a, MemberToken b, out int c)
    {
        c = 0;
        OptionNode optionNode = (OptionNode)(object)b.GetDefinition();
        // When the innermost element type of a is an open generic parameter, no type comparison is
        // possible. The parameter is accepted unless its definition is an OptionNode marked as not
        // optional.
        if (TypeHelpers.GetInnermostElementType(a).IsGenericParameter)
        {
            if (optionNode != null && !optionNode.GetIsOptional())
            {
                return false;
            }
            return true;
        }
        // Otherwise the parameter's type token is resolved, and TypeMatcher.MatchTypes decides
        // compatibility and sets the score in c.
        Type type = ResolveType(b.GetTypeToken(), false);
        if (!TypeMatcher.MatchTypes(a, type, out c))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Pops a value, converts it to a native-size IntPtr and pushes it as an IntPtrValue. a
    /// requests overflow-checked conversion, and flag records whether the process uses 4-byte
    /// pointers.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void PushNativeInt(bool a)
    {
        StackValue a2 = PopValue();
        bool flag = IntPtr.Size == 4;
        IntPtr value;
        switch (a2.GetKind())
        {
            case 21:
                {
                    // An int32 always fits in IntPtr, so both arms build the same value and no
                    // check is needed.
                    int num3 = ((Int32Value)(object)a2).GetInt32();
                    if (a)
                    {
                        value = new IntPtr(num3);
                    }
                    else
                    {
                        value = new IntPtr(num3);
                    }
                    break;
                }
            case 10:
                {
                    // On a 32-bit process, the checked cast rejects values outside the int range.
                    // The unchecked cast keeps the low 32 bits, so 0x1_0000_0005 becomes 5. On
                    // 64-bit the value passes through unchanged.
                    long num5 = ((Int64Value)(object)a2).GetInt64();
                    if (flag)
                    {
                        if (a)
                        {
                            checked
                            {
                                value = new IntPtr((int)num5);
                            }
                        }
                        else
                        {
                            value = new IntPtr((int)num5);
                        }
                    }
                    else if (a)
                    {
                        value = new IntPtr(num5);
                    }
                    else
                    {
                        value = new IntPtr(num5);
                    }
                    break;
                }
            case 22:
                {
                    // Doubles are truncated toward zero, so 3.9 becomes 3 and -3.9 becomes -3.
                    // Under a, NaN or a value outside the target width throws OverflowException.
                    double num = ((DoubleValue)(object)a2).GetDouble();
                    if (flag)
                    {
                        if (a)
                        {
                            checked
                            {
                                value = new IntPtr((int)num);
                            }
                        }
                        else
                        {
                            value = new IntPtr((int)num);
                        }
                    }
                    else if (a)
                    {
                        checked
                        {
                            value = new IntPtr((long)num);
                        }
                    }
                    else
                    {
                        value = new IntPtr((long)num);
                    }
                    break;
                }
            case 19:
                {
                    // The enum value is first taken as an unsigned 64-bit number, so
                    // Convert.ToUInt64 throws for a negative enum value whatever a is. Under a,
                    // the cast to long also rejects values above long.MaxValue.
                    if (a)
                    {
                        checked
                        {
                            value = new IntPtr((long)Convert.ToUInt64(((EnumOperand)(object)a2).GetEnumValue()));
                        }
                    }
                    else
                    {
                        value = new IntPtr((long)Convert.ToUInt64(((EnumOperand)(object)a2).GetEnumValue()));
                    }
                    break;
                }
            // Any other kind throws, including a value that is already a native int (kind 12).
            default:
                throw new InvalidOperationException();
        }
        IntPtrValue obj = new IntPtrValue();
        obj.SetIntPtr(value);
        PushValue(obj);
    }

    /// <summary>
    /// Opcode slot that ignores its operand and calls LoadIndirect for a long element type.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteConvI8(ILInterpreter a, StackValue b)
    {
        a.LoadIndirect(typeof(long));
    }

    /// <summary>
    /// Opcode slot that ignores its operand and calls LoadIndirect for a byte element type.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteConvU1(ILInterpreter a, StackValue b)
    {
        a.LoadIndirect(typeof(byte));
    }

    /// <summary>
    /// Reads one RetryState: an Int32 count and then a Boolean active flag. This order must match
    /// the serialized layout, because the reader is sequential.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private RetryState ReadExceptionClause2(StreamValueReader a)
    {
        RetryState state = new RetryState();
        state.SetCount(a.ReadInt32());
        state.SetActive(a.ReadBoolean());
        return state;
    }

    /// <summary>
    /// Prepares the interpreter to run a method body read from stream a. A non-null c overrides the
    /// start offset b with a value decoded by ReadEncodedLong. After that, the header, the method
    /// descriptor, the exception clauses and the IL bytes are read in that fixed order.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void LoadMethodBody(Stream a, long b, string c)
    {
        int num = GetHandlerId();
        StreamSource source = new StreamSource(a, num);
        BodyReader = new StreamValueReader(source);
        if (c != null)
        {
            b = ReadEncodedLong(c);
        }
        IByteSource byteSource = BodyReader.GetSource();
        // The Seek and the four sequential reads share the source's position. Locking the source
        // keeps them together as one unit against any other code that locks the same object.
        lock (byteSource)
        {
            byteSource.Seek(b, 0);
            ReadHeader(BodyReader);
            CurrentMethod = ReadExceptionClause(BodyReader);
            exceptionClauses = ReadValueArray(BodyReader);
            ilBytes = ReadBodyBytes(BodyReader);
        }
        // Sorting happens after the lock is released, because it only touches the array already
        // read into exceptionClauses.
        SortExceptionClauses();
    }

    /// <summary>
    /// Pops a value and converts it to ushort. Every branch is overflow-checked, so out-of-range
    /// input throws OverflowException instead of being truncated: int32 70000 or -1 throws, while
    /// 65535 passes. The result is zero-extended into an Int32Value.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
    [ExcludeFromCodeCoverage]
    private static void ExecuteConvU2(ILInterpreter a, StackValue b)
    {
        StackValue a2 = a.PopValue();
        ushort value;
        switch (a2.GetKind())
        {
            case 21:
                checked
                {
                    value = (ushort)((Int32Value)(object)a2).GetInt32();
                    break;
                }
            case 10:
                checked
                {
                    value = (ushort)((Int64Value)(object)a2).GetInt64();
                    break;
                }
            case 19:
                checked
                {
                    // Convert.ToUInt64 runs before the cast, so a negative enum value throws at
                    // the conversion step.
                    value = (ushort)Convert.ToUInt64(((EnumOperand)(object)a2).GetEnumValue());
                    break;
                }
            case 22:
                checked
                {
                    // Doubles are truncated before the range check: 65535.9 gives 65535, while
                    // 65536.0 or NaN throws.
                    value = (ushort)((DoubleValue)(object)a2).GetDouble();
                    break;
                }
            case 12:
                // A native int is read at the process pointer width before the checked narrowing.
                if (IntPtr.Size == 4)
                {
                    checked
                    {
                        value = (ushort)(int)((IntPtrValue)(object)a2).GetIntPtr();
                    }
                }
                else
                {
                    checked
                    {
                        value = (ushort)(long)((IntPtrValue)(object)a2).GetIntPtr();
                    }
                }
                break;
            default:
                throw new InvalidOperationException();
        }
        a.PushValue(new Int32Value(value));
    }

    /// <summary>
    /// Chooses virtual dispatch only for a virtual method whose declaring type is a strict base of
    /// the current method's declaring type. IsSubclassOf is false for the same type, so a virtual
    /// method declared on the current type itself returns false.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private bool IsVirtualDispatchNeeded(MethodBase a)
    {
        if (!a.IsVirtual)
        {
            return false;
        }
        if (ResolveType(CurrentMethod.GetDeclaringTypeToken(), true).IsSubclassOf(a.DeclaringType))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opcode slot that ignores its operand and calls LoadArrayElement with the object type.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteLoadDefault(ILInterpreter a, StackValue b)
    {
        a.LoadArrayElement(TypeHelpers.ObjectType);
    }

    /// <summary>
    /// Builds the stack of frames to run when control leaves protected code. a is the thrown
    /// object; null means an ordinary leave to target offset b. The clauses are scanned in sorted
    /// order, and only those whose try range contains currentOffset are considered. Because
    /// callFrames is a stack, frames pushed later are processed first by ProcessFrames.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed. Suppression is OK here.")]
    [ExcludeFromCodeCoverage]
    private void PrepareFrames(object a, uint b)
    {
        bool flag = a != null;
        pendingResult = a;
        if (flag)
        {
            // For an exception, any earlier frames are discarded. isVolatile stays true until a
            // matching typed clause is found.
            callFrames.Clear();
        }
        isVolatile = flag;
        if (!flag)
        {
            // For an ordinary leave, the jump to b is pushed first, so it sits at the bottom and
            // runs after every handler frame pushed above it.
            callFrames.Push(new CallFrame(b));
        }
        ExceptionClause[] array = exceptionClauses;
        foreach (ExceptionClause clause in array)
        {
            if (!IsInRange(currentOffset, clause.GetTryStart(), clause.GetTryEnd()))
            {
                continue;
            }
            switch (clause.GetHandlerType())
            {
                default:
                    continue;
                // Handler type 4 runs on both paths. On a leave it is skipped when the target b is
                // still inside the same try range, because no protected region is being exited.
                case 4:
                    if (!flag && IsInRange(b, clause.GetTryStart(), clause.GetTryEnd()))
                    {
                        continue;
                    }
                    callFrames.Push(new CallFrame(clause.GetHandlerOffset()));
                    continue;
                // Handler type 1 is pushed only while an exception is propagating.
                case 1:
                    if (!flag)
                    {
                        continue;
                    }
                    callFrames.Push(new CallFrame(clause.GetHandlerOffset()));
                    continue;
                // Handler type 2 starts at the filter offset and carries the exception object.
                case 2:
                    if (!flag)
                    {
                        continue;
                    }
                    callFrames.Push(new CallFrame(clause.GetFilterOffset(), a));
                    continue;
                case 0:
                    break;
            }
            // Handler type 0 needs a type match. The thrown object's runtime type must equal the
            // resolved catch type or derive from it; interfaces are not checked by IsSubclassOf.
            if (flag)
            {
                Type type = a.GetType();
                Type type2 = ResolveType(clause.GetCatchTypeToken(), true);
                if (type == type2 || type.IsSubclassOf(type2))
                {
                    // Every matching typed clause is pushed, because the scan does not stop at the
                    // first match. Any match clears isVolatile.
                    callFrames.Push(new CallFrame(clause.GetHandlerOffset(), a));
                    isVolatile = false;
                }
            }
        }
        ProcessFrames();
    }

    /// <summary>
    /// Pops a value and converts it to short with overflow checking. The result is sign-extended
    /// into an Int32Value.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteConvI2(ILInterpreter a, StackValue b)
    {
        StackValue a2 = a.PopValue();
        short value;
        switch (a2.GetKind())
        {
            case 21:
                checked
                {
                    // The int32 is reinterpreted as uint before the checked cast, so only 0 to
                    // 32767 are accepted. For example, -1 becomes 4294967295 and throws.
                    value = (short)(uint)((Int32Value)(object)a2).GetInt32();
                    break;
                }
            case 10:
                checked
                {
                    // Int64 values take the same route through ulong, so any negative input
                    // throws.
                    value = (short)(ulong)((Int64Value)(object)a2).GetInt64();
                    break;
                }
            case 19:
                checked
                {
                    value = (short)Convert.ToUInt64(((EnumOperand)(object)a2).GetEnumValue());
                    break;
                }
            case 22:
                checked
                {
                    // Doubles are cast directly, so negative values such as -5.5 give -5 and do
                    // not throw.
                    value = (short)((DoubleValue)(object)a2).GetDouble();
                    break;
                }
            // A native int is widened at pointer size, then reinterpreted as unsigned before the
            // checked cast, so negative pointers throw.
            case 12:
                if (IntPtr.Size == 4)
                {
                    checked
                    {
                        value = (short)(uint)(int)((IntPtrValue)(object)a2).GetIntPtr();
                    }
                }
                else
                {
                    checked
                    {
                        value = (short)(ulong)(long)((IntPtrValue)(object)a2).GetIntPtr();
                    }
                }
                break;
            default:
                throw new InvalidOperationException();
        }
        a.PushValue(new Int32Value(value));
    }

    /// <summary>
    /// Pops the right operand, then the left, and pushes ComputeBitwiseAnd(left, right).
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteAnd(ILInterpreter a, StackValue b)
    {
        StackValue a2 = a.PopValue();
        StackValue b2 = a.PopValue();
        a.PushValue(a.ComputeBitwiseAnd(b2, a2));
    }

    /// <summary>
    /// Emits a delegate of shape (object target, ArgumentType args) returning object that calls
    /// member a directly. b selects callvirt over call. skipVisibility lets the emitted code reach
    /// non-public members.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static CachedHandler CreateInvokerDelegate(MethodBase a, bool b)
    {
        LocalBuilder[] array = null;
        Type[] array3;
        DynamicMethod dynamicMethod = null;
        if (dynamicMethod == null)
        {
            dynamicMethod = new DynamicMethod(string.Empty, TypeHelpers.ObjectType, new Type[2] { TypeHelpers.ObjectType, ArgumentType }, typeof(ILInterpreter).Module, skipVisibility: true);
        }
        ILGenerator iLGenerator = dynamicMethod.GetILGenerator();
        ParameterInfo[] parameters = a.GetParameters();
        array3 = new Type[parameters.Length];
        bool flag = false;
        // Parameter types are collected with ByRef stripped, so each local holds the referenced
        // value. flag records whether any by-ref parameter exists.
        for (int i = 0; i < parameters.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            if (type.IsByRef)
            {
                flag = true;
                type = type.GetElementType();
            }
            array3[i] = type;
        }
        array = new LocalBuilder[array3.Length];
        if (array.Length != 0)
        {
            dynamicMethod.InitLocals = true;
        }
        for (int j = 0; j < array3.Length; j++)
        {
            array[j] = iLGenerator.DeclareLocal(array3[j]);
        }
        // Each args[k] is loaded from the array, unboxed or cast to its parameter type, and stored
        // into local k before the call.
        for (int k = 0; k < array3.Length; k++)
        {
            iLGenerator.Emit(OpCodes.Ldarg_1);
            EmitLoadInt32(iLGenerator, k);
            iLGenerator.Emit(OpCodes.Ldelem_Ref);
            EmitUnboxOrCast(iLGenerator, array3[k]);
            iLGenerator.Emit(OpCodes.Stloc, array[k]);
        }
        // With by-ref parameters the call is wrapped in try/finally. Updated locals are then
        // copied back into the args array even if the callee throws.
        if (flag)
        {
            iLGenerator.BeginExceptionBlock();
        }
        if (!a.IsStatic && !a.IsConstructor)
        {
            iLGenerator.Emit(OpCodes.Ldarg_0);
            Type declaringType = a.DeclaringType;
            // For a value-type target, Unbox yields a pointer into the boxed object, so the callee
            // changes that box in place. A virtual call is not used in this case.
            if (declaringType.IsValueType)
            {
                iLGenerator.Emit(OpCodes.Unbox, declaringType);
                b = false;
            }
            else
            {
                EmitCastIfNeeded(iLGenerator, declaringType);
            }
        }
        for (int l = 0; l < array3.Length; l++)
        {
            // By-ref parameters receive the address of their local, so changes made by the callee
            // land in the local that the finally block copies back.
            if (parameters[l].ParameterType.IsByRef)
            {
                iLGenerator.Emit(OpCodes.Ldloca_S, array[l]);
            }
            else
            {
                iLGenerator.Emit(OpCodes.Ldloc, array[l]);
            }
        }
        // Constructors are called with newobj, and the new instance is boxed when it is a value
        // type, so the delegate always returns an object.
        if (a.IsConstructor)
        {
            iLGenerator.Emit(OpCodes.Newobj, (ConstructorInfo)a);
            EmitBoxIfNeeded(iLGenerator, a.DeclaringType);
        }
        else
        {
            MethodInfo methodInfo = (MethodInfo)a;
            if (!b || a.IsStatic)
            {
                iLGenerator.EmitCall(OpCodes.Call, methodInfo, null);
            }
            else
            {
                iLGenerator.EmitCall(OpCodes.Callvirt, methodInfo, null);
            }
            // Void methods return null; other return values are boxed when needed.
            if (methodInfo.ReturnType == VoidType)
            {
                iLGenerator.Emit(OpCodes.Ldnull);
            }
            else
            {
                EmitBoxIfNeeded(iLGenerator, methodInfo.ReturnType);
            }
        }
        if (flag)
        {
            // The result is stored in a local before the finally block, because leaving a
            // protected region requires an empty evaluation stack.
            LocalBuilder localBuilder = iLGenerator.DeclareLocal(TypeHelpers.ObjectType);
            iLGenerator.Emit(OpCodes.Stloc, localBuilder);
            iLGenerator.BeginFinallyBlock();
            for (int m = 0; m < array3.Length; m++)
            {
                if (parameters[m].ParameterType.IsByRef)
                {
                    iLGenerator.Emit(OpCodes.Ldarg_1);
                    EmitLoadInt32(iLGenerator, m);
                    iLGenerator.Emit(OpCodes.Ldloc, array[m]);
                    // Value types and types built on generic parameters are boxed before they are
                    // written into the object array.
                    if (array[m].LocalType.IsValueType || TypeHelpers.GetInnermostElementType(array[m].LocalType).IsGenericParameter)
                    {
                        iLGenerator.Emit(OpCodes.Box, array[m].LocalType);
                    }
                    iLGenerator.Emit(OpCodes.Stelem_Ref);
                }
            }
            iLGenerator.EndExceptionBlock();
            iLGenerator.Emit(OpCodes.Ldloc, localBuilder);
        }
        iLGenerator.Emit(OpCodes.Ret);
        return (CachedHandler)dynamicMethod.CreateDelegate(typeof(CachedHandler));
    }

    /// <summary>
    /// Reads one metadata entry. The leading byte selects the kind: 0 named string, 1 field
    /// reference, 2 method reference, 3 call site, 4 option node. Any other tag throws
    /// ArgumentOutOfRangeException. The fields of each kind are read in the fixed order shown,
    /// which must match the writer.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private ConfigBase ReadMetadataEntry(StreamValueReader a)
    {
        switch (a.ReadByte())
        {
            case 4:
                {
                    OptionNode optionNode = new OptionNode();
                    optionNode.SetLabel(a.ReadString());
                    optionNode.SetIsHidden(a.ReadBoolean());
                    optionNode.SetIsOptional(a.ReadBoolean());
                    // Maximum is read before minimum.
                    optionNode.SetMaximum(a.ReadInt32());
                    optionNode.SetMinimum(a.ReadInt32());
                    // Counts use 7-bit variable-length encoding, so 300 takes two bytes. Each
                    // following Int32 is wrapped as a MemberToken of kind 1.
                    int optionCount = a.Read7BitEncodedInt();
                    MemberToken[] options = new MemberToken[optionCount];
                    for (int i = 0; i < optionCount; i++)
                    {
                        MemberToken option = new MemberToken();
                        option.SetKind(1);
                        option.SetToken(a.ReadInt32());
                        options[i] = option;
                    }
                    optionNode.SetOptions(options);
                    return optionNode;
                }
            case 1:
                {
                    FieldRefToken fieldRef = new FieldRefToken();
                    MemberToken declaringType = new MemberToken();
                    declaringType.SetKind(1);
                    declaringType.SetToken(a.ReadInt32());
                    fieldRef.SetDeclaringType(declaringType);
                    fieldRef.SetName(a.ReadString());
                    fieldRef.SetIsStatic(a.ReadBoolean());
                    return fieldRef;
                }
            case 3:
                {
                    CallSite callSite = new CallSite();
                    callSite.SetMethodToken(a.ReadInt32());
                    callSite.SetSignatureToken(a.ReadInt32());
                    return callSite;
                }
            case 2:
                {
                    MethodReference methodReference = new MethodReference();
                    MemberToken declaringType = new MemberToken();
                    declaringType.SetKind(1);
                    declaringType.SetToken(a.ReadInt32());
                    methodReference.SetDeclaringType(declaringType);
                    // After the declaring type token come a flags byte, the name and the return
                    // type token. Then a counted list of parameter type tokens follows, and
                    // finally a counted list of generic argument tokens.
                    methodReference.SetFlags(a.ReadByte());
                    methodReference.SetName(a.ReadString());
                    MemberToken returnType = new MemberToken();
                    returnType.SetKind(1);
                    returnType.SetToken(a.ReadInt32());
                    methodReference.SetReturnType(returnType);
                    int parameterCount = a.Read7BitEncodedInt();
                    MemberToken[] parameterTypes = new MemberToken[parameterCount];
                    for (int j = 0; j < parameterCount; j++)
                    {
                        MemberToken parameterType = new MemberToken();
                        parameterType.SetKind(1);
                        parameterType.SetToken(a.ReadInt32());
                        parameterTypes[j] = parameterType;
                    }
                    methodReference.SetParameterTypes(parameterTypes);
                    int genericCount = a.Read7BitEncodedInt();
                    MemberToken[] genericArguments = new MemberToken[genericCount];
                    for (int k = 0; k < genericCount; k++)
                    {
                        MemberToken genericArgument = new MemberToken();
                        genericArgument.SetKind(1);
                        genericArgument.SetToken(a.ReadInt32());
                        genericArguments[k] = genericArgument;
                    }
                    methodReference.SetGenericArguments(genericArguments);
                    return methodReference;
                }
            case 0:
                {
                    NamedValue namedValue = new NamedValue();
                    namedValue.SetValue(a.ReadString());
                    return namedValue;
                }
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Opcode slot that ignores its operand and pushes the Int32 value 3.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteLeaveRegion(ILInterpreter a, StackValue b)
    {
        a.PushInt32(3);
    }

    /// <summary>
    /// Pops the right operand, then the left, and branches to the operand's unsigned target when
    /// the test holds. Otherwise execution falls through.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteBranchIfNotLess(ILInterpreter a, StackValue b)
    {
        StackValue a2 = a.PopValue();
        StackValue b2 = a.PopValue();
        // For doubles the test is !IsGreaterThan, which is true when left <= right or when either
        // side is NaN. Other kinds use !IsGreaterThanOrUnordered instead.
        bool num = ((b2.GetKind() == 22) ? (!IsGreaterThan(b2, a2)) : (!IsGreaterThanOrUnordered(b2, a2)));
        if (num)
        {
            uint num2 = ((UnsignedIntVariant)(object)b).GetValue();
            a.SetPendingUnsigned(num2);
        }
    }

    /// <summary>
    /// Computes the bitwise complement. For example, int32 5 gives -6, and int64 0 gives -1.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
    [ExcludeFromCodeCoverage]
    private StackValue ExecuteNot(StackValue a)
    {
        switch (a.GetKind())
        {
            case 21:
                {
                    int num = ((Int32Value)(object)a).GetInt32();
                    Int32Value int32Value = new Int32Value();
                    int32Value.SetInt32(~num);
                    return int32Value;
                }
            case 10:
                {
                    long num2 = ((Int64Value)(object)a).GetInt64();
                    Int64Value int64Value = new Int64Value();
                    int64Value.SetInt64(~num2);
                    return int64Value;
                }
            case 19:
                {
                    // An enum is complemented at its underlying width and comes back as a plain
                    // Int32Value or Int64Value, not as an enum.
                    Type underlyingType = Enum.GetUnderlyingType(a.GetValue().GetType());
                    if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                    {
                        return new Int64Value(~Convert.ToInt64(a.GetValue()));
                    }
                    return new Int32Value(~Convert.ToInt32(a.GetValue()));
                }
            default:
                // Doubles and references have no complement and throw.
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Mirrors ExecuteBranchIfNotLess with the two predicates swapped. Doubles use
    /// !IsGreaterThanOrUnordered, and other kinds use !IsGreaterThan, so integers branch when left
    /// &lt;= right.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteBranchIfNotGreaterOrEqual(ILInterpreter a, StackValue b)
    {
        StackValue a2 = a.PopValue();
        StackValue b2 = a.PopValue();
        bool num = ((b2.GetKind() == 22) ? (!IsGreaterThanOrUnordered(b2, a2)) : (!IsGreaterThan(b2, a2)));
        if (num)
        {
            uint num2 = ((UnsignedIntVariant)(object)b).GetValue();
            a.SetPendingUnsigned(num2);
        }
    }

    /// <summary>
    /// Returns a fixed constant that does not depend on instance state.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private int GetFormatVersion()
    {
        return 733277620;
    }

    /// <summary>
    /// Opcode slot that ignores its operand and calls ExecuteBinaryOperation with both flags set.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteTailCall(ILInterpreter a, StackValue b)
    {
        a.ExecuteBinaryOperation(true, true);
    }

    /// <summary>
    /// Shifts a right by b. c selects a logical (unsigned) shift; otherwise the shift is arithmetic
    /// and keeps the sign. Example: -8 &gt;&gt; 1 gives -4 when arithmetic and 2147483644
    /// (0x7FFFFFFC) when logical.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
    [ExcludeFromCodeCoverage]
    private static StackValue ExecuteShiftRight(StackValue a, StackValue b, bool c)
    {
        if (a.GetKind() == 21)
        {
            if (b.GetKind() == 21)
            {
                int result;
                if (!c)
                {
                    int num2 = ((Int32Value)(object)a).GetInt32();
                    result = ((Int32Value)(object)b).GetInt32();
                    // C# masks the shift count to 5 bits for int and 6 bits for long, so an int32
                    // shifted by 33 moves by 1.
                    return new Int32Value(num2 >> result);
                }
                int num3 = ((Int32Value)(object)a).GetInt32();
                int num4 = ((Int32Value)(object)b).GetInt32();
                return new Int32Value((int)((uint)num3 >> num4));
            }
            // An enum shift count is converted to int32. An int64 shift count matches no branch
            // and ends at the throw.
            if (b.GetKind() == 19)
            {
                return ExecuteShiftRight(a, new Int32Value(Convert.ToInt32(b.GetValue())), c);
            }
        }
        if (a.GetKind() == 10)
        {
            if (b.GetKind() == 21)
            {
                int result;
                if (!c)
                {
                    long num5 = ((Int64Value)(object)a).GetInt64();
                    result = ((Int32Value)(object)b).GetInt32();
                    return new Int64Value(num5 >> result);
                }
                long num6 = ((Int64Value)(object)a).GetInt64();
                int num7 = ((Int32Value)(object)b).GetInt32();
                return new Int64Value((long)((ulong)num6 >> num7));
            }
            if (b.GetKind() == 19)
            {
                return ExecuteShiftRight(a, new Int32Value(Convert.ToInt32(b.GetValue())), c);
            }
        }
        // An enum value being shifted is converted by its underlying width, and the shift runs
        // again on the plain integer.
        if (a.GetKind() == 19)
        {
            Type underlyingType = Enum.GetUnderlyingType(a.GetValue().GetType());
            if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
            {
                return ExecuteShiftRight(new Int64Value(Convert.ToInt64(a.GetValue())), b, c);
            }
            return ExecuteShiftRight(new Int32Value(Convert.ToInt32(a.GetValue())), b, c);
        }
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Pops an Int32Value and, when it is non-zero, pushes a frame that resumes at Offset with
    /// pendingResult and clears isVolatile. ProcessFrames runs in both cases, so any frames already
    /// queued are processed even when the condition is zero.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void ExecuteBranchIfTrue(StackValue a)
    {
        int num = ((Int32Value)(object)PopValue()).GetInt32();
        if (num != 0)
        {
            callFrames.Push(new CallFrame(Offset, pendingResult));
            isVolatile = false;
        }
        ProcessFrames();
    }

    /// <summary>
    /// Unconditional branch: the operand's unsigned value becomes the pending target.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteBranch(ILInterpreter a, StackValue b)
    {
        uint num = ((UnsignedIntVariant)(object)b).GetValue();
        a.SetPendingUnsigned(num);
    }

    /// <summary>
    /// Opcode slot that ignores its operand and calls LoadArrayElement for sbyte elements.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteConvI1(ILInterpreter a, StackValue b)
    {
        a.LoadArrayElement(typeof(sbyte));
    }

    /// <summary>
    /// Opcode slot that ignores its operand and calls ConvertToUInt16 with false.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteConvUnsignedSmall(ILInterpreter a, StackValue b)
    {
        a.ConvertToUInt16(false);
    }

    /// <summary>
    /// Pops the right operand, then the left, and pushes AddValues2(left, right). a turns on
    /// overflow checking and b selects unsigned arithmetic.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void ExecuteAddWithFlags(bool a, bool b)
    {
        StackValue a2 = PopValue();
        StackValue b2 = PopValue();
        PushValue(AddValues2(b2, a2, a, b));
    }

    /// <summary>
    /// Reads a length-prefixed byte block: an Int32 count, then that many bytes. A negative count
    /// makes the array allocation throw OverflowException.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static byte[] ReadBodyBytes(StreamValueReader a)
    {
        int num = a.ReadInt32();
        byte[] array = new byte[num];
        a.Read(array, 0, num);
        return array;
    }

    /// <summary>
    /// Computes the remainder of two values that must both be Int64Value. c selects unsigned
    /// division. A zero divisor throws DivideByZeroException.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static StackValue ExecuteRemainder(StackValue a, StackValue b, bool c)
    {
        if (!c)
        {
            // The signed remainder takes the sign of the dividend: -7 % 3 is -1.
            long num = ((Int64Value)(object)a).GetInt64();
            long num2 = ((Int64Value)(object)b).GetInt64();
            return new Int64Value(num % num2);
        }
        // The unsigned remainder reinterprets the bits first, so -7 becomes 18446744073709551609,
        // and that value % 3 gives 0.
        long num3 = ((Int64Value)(object)a).GetInt64();
        ulong num4 = (ulong)((Int64Value)(object)b).GetInt64();
        return new Int64Value((long)((ulong)num3 % num4));
    }

    /// <summary>
    /// Opcode slot that ignores its operand and calls StoreThroughReference.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteReturn(ILInterpreter a, StackValue b)
    {
        a.StoreThroughReference();
    }

    /// <summary>
    /// Pops a value and converts it to sbyte. With a set the conversion is checked and throws
    /// OverflowException out of range; without it only the low 8 bits are kept. Example: 200
    /// becomes -56 unchecked and throws when checked. The result is sign-extended into an
    /// Int32Value.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
    [ExcludeFromCodeCoverage]
    private void ExecuteConvSByte(bool a)
    {
        StackValue a2 = PopValue();
        sbyte value;
        switch (a2.GetKind())
        {
            case 21:
                if (a)
                {
                    checked
                    {
                        value = (sbyte)((Int32Value)(object)a2).GetInt32();
                        break;
                    }
                }
                value = (sbyte)((Int32Value)(object)a2).GetInt32();
                break;
            case 10:
                if (a)
                {
                    checked
                    {
                        value = (sbyte)((Int64Value)(object)a2).GetInt64();
                        break;
                    }
                }
                value = (sbyte)((Int64Value)(object)a2).GetInt64();
                break;
            case 19:
                if (a)
                {
                    checked
                    {
                        // Enum values pass through Convert.ToUInt64 first, so negative enums throw
                        // even without a. Under a, enums are therefore limited to 0 through 127.
                        value = (sbyte)Convert.ToUInt64(((EnumOperand)(object)a2).GetEnumValue());
                        break;
                    }
                }
                value = (sbyte)Convert.ToUInt64(((EnumOperand)(object)a2).GetEnumValue());
                break;
            case 22:
                if (a)
                {
                    checked
                    {
                        // Doubles are truncated toward zero, so -1.7 gives -1. Under a, NaN or a
                        // value outside -128 to 127 after truncation throws.
                        value = (sbyte)((DoubleValue)(object)a2).GetDouble();
                        break;
                    }
                }
                value = (sbyte)((DoubleValue)(object)a2).GetDouble();
                break;
            case 12:
                // A native int is read at pointer width before narrowing, with or without a check.
                if (IntPtr.Size == 4)
                {
                    if (a)
                    {
                        checked
                        {
                            value = (sbyte)(int)((IntPtrValue)(object)a2).GetIntPtr();
                            break;
                        }
                    }
                    value = (sbyte)(int)((IntPtrValue)(object)a2).GetIntPtr();
                    break;
                }
                if (a)
                {
                    checked
                    {
                        value = (sbyte)(long)((IntPtrValue)(object)a2).GetIntPtr();
                        break;
                    }
                }
                value = (sbyte)(long)((IntPtrValue)(object)a2).GetIntPtr();
                break;
            default:
                throw new InvalidOperationException();
        }
        Int32Value int32Value = new Int32Value();
        int32Value.SetInt32(value);
        PushValue(int32Value);
    }

    /// <summary>
    /// Records the thrown object when it is an Exception, then hands it to ThrowException. Objects
    /// that are not exceptions skip the recording step but are still thrown.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void HandleException(object a)
    {
        if (a is Exception a2)
        {
            RecordException(a2);
        }
        ThrowException(a);
    }

    /// <summary>
    /// Returns true as soon as any parameter is passed by reference. A method with no parameters
    /// returns false.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static bool HasByRefParameter(MethodBase a)
    {
        ParameterInfo[] parameters = a.GetParameters();
        foreach (ParameterInfo parameterInfo in parameters)
        {
            if (parameterInfo.ParameterType.IsByRef)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Pops the right operand, then the left, and branches to the operand's unsigned target when
    /// ValuesEqual(left, right) holds.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteBranchIfEquals(ILInterpreter a, StackValue b)
    {
        StackValue a2 = a.PopValue();
        if (ValuesEqual(a.PopValue(), a2))
        {
            uint num = ((UnsignedIntVariant)(object)b).GetValue();
            a.SetPendingUnsigned(num);
        }
    }

    /// <summary>
    /// Does nothing and leaves the value stack unchanged; the operand is ignored.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteNop(ILInterpreter a, StackValue b)
    {
    }

    /// <summary>
    /// Subtracts b from a with the same widening rules as AddValues2. The order matters: a is the
    /// left operand. c turns on overflow checking and d selects unsigned arithmetic. Int64 cases
    /// are handled by SubtractValues.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
    [ExcludeFromCodeCoverage]
    private static StackValue SubtractValues2(StackValue a, StackValue b, bool c, bool d)
    {
        if (a.GetKind() == 21)
        {
            if (b.GetKind() == 21)
            {
                int num;
                int num2;
                if (!d)
                {
                    num = ((Int32Value)(object)a).GetInt32();
                    num2 = ((Int32Value)(object)b).GetInt32();
                    if (c)
                    {
                        checked
                        {
                            return new Int32Value(num - num2);
                        }
                    }
                    return new Int32Value(num - num2);
                }
                // Unsigned path. 3 - 5 throws OverflowException when c is set, and otherwise wraps
                // to 0xFFFFFFFE, which is stored as int -2.
                uint num3 = (uint)((Int32Value)(object)a).GetInt32();
                uint num4 = (uint)((Int32Value)(object)b).GetInt32();
                uint value;
                if (c)
                {
                    checked
                    {
                        value = num3 - num4;
                    }
                }
                else
                {
                    value = num3 - num4;
                }
                return new Int32Value((int)value);
            }
            if (b.GetKind() == 10)
            {
                return SubtractValues(new Int64Value(((Int32Value)(object)a).GetInt32()), b, c, d);
            }
            if (b.GetKind() == 19)
            {
                Type underlyingType = Enum.GetUnderlyingType(b.GetValue().GetType());
                if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                {
                    return SubtractValues(new Int64Value(((Int32Value)(object)a).GetInt32()), new Int64Value(Convert.ToInt64(b.GetValue())), c, d);
                }
                return SubtractValues2(a, new Int32Value(Convert.ToInt32(b.GetValue())), c, d);
            }
        }
        if (a.GetKind() == 10)
        {
            if (b.GetKind() == 10)
            {
                return SubtractValues(a, b, c, d);
            }
            if (b.GetKind() == 21)
            {
                return SubtractValues(a, new Int64Value(((Int32Value)(object)b).GetInt32()), c, d);
            }
            if (b.GetKind() == 19)
            {
                Type underlyingType2 = Enum.GetUnderlyingType(b.GetValue().GetType());
                if (underlyingType2 == typeof(long) || underlyingType2 == typeof(ulong))
                {
                    return SubtractValues(a, new Int64Value(Convert.ToInt64(b.GetValue())), c, d);
                }
                return SubtractValues(a, new Int32Value(Convert.ToInt32(b.GetValue())), c, d);
            }
        }
        // Doubles are subtracted only when both are kind 22, with no overflow check.
        if (a.GetKind() == 22 && b.GetKind() == 22)
        {
            DoubleValue obj = new DoubleValue();
            obj.SetDouble(((DoubleValue)(object)a).GetDouble() - ((DoubleValue)(object)b).GetDouble());
            return obj;
        }
        // An enum left operand is reduced by its underlying width and the subtraction runs again.
        if (a.GetKind() == 19)
        {
            Type underlyingType3 = Enum.GetUnderlyingType(a.GetValue().GetType());
            if (underlyingType3 == typeof(long) || underlyingType3 == typeof(ulong))
            {
                return SubtractValues2(new Int64Value(Convert.ToInt64(a.GetValue())), b, c, d);
            }
            return SubtractValues2(new Int32Value(Convert.ToInt32(a.GetValue())), b, c, d);
        }
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Opcode slot that ignores its operand and calls ConvertToUInt16 with true.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteUnalignedPrefix(ILInterpreter a, StackValue b)
    {
        a.ConvertToUInt16(true);
    }

    /// <summary>
    /// Main execution loop, which stops at the end offset captured from argumentOffset or when
    /// halted is set. a is false on the outermost call. On the first exception that call recurses
    /// once with true and then returns, so the nested call handles all later exceptions.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
    [ExcludeFromCodeCoverage]
    private void RunLoop(bool a)
    {
        uint num = argumentOffset;
        while (true)
        {
            try
            {
                while (!halted)
                {
                    // A pending jump is applied before the end check. The stream is moved to the
                    // target and the instruction there runs even if the target is at or past the
                    // end offset.
                    if (pendingJumpTarget.HasValue)
                    {
                        Offset = pendingJumpTarget.Value;
                        SeekToOffset(Offset);
                        pendingJumpTarget = null;
                    }
                    else if (Offset >= num)
                    {
                        break;
                    }
                    ExecuteInlineCall();
                }
            }
            catch (Exception obj)
            {
                object obj2 = obj;
                PrepareFrames(obj2, 0u);
                if (!a)
                {
                    RunLoop(true);
                    break;
                }
                // In the nested call, execution resumes in the same loop after the frames are
                // prepared. The loop keeps catching and handling exceptions until it ends
                // normally.
                continue;
            }
            break;
        }
    }

    /// <summary>
    /// Builds a reference to an array element rather than allocating an array. The operand is a
    /// type token for the element type. The index is read from the stack first and the array is
    /// popped beneath it. The pushed ArrayElement holds the array, the element type and the index.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteNewArray(ILInterpreter a, StackValue b)
    {
        int num = ((Int32Value)(object)b).GetInt32();
        Type type = a.ResolveType(num, true);
        long num2 = a.ReadStackAsLong();
        Array value = (Array)a.PopValue().GetValue();
        ILInterpreter interpreter = a;
        ArrayElement element = new ArrayElement();
        element.SetArray(value);
        element.SetValueType(type);
        element.SetIndex(num2);
        interpreter.PushValue(element);
    }

    /// <summary>
    /// Calls member a on target b with arguments c. d requests virtual dispatch. When dynamic
    /// methods are unavailable, plain reflection is always used. Otherwise a delegate cached under
    /// (a, d) is used once it exists.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static object InvokeMethod(MethodBase a, object b, object[] c, bool d)
    {
        if (!DynamicCodeSupport.IsDynamicMethodSupported)
        {
            return InvokeConstructorOrMethod(a, b, c);
        }
        MethodKey key = new MethodKey(a, d);
        CachedHandler handler = TryGetCachedHandler(key);
        if (handler == null)
        {
            int value;
            // Counts reflection calls per method, capped at 50. The count read before the
            // increment decides: calls 1 to 50 see 0 to 49, and call 51 sees 50 and compiles a
            // delegate.
            lock (methodCallCounts)
            {
                methodCallCounts.TryGetValue(a, out value);
                if (value < 50)
                {
                    methodCallCounts[a] = value + 1;
                }
            }
            // A delegate is also built at once when reflection cannot express the call.
            // Reflection's Invoke rejects a null target on an instance method, while the emitted
            // non-virtual call passes null as this. By-ref parameters and VarArgs methods also
            // force the delegate path.
            bool flag = ((value >= 50) || (!d && b == null && !a.IsStatic && !a.IsConstructor) || HasByRefParameter(a) || (a.CallingConvention & CallingConventions.Any) == CallingConventions.VarArgs);
            if (!flag)
            {
                return InvokeConstructorOrMethod(a, b, c);
            }
            handler = GetOrCreateHandler(key);
            // Once a delegate exists, the call counter is no longer needed and is removed. Later
            // calls find the delegate through TryGetCachedHandler.
            lock (methodCallCounts)
            {
                methodCallCounts.Remove(a);
            }
        }
        return handler(b, c);
    }

    /// <summary>
    /// Offsets are absolute, while the code stream is positioned relative to baseOffset. For
    /// example, with a base of 100, offset 130 seeks to position 30.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void SeekToOffset(long a)
    {
        codeStream.GetSource().SetPosition(a - baseOffset);
    }

    /// <summary>
    /// The operand is a field token, resolved through a cache. The field is read as static with a
    /// null target and wrapped by StackValue.Create using the field's declared type.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteLoadStaticField(ILInterpreter a, StackValue b)
    {
        int num = ((Int32Value)(object)b).GetInt32();
        FieldInfo fieldInfo = a.ResolveFieldCached(num);
        a.PushValue(StackValue.Create(fieldInfo.GetValue(null), fieldInfo.FieldType));
    }

    /// <summary>
    /// Pops a MethodReferenceValue and calls its method through CallMethod with false.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteLoadMethodToken(ILInterpreter a, StackValue b)
    {
        MethodBase a2 = ((MethodReferenceValue)(object)a.PopValue()).GetMethod();
        a.CallMethod(a2, false);
    }

    /// <summary>
    /// Pops the right operand, then the left, and branches when IsLessThan2(left, right) is false.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteBranchIfNotEqual(ILInterpreter a, StackValue b)
    {
        StackValue a2 = a.PopValue();
        if (!IsLessThan2(a.PopValue(), a2))
        {
            uint num = ((UnsignedIntVariant)(object)b).GetValue();
            a.SetPendingUnsigned(num);
        }
    }

    /// <summary>
    /// Opcode slot that ignores its operand and calls StoreArrayElementOfType for double elements.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteConvR8(ILInterpreter a, StackValue b)
    {
        a.StoreArrayElementOfType(typeof(double));
    }

    /// <summary>
    /// Pops a value and converts it to ulong, stored in an Int64Value with the same bits. Integer
    /// inputs are reinterpreted without checks: int32 -1 is zero-extended through uint to
    /// 4294967295, and int64 -1 becomes 0xFFFFFFFFFFFFFFFF.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
    [ExcludeFromCodeCoverage]
    private static void ExecuteConvU8(ILInterpreter a, StackValue b)
    {
        StackValue a2 = a.PopValue();
        ulong value;
        switch (a2.GetKind())
        {
            case 21:
                value = (uint)((Int32Value)(object)a2).GetInt32();
                break;
            case 10:
                value = (ulong)((Int64Value)(object)a2).GetInt64();
                break;
            case 19:
                // Convert.ToUInt64 throws OverflowException for a negative enum value.
                value = Convert.ToUInt64(((EnumOperand)(object)a2).GetEnumValue());
                break;
            case 22:
                // Doubles are checked: -1.0, NaN and 1e20 (above ulong.MaxValue) throw.
                checked
                {
                    value = (ulong)((DoubleValue)(object)a2).GetDouble();
                    break;
                }
            case 12:
                if (IntPtr.Size == 4)
                {
                    value = (uint)(int)((IntPtrValue)(object)a2).GetIntPtr();
                }
                else
                {
                    value = (ulong)(long)((IntPtrValue)(object)a2).GetIntPtr();
                }
                break;
            default:
                throw new InvalidOperationException();
        }
        a.PushValue(new Int64Value((long)value));
    }

    /// <summary>
    /// Opcode slot that always throws NotSupportedException with a looked-up message.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteUnsupported(ILInterpreter a, StackValue b)
    {
        throw new NotSupportedException(StringResolver.Lookup(966133774));
    }

    /// <summary>
    /// Pops the right operand, then the left, and pushes SubtractValues2(left, right). a turns on
    /// overflow checking and b selects unsigned arithmetic.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void ExecuteSubtractWithFlags(bool a, bool b)
    {
        StackValue a2 = PopValue();
        StackValue b2 = PopValue();
        PushValue(SubtractValues2(b2, a2, a, b));
    }

    /// <summary>
    /// Tests left &lt; right. An int64 left operand widens an int32 or enum right operand. An int32
    /// left operand converts only an enum right operand, and an enum left operand is widened to
    /// int64 and tested again.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static bool IsLessThan(StackValue a, StackValue b)
    {
        bool result = false;
        switch (a.GetKind())
        {
            case 21:
                if (b.GetKind() == 19)
                {
                    return IsLessThan(a, new Int32Value(Convert.ToInt32(((EnumOperand)(object)b).GetEnumValue())));
                }
                result = ((Int32Value)(object)a).GetInt32() < ((Int32Value)(object)b).GetInt32();
                break;
            case 10:
                if (b.GetKind() == 19)
                {
                    return IsLessThan(a, new Int64Value(Convert.ToInt64(((EnumOperand)(object)b).GetEnumValue())));
                }
                if (b.GetKind() == 21)
                {
                    return IsLessThan(a, new Int64Value(((Int32Value)(object)b).GetInt32()));
                }
                result = ((Int64Value)(object)a).GetInt64() < ((Int64Value)(object)b).GetInt64();
                break;
            case 19:
                return IsLessThan(new Int64Value(Convert.ToInt64(((EnumOperand)(object)a).GetEnumValue())), b);
            case 22:
                // Any comparison with NaN is false.
                result = ((DoubleValue)(object)a).GetDouble() < ((DoubleValue)(object)b).GetDouble();
                break;
            // Kind 20 and any kind not listed give false.
            case 20:
                break;
        }
        return result;
    }

    /// <summary>
    /// Tests left &gt; right with the same widening rules as IsLessThan.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
    [ExcludeFromCodeCoverage]
    private static bool IsGreaterThan(StackValue a, StackValue b)
    {
        bool result = false;
        switch (a.GetKind())
        {
            case 21:
                if (b.GetKind() == 19)
                {
                    return IsGreaterThan(a, new Int32Value(Convert.ToInt32(((EnumOperand)(object)b).GetEnumValue())));
                }
                result = ((Int32Value)(object)a).GetInt32() > ((Int32Value)(object)b).GetInt32();
                break;
            case 10:
                if (b.GetKind() == 19)
                {
                    return IsGreaterThan(a, new Int64Value(Convert.ToInt64(((EnumOperand)(object)b).GetEnumValue())));
                }
                if (b.GetKind() == 21)
                {
                    return IsGreaterThan(a, new Int64Value(((Int32Value)(object)b).GetInt32()));
                }
                result = ((Int64Value)(object)a).GetInt64() > ((Int64Value)(object)b).GetInt64();
                break;
            case 19:
                return IsGreaterThan(new Int64Value(Convert.ToInt64(((EnumOperand)(object)a).GetEnumValue())), b);
            case 22:
                {
                    double num = ((DoubleValue)(object)a).GetDouble();
                    double num2 = ((DoubleValue)(object)b).GetDouble();
                    // NaN on either side gives false, so callers that negate this result treat
                    // unordered doubles as satisfying the condition.
                    if (double.IsNaN(num) || double.IsNaN(num2))
                    {
                        result = false;
                    }
                    else
                    {
                        result = num > num2;
                    }
                    break;
                }
            // Kind 20 and any kind not listed give false.
            case 20:
                break;
        }
        return result;
    }

    /// <summary>
    /// Pops a value and pushes NegateValue of it, so the stack depth is unchanged and the operand
    /// is ignored.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static void ExecuteDuplicate(ILInterpreter a, StackValue b)
    {
        StackValue a2 = a.PopValue();
        a.PushValue(a.NegateValue(a2));
    }
}
