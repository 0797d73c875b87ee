using System;
using System.Reflection.Emit;

sealed partial class ILInterpreter
{
    delegate void OperationHandler(ILInterpreter interpreter, StackValue operand);
    private delegate object CachedHandler(object target, object[] arguments);

    void RunTypeInitializer()
    {
        // The owner type's static constructor runs before the body is interpreted. If the owner
        // token cannot be resolved, this step is skipped quietly instead of failing the call.
        if (CurrentMethod.RequiresTypeInitialization()) {
            System.Type type;
            try {
                type = this.ResolveType(this.CurrentMethod.GetOwnerTypeToken(), false);
            } catch (InvalidOperationException) {
                type = null;
            }
            if (type != null)
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        }
    }
    /// <summary>
    /// The upper bound is inclusive. For start 10 and length 4, the values 10 through 14 match.
    /// </summary>
    static bool IsInRange(uint value, uint start, uint length)
    {
        return (value >= start && value <= start + length);
    }
    static void ApplyOwnerType(ILInterpreter interpreter, StackValue operand)
    {
        interpreter.StoreArrayElementOfType(ILInterpreter.IntPtrType);
    }
    static void ApplyLoadFlags(ILInterpreter interpreter, StackValue operand)
    {
        interpreter.ExecuteAddWithFlags(false, false);
    }
    static void ApplyStoreFlags(ILInterpreter interpreter, StackValue operand)
    {
        interpreter.ExecuteStore(false);
    }
    void StoreSlot(int index)
    {
        StackValue value = PopValue();
        // A tagged value such as a field reference replaces the slot object itself. Other values
        // are copied into the existing slot through Assign, keeping its declared kind.
        var tagged = value as TaggedValueBase;
        if (tagged != null) {
            this.Locals[index] = tagged;
            return;
        }
        this.Locals[index].Assign(value);
    }
    static void ApplyCallFlag(ILInterpreter interpreter, StackValue operand)
    {
        interpreter.PushNativeInt(true);
    }
    static void PushSizeOf(ILInterpreter interpreter, StackValue operand)
    {
        int token = ((Int32Value)operand).GetInt32();
        // The size is the marshaled (unmanaged) size from Marshal.SizeOf, which throws for types
        // that have no unmanaged layout.
        System.Type type = interpreter.ResolveType(token, true);
        interpreter.PushValue(new Int32Value(System.Runtime.InteropServices.Marshal.SizeOf(type)));
    }
    StackValue Divide(StackValue left, StackValue right, bool isUnsigned)
    {
        // Kind 21 values are read as Int32Value, kind 10 as Int64Value, kind 22 as DoubleValue and
        // kind 19 as an enum. Mixed 32/64-bit operands are widened to 64 bits before dividing, so
        // 7 / 2L is computed as 7L / 2L.
        if (left.GetKind() == 21) {
            if (right.GetKind() == 21) {
                // Signed 32-bit division throws on a zero divisor, and on int.MinValue / -1.
                if (!isUnsigned)
                    return new Int32Value(((Int32Value)left).GetInt32() / ((Int32Value)right).GetInt32());
                // Unsigned division reinterprets both bits, not values. For example, -2 / 2 gives
                // 0x7FFFFFFF rather than -1.
                return new Int32Value((int)((uint)((Int32Value)left).GetInt32() / (uint)((Int32Value)right).GetInt32()));
            }
            if (right.GetKind() == 10)
                return DivideValues(new Int64Value((long)((Int32Value)left).GetInt32()), right, isUnsigned);
            if (right.GetKind() == 19) {
                // An enum divisor is reduced to its underlying integer width. Only long and ulong
                // backings force the 64-bit path.
                var type = System.Enum.GetUnderlyingType(right.GetValue().GetType());
                if (type == typeof(long) || type == typeof(ulong))
                    return DivideValues(new Int64Value((long)((Int32Value)left).GetInt32()), new Int64Value(Convert.ToInt64(right.GetValue())), isUnsigned);
                return Divide(left, new Int32Value(System.Convert.ToInt32(right.GetValue())), isUnsigned);
            }
        }

        if (left.GetKind() == 10) {
            if (right.GetKind() == 10)
                return DivideValues(left, right, isUnsigned);
            if (right.GetKind() == 21)
                return DivideValues(left, new Int64Value((long)((Int32Value)right).GetInt32()), isUnsigned);
            if (right.GetKind() == 19) {
                var type = System.Enum.GetUnderlyingType(right.GetValue().GetType());
                if (type == typeof(long) || type == typeof(ulong))
                    return DivideValues(left, new Int64Value(System.Convert.ToInt64(right.GetValue())), isUnsigned);
                return DivideValues(left, new Int32Value(System.Convert.ToInt32(right.GetValue())), isUnsigned);
            }
        }

        // Floating-point division happens only when both sides are doubles. A double mixed with an
        // integer falls through to the exception below.
        if (left.GetKind() == 22 && right.GetKind() == 22) {
            DoubleValue quotient = new DoubleValue();
            quotient.SetDouble(((DoubleValue)left).GetDouble() / ((DoubleValue)right).GetDouble());
            return quotient;
        }

        // An enum dividend is unwrapped and the division restarts, so its divisor still goes
        // through all the rules above.
        if (left.GetKind() == 19) {
            var type = System.Enum.GetUnderlyingType(left.GetValue().GetType());
            if (type == typeof(long) || type == typeof(ulong))
                return Divide(new Int64Value(System.Convert.ToInt64(left.GetValue())), right, isUnsigned);
            return Divide(new Int32Value(System.Convert.ToInt32(left.GetValue())), right, isUnsigned);
        }
        throw new InvalidOperationException();
    }
    static void ApplyUnsignedFlag(ILInterpreter interpreter, StackValue operand)
    {
        interpreter.CompareOperation(false);
    }
    static void ConvertToIntPtr(ILInterpreter interpreter, StackValue operand)
    {
        StackValue value = interpreter.PopValue();
        IntPtr pointer;
        switch (value.GetKind()) {
            case 21:
                {
                    checked {
                        // A 32-bit value is zero-extended through uint, so -1 becomes 0xFFFFFFFF
                        // rather than a negative pointer.
                        pointer = new IntPtr((long)((uint)((Int32Value)value).GetInt32()));
                    }
                    break;
                }
            case 10:
                {
                    checked {
                        // The 64-bit value is read as unsigned. On a 32-bit process the IntPtr
                        // constructor throws OverflowException for values above the 32-bit range.
                        pointer = new IntPtr((long)((ulong)((Int64Value)value).GetInt64()));
                    }
                    break;
                }
            case 19:
                {
                    checked {
                        // Enum values pass through Convert.ToUInt64, which throws
                        // OverflowException for negative enum values.
                        pointer = new IntPtr((long)Convert.ToUInt64((object)((EnumOperand)value).GetEnumValue()));
                    }
                    break;
                }
            case 22:
                {
                    checked {
                        // The double is truncated toward zero. Under checked, NaN or an
                        // out-of-range value throws OverflowException.
                        pointer = new IntPtr((long)((DoubleValue)value).GetDouble());
                    }
                    break;
                }
            default:
                throw new InvalidOperationException();
        }
        IntPtrValue result = new IntPtrValue();
        result.SetPointer(pointer);
        interpreter.PushValue(result);
    }
    static void ApplyReset(ILInterpreter interpreter, StackValue operand)
    {
        interpreter.StoreThroughReference();
    }
    static void InvokeReceiver(ILInterpreter interpreter, StackValue operand)
    {
        // The stored pending exception is rethrown through the interpreter's handler search. There
        // must be one, or this call fails.
        if (interpreter.pendingResult == null)
            throw new InvalidOperationException();
        interpreter.HandleException(interpreter.pendingResult);
    }
    static void ApplyDiscard(ILInterpreter interpreter, StackValue operand)
    {
        interpreter.StoreThroughReference();
    }
    private sealed class CleanupState : IDisposable
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public SerializedState context;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public StreamValueReader reader;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public IByteSource stream;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public long position;

        public CleanupState()
        {
        }

        /// <summary>
        /// The reader is disposed before the byte source. The stream field is cleared so a second
        /// Dispose does not dispose it twice. The reader field is left set.
        /// </summary>
        public void Dispose()
        {
            System.IDisposable disposable = reader;
            if (disposable != null) {
                disposable.Dispose();
                disposable = null;
            }
            if (stream != null) {
                stream.Dispose();
                stream = null;
            }
        }
    }
    private struct Flag
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool isSet;
    }
    private sealed class TypeNameHolder
    {
        private string typeName;
        private System.Type targetType;

        public TypeNameHolder()
        {
        }

        public string GetName()
        {
            return this.typeName;
        }

        public void SetName(string name)
        {
            this.typeName = name;
        }

        public System.Type GetTargetType()
        {
            return this.targetType;
        }

        public void SetTargetType(System.Type type)
        {
            this.targetType = type;
        }
    }
    [System.Serializable]
    private sealed class SortOrder
    {
        public static System.Comparison<ExceptionClause> SortComparison;

        public static readonly ILInterpreter.SortOrder Default;

        static SortOrder()
        {
            Default = new ILInterpreter.SortOrder();
        }

        public SortOrder()
        {
        }

        /// <summary>
        /// Clauses sort by try start ascending. For the same start, longer ranges come first, so an
        /// outer try sorts before the inner one it encloses.
        /// </summary>
        internal int Compare2(ExceptionClause first, ExceptionClause second)
        {
            if (first.GetTryOffset() == second.GetTryOffset())
                return second.GetTryLength().CompareTo(first.GetTryLength());
            return first.GetTryOffset().CompareTo(second.GetTryOffset());
        }
    }
    private sealed class KeyValueComparer<TValue> : System.Collections.Generic.IComparer<System.Collections.Generic.KeyValuePair<int, TValue>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly System.Comparison<TValue> comparison;

        public KeyValueComparer(System.Comparison<TValue> comparison)
        {
            this.comparison = comparison;
        }

        public int Compare(System.Collections.Generic.KeyValuePair<int, TValue> x, System.Collections.Generic.KeyValuePair<int, TValue> y)
        {
            // When two values compare equal, the higher key sorts first. This gives a fixed order
            // for ties even with unstable sorts.
            int num = this.comparison(x.Value, y.Value);
            if (num == 0)
                return y.Key.CompareTo(x.Key);
            return num;
        }
    }
    private static class DelegateFactory
    {
        private static readonly System.Collections.Generic.Dictionary<System.Reflection.MethodBase, System.Collections.Generic.KeyValuePair<System.Type, System.Reflection.MethodInfo>> invokerCache = new System.Collections.Generic.Dictionary<System.Reflection.MethodBase, System.Collections.Generic.KeyValuePair<System.Type, System.Reflection.MethodInfo>>();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object CreateDelegate(object target, System.Reflection.MethodBase method, out System.Reflection.MethodInfo invokeMethod)
        {
            System.Collections.Generic.KeyValuePair<System.Type, System.Reflection.MethodInfo> keyValuePair = GetInvokerInfo(method);
            // The delegate is built from the target and a raw function pointer. This binds
            // directly to that exact method body with no virtual dispatch.
            System.Delegate result = (System.Delegate)Activator.CreateInstance(keyValuePair.Key, new object[] {
                target,
                method.MethodHandle.GetFunctionPointer()
            });
            invokeMethod = keyValuePair.Value;
            return result;
        }

        private static System.Collections.Generic.KeyValuePair<System.Type, System.Reflection.MethodInfo> GetInvokerInfo(System.Reflection.MethodBase method)
        {
            System.Collections.Generic.Dictionary<System.Reflection.MethodBase, System.Collections.Generic.KeyValuePair<System.Type, System.Reflection.MethodInfo>> dictionary = invokerCache;
            // Access to the shared cache is serialized. The cached pair is the delegate type and
            // its invoke method, so later calls skip the reflection work.
            System.Threading.Monitor.Enter(dictionary);
            System.Collections.Generic.KeyValuePair<System.Type, System.Reflection.MethodInfo> result;
            try {
                System.Collections.Generic.KeyValuePair<System.Type, System.Reflection.MethodInfo> value;
                if (invokerCache.TryGetValue(method, out value)) {
                    result = value;
                } else {
                    // Constructors have no MethodInfo, so they count as returning void and map to
                    // an ActionN delegate.
                    System.Type returnType = (method as System.Reflection.MethodInfo)?.ReturnType ?? ILInterpreter.VoidType;
                    bool flag = returnType != ILInterpreter.VoidType;
                    System.Reflection.ParameterInfo[] parameters = method.GetParameters();
                    // The delegate families below stop at nine parameters. With a return type,
                    // Function9 takes ten type arguments, nine inputs plus the result.
                    if (parameters.Length > 9)
                        throw new System.Exception(string.Format(StringResolver.Lookup(966135608), parameters.Length));
                    // The return type, if any, goes in the last slot, matching the trailing out
                    // type parameter of the FunctionN delegates. For example, (int, string)
                    // returning bool gives [int, string, bool] and Function2.
                    System.Type[] array = new System.Type[parameters.Length + ((!flag) ? 0 : 1)];
                    for (int i = 0; i < parameters.Length; i++) {
                        System.Type type = parameters[i].ParameterType;
                        // Generic delegate type arguments cannot be by-ref or pointer types, so
                        // such methods get no delegate and are rejected here.
                        if (type.IsByRef || type.IsPointer)
                            throw new System.Exception(StringResolver.Lookup(966135498));
                        array[i] = type;
                    }
                    if (flag)
                        array[array.Length - 1] = returnType;
                    System.Type type2 = flag ? GetFunctionDelegateType(array) : GetActionDelegateType(array);
                    System.Reflection.MethodInfo invoke = type2.GetMethod(StringResolver.Lookup(966135449));
                    value = new System.Collections.Generic.KeyValuePair<System.Type, System.Reflection.MethodInfo>(type2, invoke);
                    invokerCache.Add(method, value);
                    result = value;
                }
            } finally {
                System.Threading.Monitor.Exit(dictionary);
            }
            return result;
        }

        private static System.Type GetFunctionDelegateType(System.Type[] array)
        {
            switch (array.Length) {
                case 1:
                    return typeof(ILInterpreter.DelegateFactory.Function0<>).MakeGenericType(array);
                case 2:
                    return typeof(ILInterpreter.DelegateFactory.Function1<,>).MakeGenericType(array);
                case 3:
                    return typeof(ILInterpreter.DelegateFactory.Function2<,,>).MakeGenericType(array);
                case 4:
                    return typeof(ILInterpreter.DelegateFactory.Function3<,,,>).MakeGenericType(array);
                case 5:
                    return typeof(ILInterpreter.DelegateFactory.Function4<,,,,>).MakeGenericType(array);
                case 6:
                    return typeof(ILInterpreter.DelegateFactory.Function5<,,,,,>).MakeGenericType(array);
                case 7:
                    return typeof(ILInterpreter.DelegateFactory.Function6<,,,,,,>).MakeGenericType(array);
                case 8:
                    return typeof(ILInterpreter.DelegateFactory.Function7<,,,,,,,>).MakeGenericType(array);
                case 9:
                    return typeof(ILInterpreter.DelegateFactory.Function8<,,,,,,,,>).MakeGenericType(array);
                case 10:
                    return typeof(ILInterpreter.DelegateFactory.Function9<,,,,,,,,,>).MakeGenericType(array);
            }
            return null;
        }

        private static System.Type GetActionDelegateType(System.Type[] array)
        {
            switch (array.Length) {
                case 0:
                    return typeof(ILInterpreter.DelegateFactory.Action0);
                case 1:
                    return typeof(ILInterpreter.DelegateFactory.Action1<>).MakeGenericType(array);
                case 2:
                    return typeof(ILInterpreter.DelegateFactory.Action2<,>).MakeGenericType(array);
                case 3:
                    return typeof(ILInterpreter.DelegateFactory.Action3<,,>).MakeGenericType(array);
                case 4:
                    return typeof(ILInterpreter.DelegateFactory.Action4<,,,>).MakeGenericType(array);
                case 5:
                    return typeof(ILInterpreter.DelegateFactory.Action5<,,,,>).MakeGenericType(array);
                case 6:
                    return typeof(ILInterpreter.DelegateFactory.Action6<,,,,,>).MakeGenericType(array);
                case 7:
                    return typeof(ILInterpreter.DelegateFactory.Action7<,,,,,,>).MakeGenericType(array);
                case 8:
                    return typeof(ILInterpreter.DelegateFactory.Action8<,,,,,,,>).MakeGenericType(array);
                case 9:
                    return typeof(ILInterpreter.DelegateFactory.Action9<,,,,,,,,>).MakeGenericType(array);
            }
            return null;
        }

        internal delegate T9 Function9<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7, in T8, out T9>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7, T8 p8);

        internal delegate void Action1<in T0>(T0 p0);

        internal delegate T8 Function8<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7, out T8>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7);

        internal delegate void Action5<in T0, in T1, in T2, in T3, in T4>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4);

        internal delegate void Action0();

        internal delegate void Action4<in T0, in T1, in T2, in T3>(T0 p0, T1 p1, T2 p2, T3 p3);

        internal delegate T1 Function1<in T0, out T1>(T0 p0);

        internal delegate T7 Function7<in T0, in T1, in T2, in T3, in T4, in T5, in T6, out T7>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);

        internal delegate T5 Function5<in T0, in T1, in T2, in T3, in T4, out T5>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4);

        internal delegate void Action8<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7);

        internal delegate void Action7<in T0, in T1, in T2, in T3, in T4, in T5, in T6>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);

        internal delegate T2 Function2<in T0, in T1, out T2>(T0 p0, T1 p1);

        internal delegate T4 Function4<in T0, in T1, in T2, in T3, out T4>(T0 p0, T1 p1, T2 p2, T3 p3);

        internal delegate void Action6<in T0, in T1, in T2, in T3, in T4, in T5>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);

        internal delegate void Action2<in T0, in T1>(T0 p0, T1 p1);

        internal delegate T0 Function0<out T0>();

        internal delegate T6 Function6<in T0, in T1, in T2, in T3, in T4, in T5, out T6>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);

        internal delegate void Action9<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7, in T8>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7, T8 p8);

        internal delegate T3 Function3<in T0, in T1, in T2, out T3>(T0 p0, T1 p1, T2 p2);

        internal delegate void Action3<in T0, in T1, in T2>(T0 p0, T1 p1, T2 p2);
    }
    private struct ExceptionHandlerInfo
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public readonly byte flags;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public readonly ILInterpreter.OperationHandler handler;

        public ExceptionHandlerInfo(OperationCode code, ILInterpreter.OperationHandler handler)
        {
            // Only the opcode's code byte is stored next to its handler.
            this.flags = code.GetCode();
            this.handler = handler;
        }
    }
    private static class DynamicCodeSupport
    {
        public static readonly bool IsDynamicMethodSupported;

        static DynamicCodeSupport()
        {
            try {
                IsDynamicMethodSupported = ProbeDynamicMethod();
            } catch {
                IsDynamicMethodSupported = false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ProbeDynamicMethod()
        {
            // The runtime is probed once per process. Any failure, including a missing
            // DynamicMethod implementation, is treated as not supported.
            if (typeof(DynamicMethod).IsAbstract)
                return false;
            try {
                new DynamicMethod(string.Empty, typeof(void), new Type[0]);
            } catch (PlatformNotSupportedException) {
                return false;
            }
            return true;
        }
    }
    private struct MethodKey : IEquatable<ILInterpreter.MethodKey>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly System.Reflection.MethodBase method;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly bool isVirtual;

        public MethodKey(System.Reflection.MethodBase method, bool isVirtual)
        {
            this.method = method;
            this.isVirtual = isVirtual;
        }

        public System.Reflection.MethodBase GetMethod()
        {
            return this.method;
        }

        public bool GetIsVirtual()
        {
            return this.isVirtual;
        }

        public override int GetHashCode()
        {
            // Keys are equal only for the same MethodBase instance and the same virtual flag. The
            // same method called directly and virtually gives two separate entries.
            return this.GetMethod().GetHashCode() ^ this.GetIsVirtual().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is ILInterpreter.MethodKey) {
                ILInterpreter.MethodKey other = (ILInterpreter.MethodKey)obj;
                return this.Equals(other);
            }
            return false;
        }

        public bool Equals(ILInterpreter.MethodKey obj)
        {
            // This compares references on purpose. Reflection can return distinct MethodBase
            // objects for one method, and those count as different keys.
            return (object)this.GetMethod() == (object)obj.GetMethod() && this.GetIsVirtual() == obj.GetIsVirtual();
        }
    }
    private static class CallStubFactory
    {
        private static readonly System.Collections.Generic.Dictionary<System.Reflection.MethodBase, System.Reflection.MethodInfo> wrapperCache = new System.Collections.Generic.Dictionary<System.Reflection.MethodBase, System.Reflection.MethodInfo>();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Reflection.MethodBase CreateCallStub(ILInterpreter interpreter, MethodContext context, System.Reflection.MethodBase target, bool useVirtualCall)
        {
            System.Collections.Generic.Dictionary<System.Reflection.MethodBase, System.Reflection.MethodInfo> dictionary = wrapperCache;
            // The cache is a plain Dictionary, so every lookup and insert is serialized on the
            // dictionary itself.
            System.Threading.Monitor.Enter(dictionary);
            System.Reflection.MethodBase result;
            try {
                System.Reflection.MethodInfo methodInfo;
                // Stubs are cached per target method only, not per useVirtualCall. The first
                // request for a method fixes whether its stub uses call or callvirt.
                if (wrapperCache.TryGetValue(target, out methodInfo)) {
                    result = methodInfo;
                } else {
                    System.Reflection.MethodInfo targetMethod = target as System.Reflection.MethodInfo;
                    System.Type returnType;
                    if (targetMethod != null) {
                        returnType = targetMethod.ReturnType;
                    } else {
                        returnType = ILInterpreter.VoidType;
                    }
                    System.Reflection.ParameterInfo[] parameters = target.GetParameters();
                    System.Type[] types;
                    if (target.IsStatic) {
                        types = new System.Type[parameters.Length];
                        for (int i = 0; i < parameters.Length; i++) {
                            types[i] = parameters[i].ParameterType;
                        }
                    } else {
                        // Instance methods take the receiver as an extra first argument, so
                        // argument 0 is the declaring type and the declared parameters shift up by
                        // one.
                        types = new System.Type[parameters.Length + 1];
                        System.Type type = target.DeclaringType;
                        // A value-type instance is passed by reference so the call works on the
                        // caller's copy rather than a boxed one. A virtual call is turned off
                        // because the target is already exact.
                        if (type.IsValueType) {
                            type = type.MakeByRefType();
                            useVirtualCall = false;
                        }
                        types[0] = type;
                        for (int i = 0; i < parameters.Length; i++) {
                            types[i + 1] = parameters[i].ParameterType;
                        }
                    }
                    if (methodInfo == null) {
                        // The stub is owned by the resolved owner type and skips visibility
                        // checks, so it can call members the interpreted method itself may reach.
                        methodInfo = new System.Reflection.Emit.DynamicMethod(string.Empty, returnType, types, interpreter.ResolveType(context.GetOwnerTypeToken(), true), true);
                    }
                    System.Reflection.Emit.ILGenerator iLGenerator = ((System.Reflection.Emit.DynamicMethod)methodInfo).GetILGenerator();
                    // Every stub argument is loaded in order and forwarded unchanged, so the
                    // stub's signature must match the target's parameter list exactly.
                    for (int i = 0; i < types.Length; i++) {
                        iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg, i);
                    }
                    System.Reflection.ConstructorInfo constructorInfo = target as System.Reflection.ConstructorInfo;
                    if (constructorInfo != null) {
                        iLGenerator.Emit(useVirtualCall ? System.Reflection.Emit.OpCodes.Callvirt : System.Reflection.Emit.OpCodes.Call, constructorInfo);
                    } else {
                        iLGenerator.Emit(useVirtualCall ? System.Reflection.Emit.OpCodes.Callvirt : System.Reflection.Emit.OpCodes.Call, (System.Reflection.MethodInfo)target);
                    }
                    iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ret);
                    // Add runs only after the IL is fully emitted, so other threads never see a
                    // half-built stub.
                    wrapperCache.Add(target, methodInfo);
                    result = methodInfo;
                }
            } finally {
                System.Threading.Monitor.Exit(dictionary);
            }
            return result;
        }
    }
    private struct CallFrame
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly uint tag;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly object payload;

        /// <summary>
        /// A frame built with only a tag has no payload, so GetPayload returns null for it.
        /// </summary>
        public CallFrame(uint tag)
        {
            this.tag = tag;
            this.payload = null;
        }

        public CallFrame(uint tag, object payload)
        {
            this.tag = tag;
            this.payload = payload;
        }

        public uint GetTag()
        {
            return this.tag;
        }

        public object GetPayload()
        {
            return this.payload;
        }
    }
}
sealed class CryptoTransformWrapper : ServiceSession
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Security.Cryptography.ICryptoTransform transform;

    public CryptoTransformWrapper(System.Security.Cryptography.ICryptoTransform transform)
    {
        this.transform = transform;
    }

    public override void Dispose()
    {
        // Disposing the wrapper disposes the wrapped transform, so the transform must not be used
        // afterwards.
        this.transform.Dispose();
    }
    public override bool CanReuseTransform()
    {
        return this.transform.CanReuseTransform;
    }
    public override int GetInputBlockSize()
    {
        return this.transform.InputBlockSize;
    }
    public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        return this.transform.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
    }
    public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        return this.transform.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
    }
}
sealed class EnumOperand : StackValue
{
    private System.Enum value;

    public EnumOperand() : base(19)
    {
    }

    public EnumOperand(System.Enum value) : this()
    {
        // Null becomes a placeholder enum value, so GetType on the stored value is always valid.
        // The first real assignment converts to the placeholder's type.
        this.value = (value ?? (System.Enum)EnumOperand.DefaultHolder.Value);
    }

    public System.Enum GetEnumValue()
    {
        return this.value;
    }

    public void SetEnumValue(System.Enum value)
    {
        if (value == null) {
            throw new ArgumentException();
        }
        this.value = value;
    }

    public override object GetValue()
    {
        return this.GetEnumValue();
    }

    public override void SetValue(object value)
    {
        // The text form is parsed against the current enum type, so names and numeric strings both
        // work. A null value throws.
        this.SetEnumValue((System.Enum)System.Enum.Parse(this.GetEnumValue().GetType(), value.ToString()));
    }

    public override StackValue Assign(StackValue source)
    {
        // Flags are copied before the kind check, so a source of an unsupported kind still leaves
        // its flags on this value when the exception is thrown.
        this.SetFlags(source.GetFlags());
        switch (source.GetKind()) {
            case 1:
                // Every numeric source is converted into this operand's existing enum type through
                // Enum.ToObject. Out-of-range numbers are kept without validation.
                this.SetEnumValue((System.Enum)System.Enum.ToObject(this.value.GetType(), ((SByteValue)source).GetValue()));
                break;
            case 3:
                this.SetEnumValue((System.Enum)System.Enum.ToObject(this.value.GetType(), ((StringValue2)source).GetStringValue()));
                break;
            case 8:
                this.SetEnumValue((System.Enum)System.Enum.ToObject(this.value.GetType(), ((UnsignedIntVariant)source).GetValue()));
                break;
            case 10:
                this.SetEnumValue((System.Enum)System.Enum.ToObject(this.value.GetType(), ((Int64Value)source).GetInt64()));
                break;
            case 16:
                this.SetEnumValue((System.Enum)System.Enum.ToObject(this.value.GetType(), ((ObjectValue)source).GetObject()));
                break;
            case 17:
                this.SetEnumValue((System.Enum)System.Enum.ToObject(this.value.GetType(), ((ShortValue)source).GetShort()));
                break;
            case 18:
                this.SetEnumValue((System.Enum)System.Enum.ToObject(this.value.GetType(), ((ByteValue)source).GetByte()));
                break;
            case 19:
                {
                    EnumOperand other = (EnumOperand)source;
                    System.Type type = this.value.GetType();
                    System.Enum otherValue = other.GetEnumValue();
                    // An enum of another type is re-typed through its numeric value, so only the
                    // number carries over, never the name.
                    if (otherValue.GetType() == type) {
                        this.SetEnumValue(otherValue);
                    } else {
                        this.SetEnumValue((System.Enum)System.Enum.ToObject(type, otherValue));
                    }
                    break;
                }
            case 21:
                this.SetEnumValue((System.Enum)System.Enum.ToObject(this.value.GetType(), ((Int32Value)source).GetInt32()));
                break;
            case 23:
                this.SetEnumValue((System.Enum)System.Enum.ToObject(this.value.GetType(), ((UInt64Value)source).GetUInt64()));
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }

    public override StackValue Clone()
    {
        // The clone shares the enum value, which is immutable when boxed, and copies the flags.
        EnumOperand copy = new EnumOperand(this.value);
        copy.SetFlags(this.GetFlags());
        return copy;
    }
    private enum DefaultHolder
    {
        Value
    }
}
sealed class FieldReference : TaggedValueBase
{
    private object target;

    private System.Reflection.FieldInfo field;

    private TaggedValueBase parent;

    public FieldReference(System.Reflection.FieldInfo field, object target) : this()
    {
        this.SetField(field);
        this.SetTarget(target);
    }

    public FieldReference(System.Reflection.FieldInfo field, object target, TaggedValueBase parent) : this(field, target)
    {
        this.SetParent(parent);
    }

    private FieldReference() : base(26)
    {
    }

    public object GetTarget()
    {
        return this.target;
    }

    private void SetTarget(object target)
    {
        this.target = target;
    }

    public System.Reflection.FieldInfo GetField()
    {
        return this.field;
    }

    private void SetField(System.Reflection.FieldInfo field)
    {
        this.field = field;
    }

    public TaggedValueBase GetParent()
    {
        return this.parent;
    }

    private void SetParent(TaggedValueBase parent)
    {
        this.parent = parent;
    }
    public override StackValue Assign(StackValue source)
    {
        this.SetFlags(source.GetFlags());
        // Only another field reference can be assigned here. The parent link is kept, so the slot
        // still points into the same enclosing value.
        if (source.GetKind() != 26)
            throw new ArgumentOutOfRangeException();
        FieldReference other = (FieldReference)source;
        this.SetTarget(other.GetTarget());
        this.SetField(other.GetField());
        return this;
    }
    public override StackValue Clone()
    {
        FieldReference copy = new FieldReference();
        copy.SetTarget(this.GetTarget());
        copy.SetField(this.GetField());
        // A clone keeps the parent, unlike Assign, so writes through the copy reach the same
        // enclosing value.
        copy.SetParent(this.GetParent());
        copy.SetFlags(this.GetFlags());
        return copy;
    }
}
sealed class NodeHolder
{
    public NodeEntry node;

    public NodeHolder()
    {
    }
}
