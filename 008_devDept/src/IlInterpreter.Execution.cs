/*
 * Runs single stack-machine instructions for the interpreter: each static handler pops
 * VariantValue operands, converts them by their type code, and pushes the result. Calls take one
 * of two paths. InvokeToken reads a call-site record from the method stream and runs the callee in
 * a new IlInterpreter. InvokeMethodBase calls a reflected method through intrinsic handlers,
 * runtime helpers or InvokeMethod. Both pop arguments from last to first, unwrap ManagedPointer
 * operands, convert them to the parameter types, and afterwards write the values back through the
 * pointers, even when the call throws. Type and field tokens are cached in the shared StringCache
 * dictionary under a Monitor lock, and then pass CheckSecurityAccess.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal sealed partial class IlInterpreter
{
    /// <summary>
    /// Reads the call-site record stored at token. For a virtual call, when PendingDeclaringType is
    /// set, it first tries to bind the call to a real method on that type. Otherwise it pops the
    /// arguments, interprets the callee in a fresh interpreter, writes pointer arguments back, and
    /// pushes any non-void result.
    /// </summary>
    private void InvokeToken(int token, Type[] typeArguments, Type[] methodArguments, bool isVirtualCall)
    {
        // Positions the method reader's source at the token; SkipOperand and BuildMethodContext
        // below read from this position, so this call must come first.
        this.methodReader.GetSource().__n9e337dacf8e42bba6e8ef819(token, 0);
        this.SkipOperand(this.methodReader);
        CallSite callSite = this.BuildMethodContext(this.methodReader);
        this.ValidateSecurityOf(callSite);
        // fef() holds one entry per stack slot. When fep() is false, entry 0 is the receiver: it
        // is left out of the reflection parameter types and is null-checked below.
        int count = callSite.fef().Length;
        object[] arguments = new object[count];
        VariantValue[] originals = new VariantValue[count];
        // PendingDeclaringType is cleared whether or not a method is found, so it affects only
        // this one call. Nothing has been popped yet, so when binding fails, the interpreted path
        // below still finds all its arguments on the stack.
        if (this.PendingDeclaringType != null && isVirtualCall) {
            int first = callSite.fep() ? 0 : 1;
            Type[] parameterTypes = new Type[count - first];
            // Example: count 3 with fep() false gives first = 1, so parameterTypes has length 2
            // and is filled at index 1 from entry 2 and at index 0 from entry 1.
            for (int k = count - 1; k >= first; k--) {
                parameterTypes[k - first] = this.ResolveType(callSite.fef()[k].dkw(), true);
            }
            // GetMethod needs an exact parameter-type match and returns null when nothing matches,
            // which sends control on to the interpreted path.
            MethodInfo method = this.PendingDeclaringType.GetMethod(callSite.feh(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.GetProperty | BindingFlags.SetProperty, null, parameterTypes, null);
            this.PendingDeclaringType = null;
            if (method != null) {
                // InvokeMethodBase pops its own arguments and receiver and pushes its own result,
                // so nothing more is done here.
                this.InvokeMethodBase(method, true);
                return;
            }
        }
        // The last argument sits on top of the stack, so slots are filled from count - 1 down to
        // 0.
        for (int m = count - 1; m >= 0; m--) {
            VariantValue value = this.PopValue();
            // The unconverted operand is kept so that pointer arguments can receive the callee's
            // values in the finally block.
            originals[m] = value;
            ManagedPointer pointer = value as ManagedPointer;
            if (pointer != null) {
                value = this.ResolveOperandValue(pointer);
            }
            // A value carrying a source type is first rebuilt as that type, then converted again
            // to the declared parameter type, giving a two-step conversion.
            if (value.GetSourceType() != null) {
                value = VariantValue.FromObject(null, value.GetSourceType()).AssignFrom(value);
            }
            VariantValue target = VariantValue.FromObject(null, this.ResolveType(callSite.fef()[m].dkw(), true));
            VariantValue converted = target.AssignFrom(value);
            arguments[m] = converted.GetValue();
            // m == 0 is the last iteration, so every argument has been popped before a null
            // receiver on a virtual instance call raises NullReferenceException.
            if (m == 0 && isVirtualCall && !callSite.fep() && arguments[m] == null) {
                throw new NullReferenceException();
            }
        }
        // The callee gets its own interpreter that shares only the host, so its locals and
        // evaluation stack are kept apart from the caller's.
        IlInterpreter interpreter = new IlInterpreter(this.host);
        object result;
        try {
            result = interpreter.ExecuteFromStream(this.InputStream, token, arguments, typeArguments, methodArguments, new object[]
            {
                this.module.Assembly
            });
        }
        finally {
            // When there is a receiver, write-back order is rotated. Example with count 3: k = 0,
            // 1, 2 maps to m = 1, 2, 0, so parameter pointers are written before the receiver
            // pointer.
            bool rotate = !callSite.fep();
            for(int k = 0; k < count; k++)
            {
	            int m;
                if (rotate) {
                    m = k + 1;
                    if (m == count) {
                        m = 0;
                    }
                }
                else {
                    m = k;
                }
                // Only slots whose original operand was a ManagedPointer are written, using
                // arguments[m] as it stands after the call.
                ManagedPointer pointer = originals[m] as ManagedPointer;
                if (pointer != null) {
                    this.AssignToHolder(pointer, VariantValue.FromObject(arguments[m], null));
                }
            }
        }
        // The return type is read from the callee interpreter's MethodBody, which is available
        // only after ExecuteFromStream has run. If that call threw, this line is never reached.
        Type returnType = interpreter.ResolveType(interpreter.MethodBody.fel(), true);
        if (returnType != IlInterpreter.voidType) {
            this.PushValue(VariantValue.FromObject(result, returnType));
        }
    }
    /// <summary>
    /// Pops a value, converts it to uint and pushes the bit pattern as an Int32Value. Int32 values
    /// are reinterpreted without a check, so -1 pushes -1 (0xFFFFFFFF). Long and double values use
    /// checked casts, so a long of -1 throws OverflowException.
    /// </summary>
    private static void ConvertToUInt32(IlInterpreter interpreter, VariantValue operand)
    {
        VariantValue value = interpreter.PopValue();
        int typeCode = value.GetTypeCode();
        uint result;
        switch (typeCode) {
        case 2:
            result = checked((uint)Convert.ToUInt64(((EnumValue)value).dkc()));
            break;
        case 6:
            result = checked((uint)((LongValue)value).GetValue3());
            break;
        case 12:
            result = (uint)((Int32Value)value).GetInt32();
            break;
        case 14:
            result = checked((uint)((DoubleValue)value).GetDouble());
            break;
        default:
            // Type code 11 is cast to NativeIntValue2; any other code that no case matched throws
            // InvalidOperationException.
            if (typeCode != 11)
            {
                throw new InvalidOperationException();
            }
            // With 4-byte pointers the native value is reinterpreted without a check. With 8-byte
            // pointers it is converted through a checked cast, so a native -1 throws
            // OverflowException there.
            if (IntPtr.Size == 4)
            {
                result = (uint)((NativeIntValue2)value).fik().ToInt32();
            }
            else
            {
                result = checked((uint)((NativeIntValue2)value).fik().ToInt64());
            }
            break;
        }
        interpreter.PushValue(new Int32Value((int)result));
    }
    /// <summary>
    /// Forwards to ConvertToUInt64 with true; the operand is not used.
    /// </summary>
    private static void SetTailCall(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.ConvertToUInt64(true);
    }
    /// <summary>
    /// Invokes a reflected method or constructor with operands popped from the stack. A non-virtual
    /// call to an overridden method is redirected through a dynamic-method wrapper or a delegate.
    /// After the call, by-ref arguments and a pointer receiver are written back, and the lock taken
    /// by EnterInterlockedScope is released in every case.
    /// </summary>
    private void InvokeMethodBase(MethodBase method, bool isVirtualCall)
    {
        // Reflection invoke dispatches a virtual method through the object's runtime type. This
        // flag marks a non-virtual call that IsVirtualOverridden reports on, so it must not go
        // straight to reflection.
        bool overridden = !isVirtualCall && this.IsVirtualOverridden(method);
        if (overridden && IlInterpreter.DynamicMethodSupport.IsSupported)
        {
            method = IlInterpreter.DynamicMethodCache.GetWrapper(this, this.MethodBody, method, isVirtualCall);
        }
        ParameterInfo[] parameters = method.GetParameters();
        int count = parameters.Length;
        VariantValue[] originals = new VariantValue[count];
        object[] arguments = new object[count];
        // EnterInterlockedScope is called inside the try, so ReleaseLockIfHeld in the outer
        // finally runs even if entering fails partway.
        IlInterpreter.FlagHolder lockState = default(IlInterpreter.FlagHolder);
        try {
            this.EnterInterlockedScope(ref lockState, method, isVirtualCall);
            // Arguments sit above the receiver on the stack, so all of them are popped before the
            // instance.
            for(int i = count - 1; i >= 0; i--)
            {
	            VariantValue value = this.PopValue();
                originals[i] = value;
                ManagedPointer pointer = value as ManagedPointer;
                if (pointer != null) {
                    value = this.ResolveOperandValue(pointer);
                }
                if (value.GetSourceType() != null) {
                    value = VariantValue.FromObject(null, value.GetSourceType()).AssignFrom(value);
                }
                VariantValue converted = VariantValue.FromObject(null, parameters[i].ParameterType).AssignFrom(value);
                arguments[i] = converted.GetValue();
            }
            VariantValue instance = null;
            if (!method.IsStatic) {
                instance = this.PopValue();
                if (instance != null && instance.GetSourceType() != null) {
                    instance = VariantValue.FromObject(null, instance.GetSourceType()).AssignFrom(instance);
                }
            }
            object result = null;
            object target = null;
            try {
                // For a constructor, a new object is created from the converted arguments. The
                // stack slot must hold a ManagedPointer to receive it, or
                // InvalidOperationException is thrown. Setting target lets the finally block store
                // the new object through that pointer.
                if (method.IsConstructor)
                {
	                result = Activator.CreateInstance(method.DeclaringType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arguments, null);
                    if (!(instance is ManagedPointer))
                    {
                        throw new InvalidOperationException();
                    }
                    target = result;
                }
                else
                {
	                // A receiver given by address is resolved to its current value before the
	                // call.
	                if (instance != null) {
                        VariantValue instanceValue = instance;
                        ManagedPointer instancePointer = instance as ManagedPointer;
                        if (instancePointer != null) {
                            instanceValue = this.ResolveOperandValue(instancePointer);
                        }
                        target = instanceValue.GetValue();
                    }
                    try {
                        // Order of attempts: intrinsic handling first, then the null-receiver
                        // check, then runtime helpers, then real invocation. An intrinsic can
                        // therefore accept a null target that a virtual call would otherwise
                        // reject.
                        if (!this.TryHandleIntrinsicCall(method, target, ref result, arguments)) {
                            if (isVirtualCall && !method.IsStatic && target == null) {
                                throw new NullReferenceException();
                            }
                            if (!this.TryHandleRuntimeHelper(method, target, originals, arguments, isVirtualCall, ref result)) {
                                MethodBase invoked = method;
                                object invokeTarget = target;
                                // Without dynamic-method support, a delegate bound to target is
                                // built; the delegate object becomes the invoke target and
                                // delegateMethod becomes the method that is called.
                                if (overridden && !IlInterpreter.DynamicMethodSupport.IsSupported) {
                                    MethodInfo delegateMethod;
                                    invokeTarget = IlInterpreter.DelegateFactory.CreateDelegate(target, method, out delegateMethod);
                                    invoked = delegateMethod;
                                }
                                result = this.InvokeMethod(invoked, invokeTarget, arguments, isVirtualCall);
                            }
                        }
                    }
                    catch (TargetInvocationException exception)
                    {
	                    Exception ex = exception.InnerException ?? exception;
                        this.HandleException(ex);
                    }
                }
            }
            finally {
                // Runs whether the call succeeded or threw, so by-ref arguments always see the
                // values left in arguments.
                for(int j = 0; j < originals.Length; j++)
                {
	                ManagedPointer argumentPointer = originals[j] as ManagedPointer;
                    if (argumentPointer != null)
                    {
	                    object argument = arguments[j];
                        this.AssignToHolder(argumentPointer, VariantValue.FromObject(argument, null));
                    }
                }
                // When the receiver came through a pointer, the possibly changed target is stored
                // back so that changes to a value-type receiver persist. A FieldReferenceValue is
                // written only when IsWritableField allows it.
                if (target != null)
                {
	                ManagedPointer targetPointer = instance as ManagedPointer;
                    if (targetPointer != null)
                    {
	                    bool writable = true;
                        FieldReferenceValue fieldReference = targetPointer as FieldReferenceValue;
                        if (fieldReference != null)
                        {
	                        writable = this.IsWritableField(fieldReference);
                        }
                        if (writable)
                        {
	                        this.AssignToHolder(targetPointer, VariantValue.FromObject(target, method.DeclaringType));
                        }
                    }
                }
            }
            // Constructors are not MethodInfo, so they push nothing; their object already went out
            // through the receiver pointer. Void methods also push nothing.
            MethodInfo methodInfo = method as MethodInfo;
            if (methodInfo != null)
            {
	            Type returnType = methodInfo.ReturnType;
                if (returnType != IlInterpreter.voidType)
                {
	                this.PushValue(VariantValue.FromObject(result, returnType));
                }
            }
        }
        finally {
            this.ReleaseLockIfHeld(ref lockState);
        }
    }
    /// <summary>
    /// Returns at once while IsSecurityEnforced is false or the current MethodBody's feq() is true.
    /// Otherwise it walks from member outward through its declaring types, looking for one of two
    /// attribute names from the assembly that defines SecurityCriticalAttribute. Only the first of
    /// those names marks the member as critical, and a critical member raises an access exception
    /// that matches its kind.
    /// </summary>
    private void CheckSecurityAccess(MemberInfo member)
    {
        if (!IlInterpreter.IsSecurityEnforced() || this.MethodBody.feq())
        {
	        return;
        }
        bool critical = false;
        bool found = false;
        Assembly assembly = typeof(SecurityCriticalAttribute).Assembly;
        // Walks member, then its declaring type, then that type's declaring type, until null or a
        // match is found, so the attribute nearest to the member decides the result.
        for (MemberInfo memberInfo = member; memberInfo != null && !found; memberInfo = memberInfo.DeclaringType)
        {
	        foreach (object attribute in memberInfo.GetCustomAttributes(false))
            {
	            Type type = attribute.GetType();
                // Only attributes defined in that assembly are compared, by ordinal full-name
                // match; a match on either name ends the walk.
                if (type.Assembly == assembly)
                {
	                string fullName = type.FullName;
                    if (ResourceStrings.GetString(984723432).Equals(fullName, StringComparison.Ordinal))
                    {
	                    critical = true;
                        found = true;
                        break;
                    }
                    if (ResourceStrings.GetString(984723384).Equals(fullName, StringComparison.Ordinal))
                    {
	                    found = true;
                        break;
                    }
                }
            }
        }
        if (!critical)
        {
	        return;
        }
        // Kinds are tested in this order: method, field, type. Any other member kind gets a plain
        // SecurityException.
        if (member is MethodBase)
        {
	        string name = this.FormatMethodSignature((MethodBase)member);
            throw IlInterpreter.CreateMethodAccessException(this.DescribeCallSite(this.MethodBody), name);
        }
        if (member is FieldInfo)
        {
	        string fieldName = member.DeclaringType.FullName + ResourceStrings.GetString(984722594) + member.Name;
            throw CreateFieldAccessException(this.DescribeCallSite(this.MethodBody), fieldName);
        }
        if (!(member is Type))
        {
	        throw new SecurityException(ResourceStrings.GetString(984719428));
        }
        string typeName = ((Type)member).FullName;
        throw CreateTypeLoadError(this.DescribeCallSite(this.MethodBody), typeName);
    }
    /// <summary>
    /// Negates an Int32, long or double operand into a new value. An enum operand is first
    /// converted by the size of its underlying type and then negated through a recursive call.
    /// Example: an enum of underlying type byte with value 5 becomes Int32Value(5) and returns
    /// Int32Value(-5). Any other type code throws InvalidOperationException.
    /// </summary>
    private VariantValue NegateValue(VariantValue value)
    {
        if (value.GetTypeCode() == 12)
        {
	        return new Int32Value(-((Int32Value)value).GetInt32());
        }
        if (value.GetTypeCode() == 6)
        {
	        return new LongValue(-((LongValue)value).GetValue3());
        }
        if (value.GetTypeCode() == 14)
        {
	        DoubleValue negated = new DoubleValue();
            negated.SetDouble(-((DoubleValue)value).GetDouble());
            return negated;
        }
        if (value.GetTypeCode() != 2)
        {
	        throw new InvalidOperationException();
        }
        Type underlyingType = Enum.GetUnderlyingType(value.GetValue().GetType());
        if (!(underlyingType == typeof(long)) && !(underlyingType == typeof(ulong)))
        {
	        return this.NegateValue(new Int32Value(Convert.ToInt32(value.GetValue())));
        }
        return this.NegateValue(new LongValue(Convert.ToInt64(value.GetValue())));
    }
    /// <summary>
    /// Pops an operand that must be a DoubleValue, throws OverflowException for NaN or either
    /// infinity, and otherwise pushes the same object back unchanged.
    /// </summary>
    private static void CheckFiniteFloat(IlInterpreter interpreter, VariantValue operand)
    {
        DoubleValue value = (DoubleValue)interpreter.PopValue();
        if (double.IsNaN(value.GetDouble()) || double.IsInfinity(value.GetDouble()))
        {
	        throw new OverflowException(ResourceStrings.GetString(984723327));
        }
        interpreter.PushValue(value);
    }
    /// <summary>
    /// Reads the call-site fields in a fixed sequence: Int32, string, byte, Int32, then two arrays.
    /// The reads must follow the byte layout of the stream, and any change in order would shift
    /// every later field.
    /// </summary>
    private CallSite BuildMethodContext(PrimitiveReader reader)
    {
        CallSite callSite = new CallSite();
        callSite.fek(reader.ReadInt32());
        callSite.fei(reader.ReadString());
        callSite.feo(reader.ReadByte());
        callSite.fem(reader.ReadInt32());
        callSite.fee(this.ReadExceptionClauses(reader));
        callSite.feg(this.ReadExceptionHandlers(reader));
        return callSite;
    }
    /// <summary>
    /// Forwards to CompareAndPush with both flags set.
    /// </summary>
    private static void ExecuteCastCheck(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.CompareAndPush(true, true);
    }
    /// <summary>
    /// Always returns false, so CheckSecurityAccess and ValidateSecurityOf return at their first
    /// test.
    /// </summary>
    private static bool IsSecurityEnforced()
    {
        return false;
    }
    /// <summary>
    /// Hands the operand to PrepareMethodCall.
    /// </summary>
    private static void StoreIndirect(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.PrepareMethodCall(operand);
    }
    /// <summary>
    /// Resolves the operand token to an element type, pops the length, and pushes a new array of
    /// that type. The length may be an Int32Value, a NativeIntValue2 or a NativeIntValue; any other
    /// kind throws a plain Exception.
    /// </summary>
    private static void CreateArray(IlInterpreter interpreter, VariantValue operand)
    {
        int token = ((Int32Value)operand).GetInt32();
        Type type = interpreter.ResolveType(token, true);

        VariantValue value = interpreter.PopValue();
        int length;
        Int32Value intValue = value as Int32Value;
        if (intValue != null)
        {
            length = intValue.GetInt32();
        }
        else
        {
	        NativeIntValue2 nativeValue = value as NativeIntValue2;
            if (nativeValue != null)
            {
                // IntPtr.ToInt32 throws OverflowException on an 8-byte platform when the value
                // does not fit in an int.
                length = nativeValue.fik().ToInt32();
            }
            else
            {
	            NativeIntValue unsignedValue = value as NativeIntValue;
                if (unsignedValue == null)
                {
	                throw new Exception();
                }
                length = (int)unsignedValue.GetValue7().ToUInt32();
            }
        }
        // Array.CreateInstance throws ArgumentOutOfRangeException when the length is negative.
        Array array = Array.CreateInstance(type, length);
        ArrayValue arrayValue = new ArrayValue();
        arrayValue.dgh(array);
        interpreter.PushValue(arrayValue);
    }
    /// <summary>
    /// Pops an enum, long, Int32 or double value and pushes it as a DoubleValue. Enums pass through
    /// Convert.ToUInt64 and are read as unsigned; long and Int32 values are read as signed.
    /// Example: Int32 -3 becomes -3.0. Native ints and all other codes throw
    /// InvalidOperationException.
    /// </summary>
    private static void ConvertToFloat64(IlInterpreter interpreter, VariantValue operand)
    {
        VariantValue value = interpreter.PopValue();
        int typeCode = value.GetTypeCode();
        double result;
        switch (typeCode)
        {
	        case 2:
            {
                result = (double)Convert.ToUInt64(((EnumValue)value).dkc());
                break;
            }
	        case 6:
            {
                result = (double)((LongValue)value).GetValue3();
                break;
            }
	        case 12:
            {
                result = (double)((Int32Value)value).GetInt32();
                break;
            }
	        case 14:
            {
                result = ((DoubleValue)value).GetDouble();
                break;
            }
	        default:
            {
                throw new InvalidOperationException();
            }
        }
        DoubleValue doubleValue = new DoubleValue();
        doubleValue.SetDouble(result);
        interpreter.PushValue(doubleValue);
    }
    /// <summary>
    /// Pops a value and pushes it as a native int, branching on pointer size and on isChecked. In
    /// checked mode, integer and double sources are first read as unsigned, so only non-negative
    /// values that fit the pointer width pass.
    /// </summary>
    private void ConvertToNativeInt(bool isChecked)
    {
        VariantValue source = this.PopValue();
        bool is32Bit = IntPtr.Size == 4;
        int typeCode = source.GetTypeCode();
        IntPtr value;
        switch (typeCode)
        {
	        // Both branches are the same: the enum is widened to long, and IntPtr(long) throws
	        // OverflowException on a 4-byte platform when the value does not fit.
	        case 2:
	        {
                if (isChecked)
                {
                    value = new IntPtr(Convert.ToInt64(((EnumValue)source).dkc()));
                }
                else
                {
                    value = new IntPtr(Convert.ToInt64(((EnumValue)source).dkc()));
                }

                break;
            }
	        case 6:
	        {
                long longValue = ((LongValue)source).GetValue3();
                if (is32Bit)
                {
                    if (isChecked)
                    {
                        value = new IntPtr(checked((int)(ulong)longValue));
                    }
                    else
                    {
                        value = new IntPtr((int)longValue);
                    }

                    break;
                }
                if (isChecked)
                {
                    value = new IntPtr(checked((long)(ulong)longValue));
                }
                else
                {
                    value = new IntPtr(longValue);
                }

                break;
            }
	        // Example with 8-byte pointers and no check: Int32 -1 goes through uint, so it becomes
	        // 4294967295, not -1. With 4-byte pointers the same input stays -1.
	        case 12:
	        {
                int intValue = ((Int32Value)source).GetInt32();
                if (is32Bit)
                {
                    if (isChecked)
                    {
                        value = new IntPtr(checked((int)((uint)intValue)));
                    }
                    else
                    {
                        value = new IntPtr(intValue);
                    }

                    break;
                }
                if (isChecked)
                {
                    value = new IntPtr((long)checked((uint)intValue));
                }
                else
                {
                    value = new IntPtr((long)((ulong)((uint)intValue)));
                }

                break;
            }
	        // In unchecked mode, 4-byte platforms go through ulong before the int cast, while
	        // 8-byte platforms cast the double directly to long.
	        case 14:
	        {
                double doubleValue = ((DoubleValue)source).GetDouble();
                if (is32Bit)
                {
                    if (isChecked)
                    {
                        value = new IntPtr(checked((int)((ulong)doubleValue)));
                    }
                    else
                    {
                        value = new IntPtr((int)((ulong)doubleValue));
                    }

                    break;
                }
                if (isChecked)
                {
                    value = new IntPtr(checked((long)((ulong)doubleValue)));
                }
                else
                {
                    value = new IntPtr((long)doubleValue);
                }
                break;
            }
	        default:
            {
                throw new InvalidOperationException();
            }
        }
        NativeIntValue2 nativeValue = new NativeIntValue2();
        nativeValue.fil(value);
        this.PushValue(nativeValue);
    }
    /// <summary>
    /// Decides whether value can be treated as targetType. A null reference always passes. The
    /// declared source type is preferred over the runtime type. Exact or assignable types pass, and
    /// any pairing that involves a value type fails beyond that point. COM objects are tested by
    /// asking for the interface; objects for which IsRemotingProxy returns true pass for any target
    /// type.
    /// </summary>
    private bool IsInstanceOfType(VariantValue value, Type targetType)
    {
        object obj = value.GetValue();
        if (obj == null)
        {
	        return true;
        }
        Type type = value.GetSourceType() ?? obj.GetType();
        if (type == targetType)
        {
	        return true;
        }
        if (targetType.IsAssignableFrom(type))
        {
	        return true;
        }
        if (type.IsValueType || targetType.IsValueType)
        {
	        return false;
        }
        // GetComInterfaceForObject returns a reference-counted interface pointer, so a non-zero
        // result is released right away and only its presence counts. Argument and cast failures
        // leave intPtr at zero, which gives false.
        if (Marshal.IsComObject(obj))
        {
	        IntPtr intPtr = IntPtr.Zero;
            try
            {
	            intPtr = Marshal.GetComInterfaceForObject(obj, targetType);
            }
            catch (ArgumentException)
            {
            }
            catch (InvalidCastException)
            {
            }
            if (IntPtr.Zero != intPtr)
            {
	            try
                {
	                Marshal.Release(intPtr);
                }
                catch
                {
                }
                
	            return true;
            }
        }
        else if (this.IsRemotingProxy(obj))
        {
	        return true;
        }
        return false;
    }
    /// <summary>
    /// Pushes the Int32 constant 4; the operand is not used.
    /// </summary>
    private static void ExecuteRethrow(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.PushInt32(4);
    }
    /// <summary>
    /// Reads an Int32 and then a Boolean into a new LocalSignature; the reads must follow the
    /// stream layout.
    /// </summary>
    private LocalSignature BuildLocalSignature(PrimitiveReader reader)
    {
        LocalSignature signature = new LocalSignature();
        signature.dkx(reader.ReadInt32());
        signature.dkz(reader.ReadBoolean());
        return signature;
    }
    /// <summary>
    /// Acts as a branch table. The popped index is cast to uint and used to pick a branch target
    /// from the Int32Value array held by the operand. An out-of-range index does not branch and
    /// lets execution continue. Example: with 5 targets, index 2 branches to targets[2], while
    /// index -1 becomes 4294967295 and falls through.
    /// </summary>
    private static void LoadArrayElementAddress(IlInterpreter interpreter, VariantValue operand)
    {
        VariantValue value = interpreter.PopValue();
        int typeCode = value.GetTypeCode();
        uint index;
        switch (typeCode)
        {
	        case 6:
	        {
                index = (uint)((LongValue)value).GetValue3();
                break;
            }
	        case 2:
	        {
                index = (uint)Convert.ToInt64(value.GetValue());
                break;
            }
	        default:
	        {
	            if (typeCode != 12)
	            {
	                throw new InvalidOperationException();
	            }
                index = (uint)((Int32Value)value).GetInt32();
                break;
            }
        }
        Int32Value[] targets = (Int32Value[])((ArrayValue)operand).dgg();
        // Both sides are widened to long, so a uint above int.MaxValue cannot turn negative and
        // slip past the bounds test.
        if ((long)((ulong)index) >= (long)targets.Length)
        {
	        return;
        }
        uint target = (uint)targets[(int)index].GetInt32();
        interpreter.SetPendingBranchTarget(target);
    }
    /// <summary>
    /// Builds the frame stack on first use only, seeding it with a bottom frame that records the
    /// current reader, its source and BaseOffset; later calls return the same stack.
    /// </summary>
    private Stack<IlInterpreter.CallFrame> GetFrameStack()
    {
        Stack<IlInterpreter.CallFrame> stack = this.frameStack;
        if (stack == null)
        {
	        this.frameStack = (stack = new Stack<IlInterpreter.CallFrame>());
            Stack<IlInterpreter.CallFrame> frames = stack;
            IlInterpreter.CallFrame item = new IlInterpreter.CallFrame();
            item.Disposable = this.Reader;
            item.Secondary = this.Reader.GetSource();
            item.Position = this.BaseOffset;
            frames.Push(item);
        }
        return stack;
    }
    /// <summary>
    /// Calls StoreLocal with slot 0; the operand is not used.
    /// </summary>
    private static void ExecuteLoadZero(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.StoreLocal(0);
    }
    private int GetResolutionSeed()
    {
        return 274774270;
    }
    /// <summary>
    /// Forwards to EvaluateComparison with true.
    /// </summary>
    private static void ExecuteStoreFlag(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.EvaluateComparison(true);
    }
    /// <summary>
    /// Stores the top value through the pointer beneath it, the same as ExecuteDupTop and
    /// ExecuteDupAlias.
    /// </summary>
    private static void ExecuteDuplicate(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.PopAndStore();
    }
    /// <summary>
    /// Calls StoreLocal with slot 3.
    /// </summary>
    private static void ExecuteLoadThree(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.StoreLocal(3);
    }
    /// <summary>
    /// Calls through a compiled invoker when one is cached for the method and call kind. Otherwise
    /// it counts uncompiled calls per method under a lock and uses plain invocation until the count
    /// reaches 50. Example: calls 1 to 50 see counts 0 to 49 and raise them; call 51 sees 50 and
    /// compiles.
    /// </summary>
    private static object InvokeWithFallback(MethodBase method, object target, object[] arguments, bool isVirtualCall)
    {
        IlInterpreter.InvokeKey key = new IlInterpreter.InvokeKey(method, isVirtualCall);
        IlInterpreter.CachedInvoker invoker = IlInterpreter.ehk(key);
        if (invoker == null)
        {
	        Dictionary<MethodBase, int> dictionary;
            bool compile;
            Monitor.Enter(dictionary = IlInterpreter.methodTokenCache);
            try
            {
	            int callCount;
                IlInterpreter.methodTokenCache.TryGetValue(method, out callCount);
                compile = callCount >= 50;
                if (!compile)
                {
	                IlInterpreter.methodTokenCache[method] = callCount + 1;
                }
            }
            finally
            {
	            Monitor.Exit(dictionary);
            }
            // Some calls are compiled without waiting for the count: a non-virtual instance call
            // with a null target, a method with by-ref parameters, or a varargs calling
            // convention.
            compile = (compile || (!isVirtualCall && target == null && !method.IsStatic && !method.IsConstructor) || IlInterpreter.HasByRefParameter(method) || (method.CallingConvention & CallingConventions.Any) == CallingConventions.VarArgs);
            if (!compile)
            {
	            return IlInterpreter.CreateOrInvokeMethod(method, target, arguments);
            }
            invoker = IlInterpreter.GetOrCompileMethod(key);
            // Once an invoker exists, the counter entry is removed, since later calls are expected
            // to find the cached invoker first.
            Monitor.Enter(dictionary = IlInterpreter.methodTokenCache);
            try
            {
	            IlInterpreter.methodTokenCache.Remove(method);
            }
            finally
            {
	            Monitor.Exit(dictionary);
            }
        }
        return invoker(target, arguments);
    }
    /// <summary>
    /// The value is on top and the destination pointer is beneath it; if the second operand is not
    /// a ManagedPointer, the cast throws InvalidCastException.
    /// </summary>
    private void PopAndStore()
    {
        VariantValue value = this.PopValue();
        ManagedPointer pointer = (ManagedPointer)this.PopValue();
        this.AssignToHolder(pointer, value);
    }
    /// <summary>
    /// Throws only when enforcement is on, the current MethodBody's feq() is false, the call site's
    /// feq() is true and its fer() is false; in every other case it returns without effect.
    /// </summary>
    private void ValidateSecurityOf(CallSite callSite)
    {
        if (!IlInterpreter.IsSecurityEnforced() || this.MethodBody.feq() || !callSite.feq() || callSite.fer())
        {
	        return;
        }
        string name = this.DescribeCallSite(callSite);
        throw IlInterpreter.CreateMethodAccessException(this.DescribeCallSite(this.MethodBody), name);
    }
    /// <summary>
    /// Pops an enum, long or Int32 value, reads its bits as unsigned, and pushes the result as a
    /// DoubleValue. Example: Int32 -1 becomes 4294967295.0, and long -1 becomes about
    /// 1.8446744073709552E19. Doubles, native ints and other codes throw InvalidOperationException.
    /// </summary>
    private static void ConvertToUInt642(IlInterpreter interpreter, VariantValue operand)
    {
        VariantValue value = interpreter.PopValue();
        int typeCode = value.GetTypeCode();
        double result;
        switch (typeCode)
        {
	        case 2:
	        {
                result = (double)Convert.ToUInt64(((EnumValue)value).dkc());
                break;
            }
	        case 6:
	        {
                result = (double)(ulong)((LongValue)value).GetValue3();
                break;
            }
	        default:
	        {
	            if (typeCode != 12)
	            {
	                throw new InvalidOperationException();
	            }
                result = (double)(uint)((Int32Value)value).GetInt32();
                break;
            }
        }
        DoubleValue doubleValue = new DoubleValue();
        doubleValue.SetDouble(result);
        interpreter.PushValue(doubleValue);
    }
    /// <summary>
    /// Forwards to CastToType with int.
    /// </summary>
    private static void PushInt32Type(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.CastToType(typeof(int));
    }
    /// <summary>
    /// Reads an Int16 count and then that many entries from ReadSignatureBlob; a negative count
    /// makes the array allocation throw OverflowException.
    /// </summary>
    private ArgumentSlot[] ReadExceptionClauses(PrimitiveReader reader)
    {
        ArgumentSlot[] array = new ArgumentSlot[(int)reader.ReadInt16()];
        for (int i = 0; i < array.Length; i++)
        {
	        array[i] = this.ReadSignatureBlob(reader);
        }
        return array;
    }
    /// <summary>
    /// Passes the index from the ArgumentIndex operand to StoreElementAt.
    /// </summary>
    private static void ExecuteStoreLocal(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.StoreElementAt(((ArgumentIndex)operand).dps());
    }
    /// <summary>
    /// Forwards to CastToType with sbyte.
    /// </summary>
    private static void PushSByteType(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.CastToType(typeof(sbyte));
    }
    /// <summary>
    /// Decodes the Base85 text into bytes, reads them through a ReaderStream keyed by
    /// GetDispatchSeed, and returns the first Int64; any remaining bytes are ignored.
    /// </summary>
    private long ReadEncodedLength(string encoded)
    {
        MemoryStream memoryStream = new MemoryStream(Base85Decoder.Decode(encoded));
        PrimitiveReader reader = new PrimitiveReader(new ReaderStream(memoryStream, this.GetDispatchSeed()));
        long length = reader.ReadInt64();
        memoryStream.Dispose();
        return length;
    }
    /// <summary>
    /// Pushes the default value for int by way of PushDefaultValue.
    /// </summary>
    private static void ExecuteBoxInt32(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.PushDefaultValue(typeof(int));
    }
    /// <summary>
    /// Passes the index from the ArgumentIndex operand to ExecuteLoadLocalIndex.
    /// </summary>
    private static void ExecuteLoadLocal(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.ExecuteLoadLocalIndex(((ArgumentIndex)operand).dps());
    }
    /// <summary>
    /// Shifts an Int32 or long value right by an Int32 count; an enum count is first converted to
    /// Int32. An enum value is turned into Int32 or long by the size of its underlying type.
    /// unsigned selects a logical shift, otherwise the shift keeps the sign. Example: Int32 -8
    /// shifted by 1 gives -4 signed and 2147483644 unsigned. A long count falls through to
    /// InvalidOperationException.
    /// </summary>
    private static VariantValue ShiftRight(VariantValue value, VariantValue shift, bool unsigned)
    {
        if (value.GetTypeCode() == 12)
        {
            if (shift.GetTypeCode() == 12)
            {
                if (unsigned)
                {
                    uint unsignedValue = (uint)((Int32Value)value).GetInt32();
                    int unsignedShift = ((Int32Value)shift).GetInt32();
                    // C# masks the shift count to its low 5 bits for int and its low 6 bits for
                    // long, so a count of 33 on an Int32 shifts by 1.
                    return new Int32Value((int)(unsignedValue >> unsignedShift));
                }
                int signedValue = ((Int32Value)value).GetInt32();
                int signedShift = ((Int32Value)shift).GetInt32();
                return new Int32Value(signedValue >> signedShift);
            }
            else if (shift.GetTypeCode() == 2)
            {
	            return IlInterpreter.ShiftRight(value, new Int32Value(Convert.ToInt32(shift.GetValue())), unsigned);
            }
        }
        if (value.GetTypeCode() == 6)
        {
            if (shift.GetTypeCode() == 12)
            {
                if (unsigned)
                {
                    ulong unsignedValue = (ulong)((LongValue)value).GetValue3();
                    int unsignedShift = ((Int32Value)shift).GetInt32();
                    return new LongValue((long)(unsignedValue >> unsignedShift));
                }
                long signedValue = ((LongValue)value).GetValue3();
                int signedShift = ((Int32Value)shift).GetInt32();
                return new LongValue(signedValue >> signedShift);
            }
            else if (shift.GetTypeCode() == 2)
            {
	            return IlInterpreter.ShiftRight(value, new Int32Value(Convert.ToInt32(shift.GetValue())), unsigned);
            }
        }
        if (value.GetTypeCode() == 2)
        {
	        Type underlyingType = Enum.GetUnderlyingType(value.GetValue().GetType());
            if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
            {
	            return IlInterpreter.ShiftRight(new LongValue(Convert.ToInt64(value.GetValue())), shift, unsigned);
            }
            return IlInterpreter.ShiftRight(new Int32Value(Convert.ToInt32(value.GetValue())), shift, unsigned);
        }
        throw new InvalidOperationException();
    }
    /// <summary>
    /// Returns Public and NonPublic, plus Static or Instance depending on isStatic.
    /// </summary>
    private static BindingFlags GetBindingFlags(bool isStatic)
    {
        BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic;
        if (isStatic)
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
    /// Joins resource-string fragments around the caller and member descriptions and passes them
    /// through BuildErrorMessage into a MethodAccessException.
    /// </summary>
    private static Exception CreateMethodAccessException(string caller, string member)
    {
        return new MethodAccessException(BuildErrorMessage(ResourceStrings.GetString(984722762) + caller + ResourceStrings.GetString(984722790), ResourceStrings.GetString(984722899) + member + ResourceStrings.GetString(984722790)));
    }
    private static void PushFloat64Type(IlInterpreter interpreter, VariantValue operand)
    {
        // Forwards to StoreTypedElement with double.
        interpreter.StoreTypedElement(typeof(double));
    }
    /// <summary>
    /// Fixed value that ReadEncodedLength passes to ReaderStream.
    /// </summary>
    private int GetDispatchSeed()
    {
        return -1396761417;
    }
    private static void ExecuteLoadArgument(IlInterpreter interpreter, VariantValue operand)
    {
        // Calls LoadElementAt with 1; the operand is not used.
        interpreter.LoadElementAt(1);
    }
    private static void ExecuteLoadStringToken(IlInterpreter interpreter, VariantValue operand)
    {
        // Resolves the operand token to text and pushes it as a new StringValue.
        int token = ((Int32Value)operand).GetInt32();
        string text = interpreter.ResolveStringToken(token);
        StringValue stringValue = new StringValue();
        stringValue.SetString(text);
        interpreter.PushValue(stringValue);
    }
    /// <summary>
    /// Resolves the field token (with its access check), pops the object or a pointer to it, and
    /// dereferences the pointer. A null object raises NullReferenceException. The field value is
    /// pushed, wrapped with the field's declared type.
    /// </summary>
    private static void ExecuteLoadField(IlInterpreter interpreter, VariantValue operand)
    {
        int token = ((Int32Value)operand).GetInt32();
        FieldInfo fieldInfo = interpreter.GetFieldByToken(token);
        VariantValue value = interpreter.PopValue();
        ManagedPointer pointer = value as ManagedPointer;
        if (pointer != null)
        {
	        value = interpreter.ResolveOperandValue(pointer);
        }
        object obj = value.GetValue();
        if (obj == null)
        {
	        throw new NullReferenceException();
        }
        interpreter.PushValue(VariantValue.FromObject(fieldInfo.GetValue(obj), fieldInfo.FieldType));
    }
    /// <summary>
    /// Looks up the field in the shared StringCache under a lock, resolving it on a miss. The entry
    /// is stored only if ResolveFieldInfo leaves cacheable set. The security check runs on every
    /// call, cached or not.
    /// </summary>
    private FieldInfo GetFieldByToken(int token)
    {
        Dictionary<int, object> dictionary;
        Monitor.Enter(dictionary = IlInterpreter.StringCache);
        FieldInfo result;
        try
        {
	        bool cacheable = true;
            FieldInfo fieldInfo;
            object obj;
            // Types and fields share this dictionary, keyed only by token, and a cached entry is
            // cast straight to FieldInfo.
            if (cacheable && IlInterpreter.StringCache.TryGetValue(token, out obj))
            {
	            fieldInfo = (FieldInfo)obj;
            }
            else
            {
	            MemberReference reference = this.ReadTokenInfo(token);
                fieldInfo = this.ResolveFieldInfo(token, reference, ref cacheable);
                if (cacheable)
                {
	                IlInterpreter.StringCache.Add(token, fieldInfo);
                }
            }
            this.CheckSecurityAccess(fieldInfo);
            result = fieldInfo;
        }
        finally
        {
	        Monitor.Exit(dictionary);
        }
        return result;
    }
    /// <summary>
    /// Seeks the method reader to the token and reads a kind byte. Kind 0 is followed by an Int32;
    /// any other kind is followed by a signature descriptor. The lock on the source keeps the seek
    /// and the reads together. Without a method reader it throws InvalidOperationException.
    /// </summary>
    private MemberReference ReadTokenInfo(int token)
    {
        if (this.methodReader == null)
        {
	        throw new InvalidOperationException();
        }
        Monitor.Enter(this.methodReader.GetSource());
        MemberReference result;
        try
        {
	        this.methodReader.GetSource().__n9e337dacf8e42bba6e8ef819(token, 0);
            result = new MemberReference();
            result.dlw(this.methodReader.ReadByte());
            if (result.dlv() == 0)
            {
	            result.dly(this.methodReader.ReadInt32());
            }
            else
            {
	            result.dma(this.ReadSignatureDescriptor(this.methodReader));
            }
        }
        finally
        {
	        Monitor.Exit(this.methodReader.GetSource());
        }
        return result;
    }
    /// <summary>
    /// Exception objects go to RethrowException. ehm receives thrown when it is not an Exception,
    /// or when RethrowException returns normally.
    /// </summary>
    private void HandleException(object thrown)
    {
        Exception ex = thrown as Exception;
        if (ex != null)
        {
	        this.RethrowException(ex);
        }
        this.ehm(thrown);
    }
    /// <summary>
    /// XORs two Int32, long or enum operands. When either side is an enum with a 64-bit underlying
    /// type, or either side is long, the result is a LongValue with Int32 inputs sign-extended.
    /// Example: Int32 -1 XOR a long-based enum of 0 gives long -1. Int32 paired with long throws
    /// InvalidOperationException.
    /// </summary>
    private VariantValue ExecuteXor(VariantValue left, VariantValue right)
    {
        if (left.GetTypeCode() == 12)
        {
            if (right.GetTypeCode() == 12)
            {
	            int leftValue = ((Int32Value)left).GetInt32();
                int rightValue = ((Int32Value)right).GetInt32();
                return new Int32Value(leftValue ^ rightValue);
            }
            else if (right.GetTypeCode() == 2)
            {
	            int leftValue = ((Int32Value)left).GetInt32();
                Type underlyingType = Enum.GetUnderlyingType(right.GetValue().GetType());
                if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                {
	                long rightLong = Convert.ToInt64(right.GetValue());
	                return new LongValue((long)leftValue ^ rightLong);
                }
                int rightInt = Convert.ToInt32(right.GetValue());
                return new Int32Value(leftValue ^ rightInt);
            }
        }
        if (left.GetTypeCode() == 6)
        {
            if (right.GetTypeCode() == 6)
            {
	            long leftValue = ((LongValue)left).GetValue3();
                long rightValue = ((LongValue)right).GetValue3();
                return new LongValue(leftValue ^ rightValue);
            }
            else if (right.GetTypeCode() == 2)
            {
	            long leftValue = ((LongValue)left).GetValue3();
                long rightValue = Convert.ToInt64(right.GetValue());
                return new LongValue(leftValue ^ rightValue);
            }
        }
        if (left.GetTypeCode() == 2)
        {
            if (right.GetTypeCode() == 12)
            {
	            int rightValue = ((Int32Value)right).GetInt32();
                Type underlyingType = Enum.GetUnderlyingType(left.GetValue().GetType());
                if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                {
	                long leftLong = Convert.ToInt64(left.GetValue());
	                return new LongValue(leftLong ^ (long)rightValue);
                }
                int leftInt = Convert.ToInt32(left.GetValue());
                return new Int32Value(leftInt ^ rightValue);
            }
            else if (right.GetTypeCode() == 6)
            {
	            long leftValue = Convert.ToInt64(left.GetValue());
                long rightValue = ((LongValue)right).GetValue3();
                return new LongValue(leftValue ^ rightValue);
            }
            else if (right.GetTypeCode() == 2)
            {
	            Type leftType = Enum.GetUnderlyingType(left.GetValue().GetType());
                Type rightType = Enum.GetUnderlyingType(right.GetValue().GetType());
                if (leftType == typeof(long) || leftType == typeof(ulong) || rightType == typeof(long) || rightType == typeof(ulong))
                {
	                long leftLong = Convert.ToInt64(left.GetValue());
                    long rightLong = Convert.ToInt64(right.GetValue());
                    return new LongValue(leftLong ^ rightLong);
                }
                int leftInt = Convert.ToInt32(left.GetValue());
                int rightInt = Convert.ToInt32(right.GetValue());
                return new Int32Value(leftInt ^ rightInt);
            }
        }
        throw new InvalidOperationException();
    }
    /// <summary>
    /// Converts the popped value to short and pushes it sign-extended as an Int32Value. Without
    /// isChecked the value keeps only its low 16 bits; for example 98304 (0x18000) becomes -32768.
    /// With isChecked, out-of-range values throw OverflowException.
    /// </summary>
    private void ExecuteConvertToInt16(bool isChecked)
    {
        VariantValue value = this.PopValue();
        int typeCode = value.GetTypeCode();
        short result;
        switch (typeCode)
        {
	        case 2:
	        {
                if (isChecked)
                {
                    result = checked((short)Convert.ToUInt64(((EnumValue)value).dkc()));
                }
                else
                {
                    result = (short)Convert.ToUInt64(((EnumValue)value).dkc());
                }

                break;
            }
	        case 6:
	        {
                if (isChecked)
                {
                    result = checked((short)((LongValue)value).GetValue3());
                }
                else
                {
                    result = (short)((LongValue)value).GetValue3();
                }

                break;
            }
	        case 11:
	        {
                if (IntPtr.Size == 4)
                {
                    if (isChecked)
                    {
                        result = checked((short)((NativeIntValue2)value).fik().ToInt32());
                    }
                    else
                    {
                        result = (short)((NativeIntValue2)value).fik().ToInt32();
                    }
                }
                else if (isChecked)
                {
                    result = checked((short)((NativeIntValue2)value).fik().ToInt64());
                }
                else
                {
                    result = (short)((NativeIntValue2)value).fik().ToInt64();
                }
                break;
            }
	        case 12:
	        {
                if (isChecked)
                {
                    result = checked((short)((Int32Value)value).GetInt32());
                }
                else
                {
                    result = (short)((Int32Value)value).GetInt32();
                }
                break;
            }
	        case 14:
	        {
                if (isChecked)
                {
                    result = checked((short)((DoubleValue)value).GetDouble());
                }
                else
                {
                    result = (short)((DoubleValue)value).GetDouble();
                }
                break;
            }
	        default:
            {
                throw new InvalidOperationException();
            }
        }
        Int32Value intValue = new Int32Value();
        intValue.SetInt32(result);
        this.PushValue(intValue);
    }
    /// <summary>
    /// Decides whether the popped value counts as zero or null, depending on its type code, and
    /// when it does, sets the branch target taken from the operand. Enums are tested through
    /// Convert.ToBoolean, so any nonzero enum does not branch. Codes not listed are tested by
    /// GetValue being null.
    /// </summary>
    private static void ExecuteBranchIfZero(IlInterpreter interpreter, VariantValue operand)
    {
        VariantValue value = interpreter.PopValue();
        bool isZero = false;
        switch (value.GetTypeCode())
        {
	        case 2:
            {
                isZero = !Convert.ToBoolean(((EnumValue)value).dkc());
                break;
            }
	        case 4:
            {
                isZero = (((ObjectValue)value).GetValue5() == null);
                break;
            }
	        case 6:
            {
                isZero = (((LongValue)value).GetValue3() == 0L);
                break;
            }
	        case 11:
            {
                isZero = (((NativeIntValue2)value).fik() == IntPtr.Zero);
                break;
            }
	        case 12:
            {
                isZero = (((Int32Value)value).GetInt32() == 0);
                break;
            }
	        case 17:
            {
                isZero = (((NativeIntValue)value).GetValue7() == UIntPtr.Zero);
                break;
            }
	        default:
            {
                isZero = (value.GetValue() == null);
                break;
            }
        }
        if (isZero)
        {
	        uint target = ((UnsignedIntegerValue)operand).GetValue2();
            interpreter.SetPendingBranchTarget(target);
        }
    }
    /// <summary>
    /// Resolves the operand token to a type (with its access check) and forwards it to CastToType.
    /// </summary>
    private static void ExecuteBoxType(IlInterpreter interpreter, VariantValue operand)
    {
        int token = ((Int32Value)operand).GetInt32();
        Type type = interpreter.ResolveType(token, true);
        interpreter.CastToType(type);
    }
    private static void ExecutePop(IlInterpreter interpreter, VariantValue operand)
    {
        // Discards the top of the stack.
        interpreter.PopValue();
    }
    private static void ExecuteDupTop(IlInterpreter interpreter, VariantValue operand)
    {
        interpreter.PopAndStore();
    }
    /// <summary>
    /// Converts to sbyte with every branch checked and pushes the result sign-extended as an
    /// Int32Value. Integer sources are read as unsigned first. Example: Int32 100 passes, while
    /// Int32 -1 becomes 4294967295 and throws OverflowException. A double is cast directly, so -1.0
    /// gives -1.
    /// </summary>
    private static void ExecuteConvertToSByte(IlInterpreter interpreter, VariantValue operand)
    {
        VariantValue value = interpreter.PopValue();
        int typeCode = value.GetTypeCode();
        sbyte result;
        switch (typeCode)
        {
	        case 2:
	        {
                result = checked((sbyte)Convert.ToUInt64(((EnumValue)value).dkc()));
                break;
            }
	        case 6:
	        {
                result = checked((sbyte)(ulong)((LongValue)value).GetValue3());
                break;
            }
	        case 11:
	        {
                if (IntPtr.Size == 4)
                {
                    result = checked((sbyte)(uint)((NativeIntValue2)value).fik().ToInt32());
                }
                else
                {
                    result = checked((sbyte)(ulong)((NativeIntValue2)value).fik().ToInt64());
                }

                break;
            }
	        case 12:
	        {
                result = checked((sbyte)(uint)((Int32Value)value).GetInt32());
                break;
            }
	        case 14:
	        {
                result = checked((sbyte)((DoubleValue)value).GetDouble());
                break;
            }
	        default:
            {
                throw new InvalidOperationException();
            }
        }
        interpreter.PushValue(new Int32Value((int)result));
    }
    /// <summary>
    /// Resolves a type token through the shared StringCache under a lock and caches the result only
    /// when ResolveTypeToken leaves cacheable set. The access check runs after the lock is
    /// released, and only when checkAccess is true.
    /// </summary>
    private Type ResolveType(int token, bool checkAccess)
    {
        Dictionary<int, object> dictionary;

        Monitor.Enter(dictionary = IlInterpreter.StringCache);
        Type type;
        try
        {
	        bool cacheable = true;
            object obj;
            if (cacheable && IlInterpreter.StringCache.TryGetValue(token, out obj))
            {
	            type = (Type)obj;
            }
            else
            {
	            MemberReference reference = this.ReadTokenInfo(token);
                type = this.ResolveTypeToken(token, reference, ref cacheable, checkAccess);
                if (cacheable)
                {
	                IlInterpreter.StringCache.Add(token, type);
                }
            }
        }
        finally
        {
	        Monitor.Exit(dictionary);
        }
        if (checkAccess)
        {
	        this.CheckSecurityAccess(type);
        }
        return type;
    }
    [DebuggerNonUserCode]
    private MethodBase ResolveMethodBase(int token)
    {
        MemberReference reference = this.ReadTokenInfo(token);
        MethodBase methodBase = this.ResolveMethodBase(token, reference);
        this.CheckSecurityAccess(methodBase);
        return methodBase;
    }
    private void ExecuteLoadLocalIndex(int index)
    {
        // Pushes a Clone of the local rather than the stored instance, so the stack entry and the
        // local slot are separate objects.
        this.PushValue(this.Locals[index].Clone());
    }
    private static void ExecuteCompareEqual(IlInterpreter interpreter, VariantValue operand)
    {
        // The right operand is on top, so it is popped first; the result is pushed as 1 or 0, as
        // decided by ehq.
        VariantValue right = interpreter.PopValue();
        VariantValue left = interpreter.PopValue();
        Int32Value result = new Int32Value();
        result.SetInt32(IlInterpreter.ehq(left, right) ? 1 : 0);
        interpreter.PushValue(result);
    }
    private static void ExecuteNop(IlInterpreter interpreter, VariantValue operand)
    {
    }
    private static void ExecuteDupAlias(IlInterpreter interpreter, VariantValue operand)
    {
        // Stores the top value through the pointer beneath it, through PopAndStore.
        interpreter.PopAndStore();
    }
    private static void ExecuteConvertToUInt16(IlInterpreter interpreter, VariantValue operand)
    {
        // Pops an enum, long, native int, Int32 or double value, converts it with a checked cast
        // to short, and pushes it as an Int32Value. Integer sources pass through an unsigned type
        // before that cast. Other type codes throw InvalidOperationException.
        VariantValue value = interpreter.PopValue();
        int typeCode = value.GetTypeCode();
        short result;
        switch (typeCode)
        {
	        case 2:
            {
                result = checked((short)Convert.ToUInt64(((EnumValue)value).dkc()));
                break;
            }
	        case 6:
            {
                result = checked((short)(ulong)((LongValue)value).GetValue3());
                break;
            }
	        case 11:
            {
                if (IntPtr.Size == 4)
                {
	                result = checked((short)((uint)((NativeIntValue2)value).fik().ToInt32()));
                }
                else
                {
	                result = checked((short)((ulong)((NativeIntValue2)value).fik().ToInt64()));
                }

                break;
            }
	        case 12:
            {
                result = checked((short)((uint)((Int32Value)value).GetInt32()));
                break;
            }
	        case 14:
            {
                result = checked((short)((DoubleValue)value).GetDouble());
                break;
            }
	        default:
            {
                throw new InvalidOperationException();
            }
        }
        interpreter.PushValue(new Int32Value((int)result));
    }
    private static void ExecuteThrowNotSupported(IlInterpreter interpreter, VariantValue operand)
    {
        // Always throws NotSupportedException, with its message taken from the resource strings.
        throw new NotSupportedException(ResourceStrings.GetString(984722733));
    }
}
