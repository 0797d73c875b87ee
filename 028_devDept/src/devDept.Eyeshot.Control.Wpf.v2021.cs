internal sealed partial class IlInterpreter {

    /// <summary>
    /// Implements an unsigned (unordered) less-than, dispatching on left.erv(). Enum operands (kind
    /// 19) are converted to Int32Value or Int64Value and the method recurses with the converted
    /// value. Kinds not listed fall through and yield false.
    /// </summary>
    private static bool LessThanUnsigned(StackValue left, StackValue right) {
        bool result = false;
        int kind = left.erv();
        switch (kind) {
        case 23:
            // An enum on the right is turned into an Int32Value through Convert.ToInt32 of dpf()
            // and compared again. The recursion ends because the new right operand has kind 23.
            if (right.erv() == 19) {
                return LessThanUnsigned(left, new Int32Value(System.Convert.ToInt32(((EnumValue)(object)right).dpf())));
            }
            // Both 32-bit values are reinterpreted as uint, so negatives compare high: left 1 and
            // right -1 give 1 < 4294967295, which is true.
            result = (uint)((Int32Value)(object)left).dml() < (uint)((Int32Value)(object)right).dml();
            break;
        case 26:
            if (right.erv() == 19) {
                return LessThanUnsigned(left, new Int64Value(System.Convert.ToInt64(((EnumValue)(object)right).dpf())));
            }
            // An Int32 right operand is sign-extended to long before the ulong comparison. Right
            // -1 becomes 0xFFFFFFFFFFFFFFFF, so every Int64 left except that value compares less.
            if (right.erv() == 23) {
                return LessThanUnsigned(left, new Int64Value((long)((Int32Value)(object)right).dml()));
            }
            result = (ulong)((Int64Value)(object)left).dic() < (ulong)((Int64Value)(object)right).dic();
            break;
        case 19:
            // An enum left operand is always widened to an Int64Value. The recursive call then
            // handles the right operand through the case-26 path, which covers Int32 and enum
            // right operands.
            return LessThanUnsigned(new Int64Value(System.Convert.ToInt64(((EnumValue)(object)left).dpf())), right);
        case 17:
            double leftDouble = ((DoubleValue)(object)left).dkp();
            double rightDouble = ((DoubleValue)(object)right).dkp();
            // Unordered semantics: if either operand is NaN the result is true, so 1.0 against NaN
            // returns true here, whereas the ordinary < would return false.
            result = leftDouble < rightDouble || double.IsNaN(leftDouble) || double.IsNaN(rightDouble);
            break;
        }
        return result;
    }

    private static bool AlwaysFalse() {
        return false;
    }

    /// <summary>
    /// Ignores the operand and always passes 1 to eiw. SlotOp below passes the operand's ezu()
    /// instead.
    /// </summary>
    private static void SlotOneOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.eiw(1);
    }

    /// <summary>
    /// Calls ConvertToUInt322 with false. This is a different method from the ConvertToUInt32(true)
    /// used by the checked handler further down.
    /// </summary>
    private static void ConvertToUInt32UncheckedOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.ConvertToUInt322(false);
    }

    /// <summary>
    /// Resolves the method for the instruction's emx() token, installs its generic arguments as the
    /// current method and type generic context, and invokes it through InvokeMethod with that
    /// context.
    /// </summary>
    private void InvokeGenericInstruction(TypeInstruction instruction) {
        OperandInfo info = ReadOperandInfo(instruction.emx());
        ArrayInstruction arrayInstruction = (ArrayInstruction)info.dvs();
        System.Reflection.MethodBase method = ResolveMethodWithCache(instruction.emx(), info);
        method.GetParameters();
        int flags = instruction.emv();
        // Bit 0x40000000 of emv() marks a virtual call; it is tested and then cleared. So flags
        // 0x40000005 yield isVirtual true, and flags 5 are passed on.
        bool isVirtual = (flags & 1073741824) != 0;
        flags &= -1073741825;
        // The previous generic context in dww and dwq is saved so the finally block can restore it
        // even if the call throws. This keeps a nested generic invocation from leaving its
        // arguments in place for the caller.
        System.Type[] savedMethodArguments = dww;
        System.Type[] savedTypeArguments = dwq;
        try {
            // GetGenericArguments on a ConstructorInfo throws NotSupportedException, so dww is set
            // to null for constructors.
            dww = method is System.Reflection.ConstructorInfo ? null : method.GetGenericArguments();
            dwq = method.DeclaringType.GetGenericArguments();
            InvokeMethod(flags, dww, dwq, isVirtual);
        } finally {
            dww = savedMethodArguments;
            dwq = savedTypeArguments;
        }
    }

    /// <summary>
    /// Bitwise AND over Int32 (kind 23), Int64 (kind 26) and enum (kind 19) operands. Pairings with
    /// an Int64 operand, or with an enum whose underlying type is long or ulong, produce an
    /// Int64Value; the remaining handled pairings produce an Int32Value. Combinations not listed,
    /// such as Int32 with Int64 or any double, throw.
    /// </summary>
    private StackValue AndValues(StackValue left, StackValue right) {
        if (left.erv() == 23) {
            if (right.erv() == 23) {
                int leftInt = ((Int32Value)(object)left).dml();
                int rightInt = ((Int32Value)(object)right).dml();
                Int32Value intResult = new Int32Value();
                intResult.dmm(leftInt & rightInt);
                return intResult;
            } else if (right.erv() == 19) {
                int leftValue = ((Int32Value)(object)left).dml();
                // The enum's underlying type picks the result width. For a long-backed enum
                // holding 0x1000000FF, int 0xFF AND that enum gives Int64Value 0xFF. For an
                // int-backed enum the AND stays in 32 bits.
                System.Type underlying = System.Enum.GetUnderlyingType(right.__n0d8084fe92a46889c931e367().GetType());
                if (underlying == typeof(long) || underlying == typeof(ulong)) {
                    long enumLong = System.Convert.ToInt64(right.__n0d8084fe92a46889c931e367());
                    // leftValue is sign-extended to long before the AND, so a negative int keeps
                    // all its upper bits set: -1 AND the enum yields the enum's full 64-bit value.
                    return new Int64Value(leftValue & enumLong);
                } else {
                    int enumInt = System.Convert.ToInt32(right.__n0d8084fe92a46889c931e367());
                    Int32Value enumResult = new Int32Value();
                    enumResult.dmm(leftValue & enumInt);
                    return enumResult;
                }
            }
        }
        if (left.erv() == 26) {
            if (right.erv() == 26) {
                long leftLong = ((Int64Value)(object)left).dic();
                long rightLong = ((Int64Value)(object)right).dic();
                Int64Value longResult = new Int64Value();
                longResult.did(leftLong & rightLong);
                return longResult;
            } else if (right.erv() == 19) {
                long leftValueLong = ((Int64Value)(object)left).dic();
                // The enum is converted to long whatever its underlying type, because the Int64
                // left side already fixes the width.
                long enumValue = System.Convert.ToInt64(right.__n0d8084fe92a46889c931e367());
                return new Int64Value(leftValueLong & enumValue);
            }
        }
        if (left.erv() == 19) {
            if (right.erv() == 23) {
                int rightValue = ((Int32Value)(object)right).dml();
                System.Type leftUnderlying = System.Enum.GetUnderlyingType(left.__n0d8084fe92a46889c931e367().GetType());
                if (leftUnderlying == typeof(long) || leftUnderlying == typeof(ulong)) {
                    // Mirror of the Int32-and-enum case with the operands swapped. rightValue is
                    // sign-extended when it is combined with a long-backed enum.
                    return new Int64Value(System.Convert.ToInt64(left.__n0d8084fe92a46889c931e367()) & rightValue);
                } else {
                    int leftEnumInt = System.Convert.ToInt32(left.__n0d8084fe92a46889c931e367());
                    Int32Value mixedResult = new Int32Value();
                    mixedResult.dmm(leftEnumInt & rightValue);
                    return mixedResult;
                }
            } else if (right.erv() == 26) {
                long leftEnumLong = System.Convert.ToInt64(left.__n0d8084fe92a46889c931e367());
                long rightLongValue = ((Int64Value)(object)right).dic();
                Int64Value mixedLongResult = new Int64Value();
                mixedLongResult.did(leftEnumLong & rightLongValue);
                return mixedLongResult;
            } else if (right.erv() == 19) {
                System.Type firstUnderlying = System.Enum.GetUnderlyingType(left.__n0d8084fe92a46889c931e367().GetType());
                System.Type secondUnderlying = System.Enum.GetUnderlyingType(right.__n0d8084fe92a46889c931e367().GetType());
                // If either enum is 64-bit backed, both are widened to long; two int-backed enums
                // stay in Int32.
                if (firstUnderlying == typeof(long) || firstUnderlying == typeof(ulong) || secondUnderlying == typeof(long) || secondUnderlying == typeof(ulong)) {
                    long firstLong = System.Convert.ToInt64(left.__n0d8084fe92a46889c931e367());
                    long secondLong = System.Convert.ToInt64(right.__n0d8084fe92a46889c931e367());
                    return new Int64Value(firstLong & secondLong);
                } else {
                    int firstInt = System.Convert.ToInt32(left.__n0d8084fe92a46889c931e367());
                    int secondInt = System.Convert.ToInt32(right.__n0d8084fe92a46889c931e367());
                    return new Int32Value(firstInt & secondInt);
                }
            }
        }
        // Reached for every unhandled pairing, including Int32 with Int64 and any double operand.
        throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Returns the invoker delegate for key, building it with CreateInvoker when it is missing. dxk
    /// holds finished handlers under its own lock. dwb holds the methods whose invoker is currently
    /// being built, so a second thread asking for the same method waits instead of generating a
    /// duplicate.
    /// </summary>
    private static CachedHandler GetCachedHandler(MethodKey key) {
        System.Collections.Generic.Dictionary<MethodKey, CachedHandler> handlerLock = dxk;
        CachedHandler handler;
        System.Threading.Monitor.Enter((object)handlerLock);
        try {
            dxk.TryGetValue(key, out handler);
        } finally {
            System.Threading.Monitor.Exit((object)handlerLock);
        }
        // Fast path: a handler already in dxk is returned without touching dwb.
        if (handler != null) {
            return handler;
        }
        System.Reflection.MethodBase method = key.GetMethod();
        System.Collections.Generic.Dictionary<System.Reflection.MethodBase, object> pendingLock = dwb;
        System.Threading.Monitor.Enter((object)pendingLock);
        try {
            // Monitor.Wait releases the dwb lock while sleeping and re-acquires it on wake-up. The
            // loop re-checks because PulseAll wakes every waiter and only one may claim the method
            // next. dwb is keyed by MethodBase, so keys that share a method but differ in
            // GetFlag() also wait for each other.
            while (dwb.ContainsKey(method)) {
                System.Threading.Monitor.Wait((object)dwb);
            }
            // Marks the method as claimed by this thread until the finally block below removes it.
            dwb[method] = null;
        } finally {
            System.Threading.Monitor.Exit((object)pendingLock);
        }
        try {
            handlerLock = dxk;
            System.Threading.Monitor.Enter((object)handlerLock);
            try {
                // Checked again after claiming, because a thread that held the claim earlier may
                // have stored the handler while this one waited.
                dxk.TryGetValue(key, out handler);
            } finally {
                System.Threading.Monitor.Exit((object)handlerLock);
            }
            if (handler == null) {
                // CreateInvoker runs outside every lock, so slow IL generation does not block
                // lookups of other keys in dxk.
                handler = CreateInvoker(method, key.GetFlag());
                handlerLock = dxk;
                System.Threading.Monitor.Enter((object)handlerLock);
                try {
                    dxk[key] = handler;
                } finally {
                    System.Threading.Monitor.Exit((object)handlerLock);
                }
            }
            return handler;
        } finally {
            // Runs both on success and when CreateInvoker throws, so the claim is always dropped
            // and waiting threads are woken; without it they would wait forever.
            pendingLock = dwb;
            System.Threading.Monitor.Enter((object)pendingLock);
            try {
                dwb.Remove(method);
                System.Threading.Monitor.PulseAll((object)dwb);
            } finally {
                System.Threading.Monitor.Exit((object)pendingLock);
            }
        }
    }

    private static void LoadByteElementOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.ReadArrayElement(typeof(byte));
    }

    private static void ConvertToDoubleOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.ConvertToType(typeof(double));
    }

    /// <summary>
    /// Equality test dispatching on left.erv(). Int32 and Int64 left operands accept enum and
    /// null-payload right operands by converting them, and the pointer kinds accept Int32 and Int64
    /// right operands. Operand kinds such as fields, locals and boxed values compare by their
    /// parts. Unlisted kinds compare the payloads returned by __n0d8084fe92a46889c931e367() with
    /// ==.
    /// </summary>
    private static bool AreEqual(StackValue left, StackValue right) {
        bool result = false;
        int kind = left.erv();
        switch (kind) {
        case 23:
            if (right.erv() == 19) {
                // The enum is converted to long before comparing, so an int-backed enum with value
                // 5 equals Int32 5.
                result = ((Int32Value)(object)left).dml() == System.Convert.ToInt64(((EnumValue)(object)right).dpf());
            } else if (right.erv() == 16 && right.__n0d8084fe92a46889c931e367() == null) {
                result = ((Int32Value)(object)left).dml() == 0;
            } else {
                result = ((Int32Value)(object)left).dml() == ((Int32Value)(object)right).dml();
            }
            break;
        case 26:
            if (right.erv() == 19) {
                result = ((Int64Value)(object)left).dic() == System.Convert.ToInt64(((EnumValue)(object)right).dpf());
            } else if (right.erv() == 16 && right.__n0d8084fe92a46889c931e367() == null) {
                result = ((Int64Value)(object)left).dic() == 0;
            } else {
                result = ((Int64Value)(object)left).dic() == ((Int64Value)(object)right).dic();
            }
            break;
        case 13:
            if (right.erv() == 16 && right.__n0d8084fe92a46889c931e367() == null) {
                result = ((IntPtrValue)(object)left).ewr() == System.IntPtr.Zero;
            } else if (right.erv() == 23) {
                // The Int32 is widened into an IntPtr before comparing, so IntPtr 10 equals Int32
                // 10.
                result = ((IntPtrValue)(object)left).ewr() == new System.IntPtr(((Int32Value)(object)right).dml());
            } else if (right.erv() == 26) {
                result = ((IntPtrValue)(object)left).ewr() == new System.IntPtr(((Int64Value)(object)right).dic());
            } else {
                result = ((IntPtrValue)(object)left).ewr() == ((IntPtrValue)(object)right).ewr();
            }
            break;
        case 24:
            if (right.erv() == 16 && right.__n0d8084fe92a46889c931e367() == null) {
                result = ((UIntPtrValue)(object)left).dos() == System.UIntPtr.Zero;
            } else if (right.erv() == 23) {
                // The Int32 is reinterpreted as uint for UIntPtr, so -1 compares equal to UIntPtr
                // 0xFFFFFFFF.
                result = ((UIntPtrValue)(object)left).dos() == new System.UIntPtr((uint)((Int32Value)(object)right).dml());
            } else if (right.erv() == 26) {
                result = ((UIntPtrValue)(object)left).dos() == new System.UIntPtr((ulong)((Int64Value)(object)right).dic());
            } else {
                result = ((UIntPtrValue)(object)left).dos() == ((UIntPtrValue)(object)right).dos();
            }
            break;
        case 16:
            result = left.__n0d8084fe92a46889c931e367() == right.__n0d8084fe92a46889c931e367();
            break;
        case 18:
            // An ObjectRefValue compared with a null kind-16 operand always yields false;
            // otherwise the two dpm() results are compared with ==.
            if (right.erv() == 16 && right.__n0d8084fe92a46889c931e367() == null) {
                result = false;
            } else {
                result = ((ObjectRefValue)(object)left).dpm() == ((ObjectRefValue)(object)right).dpm();
            }
            break;
        case 19:
            if (right.erv() == 19) {
                result = System.Convert.ToInt64(((EnumValue)(object)left).dpf()) == System.Convert.ToInt64(((EnumValue)(object)right).dpf());
            } else if (((EnumValue)(object)left).dpf() == null) {
                result = right.__n0d8084fe92a46889c931e367() == null;
            } else {
                if (right.__n0d8084fe92a46889c931e367() != null) {
                    result = System.Convert.ToInt64(((EnumValue)(object)left).dpf()) == System.Convert.ToInt64(right.__n0d8084fe92a46889c931e367());
                }
            }
            break;
        case 17:
            double leftDouble = ((DoubleValue)(object)left).dkp();
            double rightDouble = ((DoubleValue)(object)right).dkp();
            // NaN is unequal to everything, itself included. The explicit test is needed because
            // double.Equals reports NaN equal to NaN.
            if (double.IsNaN(leftDouble) || double.IsNaN(rightDouble)) {
                result = false;
            } else {
                result = leftDouble.Equals(rightDouble);
            }
            break;
        case 4:
        case 11:
            IndexedOperand leftIndexed = (IndexedOperand)(object)left;
            IndexedOperand rightIndexed = (IndexedOperand)(object)right;
            // Kinds 4 and 11 share IndexedOperand and delegate equality to its
            // __ne8bc2897dd395b20ac297d2d method.
            result = leftIndexed.__ne8bc2897dd395b20ac297d2d(rightIndexed);
            break;
        case 3:
            FieldOperand leftField = (FieldOperand)(object)left;
            FieldOperand rightField = (FieldOperand)(object)right;
            // Two field operands are equal only when both evc() and the field from eve() match.
            result = leftField.evc() == rightField.evc() && leftField.eve() == rightField.eve();
            break;
        case 5:
            LocalIndexValue leftLocal = (LocalIndexValue)(object)left;
            LocalIndexValue rightLocal = (LocalIndexValue)(object)right;
            result = leftLocal.euq() == rightLocal.euq();
            break;
        case 20:
            BoxedValue leftBoxed = (BoxedValue)(object)left;
            BoxedValue rightBoxed = (BoxedValue)(object)right;
            // Boxed values are compared by recursing on their inner erp() values, so two wrappers
            // around equal Int32 values compare equal.
            result = AreEqual(leftBoxed.erp(), rightBoxed.erp());
            break;
        default:
            result = left.__n0d8084fe92a46889c931e367() == right.__n0d8084fe92a46889c931e367();
            break;
        }
        return result;
    }

    /// <summary>
    /// Double-checked initialisation. The unlocked fll() test skips the lock once the shared
    /// RuntimeContext dwe is marked ready. The second test inside the lock stops two threads from
    /// both building dxf and calling Reserved().
    /// </summary>
    private void EnsureDispatchTable() {
        if (!dwe.fll()) {
            RuntimeContext context = dwe;
            System.Threading.Monitor.Enter((object)context);
            try {
                if (!dwe.fll()) {
                    dxf = eil(dwe);
                    Reserved();
                    // The ready flag is set last, after dxf is built and Reserved() has run, so a
                    // thread that sees fll() true skips the whole block.
                    dwe.flm(true);
                }
            } finally {
                System.Threading.Monitor.Exit((object)context);
            }
        }
        // If dxf is still null after the checks, for example when fll() was already true on entry,
        // it is built here outside the lock.
        if (dxf == null) {
            dxf = eil(dwe);
        }
    }

    private static void CallStaticOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.CallStatic(operand);
    }

    /// <summary>
    /// Signed and unsigned right shift on Int32 and Int64 values. An enum shift amount becomes an
    /// Int32, an enum value becomes an Int32 or Int64 by its underlying type, and the method
    /// recurses with the converted operand. A shift amount of kind Int64, or any other pairing,
    /// throws InvalidOperationException.
    /// </summary>
    private static StackValue ShiftRight(StackValue value, StackValue shift, bool unsigned) {
        if (value.erv() == 23) {
            if (shift.erv() == 23) {
                if (!unsigned) {
                    int signedValue = ((Int32Value)(object)value).dml();
                    int signedShift = ((Int32Value)(object)shift).dml();
                    return new Int32Value(signedValue >> signedShift);
                } else {
                    int unsignedValue = ((Int32Value)(object)value).dml();
                    int unsignedShift = ((Int32Value)(object)shift).dml();
                    // The value is reinterpreted as uint so zeros are shifted in: -8 shifted by 1
                    // gives 2147483644 here, against -4 in the signed branch. C# masks the count
                    // to its low 5 bits, so a shift of 33 acts as 1.
                    return new Int32Value((int)((uint)unsignedValue >> unsignedShift));
                }
            } else if (shift.erv() == 19) {
                return ShiftRight(value, new Int32Value(System.Convert.ToInt32(shift.__n0d8084fe92a46889c931e367())), unsigned);
            }
        }
        if (value.erv() == 26) {
            if (shift.erv() == 23) {
                if (!unsigned) {
                    long signedLong = ((Int64Value)(object)value).dic();
                    int signedLongShift = ((Int32Value)(object)shift).dml();
                    return new Int64Value(signedLong >> signedLongShift);
                } else {
                    long unsignedLong = ((Int64Value)(object)value).dic();
                    int unsignedLongShift = ((Int32Value)(object)shift).dml();
                    // Same logical shift at 64 bits; C# masks the count to its low 6 bits.
                    return new Int64Value((long)((ulong)unsignedLong >> unsignedLongShift));
                }
            } else if (shift.erv() == 19) {
                return ShiftRight(value, new Int32Value(System.Convert.ToInt32(shift.__n0d8084fe92a46889c931e367())), unsigned);
            }
        }
        if (value.erv() == 19) {
            // The enum's underlying type picks the width: long and ulong enums shift as Int64, all
            // others as Int32.
            System.Type underlying = System.Enum.GetUnderlyingType(value.__n0d8084fe92a46889c931e367().GetType());
            if (underlying == typeof(long) || underlying == typeof(ulong)) {
                return ShiftRight(new Int64Value(System.Convert.ToInt64(value.__n0d8084fe92a46889c931e367())), shift, unsigned);
            }
            return ShiftRight(new Int32Value(System.Convert.ToInt32(value.__n0d8084fe92a46889c931e367())), shift, unsigned);
        }
        throw new System.InvalidOperationException();
    }

    private static void ConvertToInt16Op(IlInterpreter interpreter, StackValue operand) {
        interpreter.ConvertToInt16(false);
    }

    private static void LoadDoubleElementOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.ReadArrayElement(typeof(double));
    }

    /// <summary>
    /// Handles an instance method whose name equals the string resolved from -436498257 and whose
    /// return type is by-reference. Instead of calling it, the method builds an ArrayReference for
    /// the element of target at the given indices. It returns false, leaving result untouched, when
    /// any condition fails, so the caller can fall back to a normal invocation.
    /// </summary>
    private bool TryCreateArrayAddress(System.Reflection.MethodBase method, object target, ref object result, object[] arguments) {
        if (!method.IsStatic && method.Name == StringResolver.GetString(-436498257)) {
            System.Reflection.MethodInfo methodInfo = method as System.Reflection.MethodInfo;
            if (methodInfo != null) {
                System.Type elementType = methodInfo.ReturnType;
                if (elementType.IsByRef) {
                    // The element type stored in the reference is the return type with its by-ref
                    // marker removed, e.g. int& becomes int.
                    elementType = elementType.GetElementType();
                    int count = arguments.Length;
                    // Requires at least one argument with an int first. Every argument is then
                    // unboxed as int to form one index per dimension, so arguments (2, 3) give
                    // indices {2, 3}.
                    if (count >= 1 && arguments[0] is int) {
                        int[] indices = new int[count];
                        for (int i = 0; i < count; i++) {
                            indices[i] = (int)arguments[i];
                        }
                        ArrayReference reference = new ArrayReference();
                        reference.dku((System.Array)target);
                        reference.dkw(indices);
                        reference.dnw(elementType);
                        result = reference;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private static void LoadStaticFieldOp(IlInterpreter interpreter, StackValue operand) {
        // The operand holds a token that is resolved through ResolveField, with its caching and
        // security check, before the FieldOperand is pushed.
        int token = ((Int32Value)(object)operand).dml();
        System.Reflection.FieldInfo field = interpreter.ResolveField(token);
        interpreter.PushOperand(new FieldOperand(field, null));
    }

    private static void ConvertToSingleOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.ConvertToType(typeof(float));
    }

    private static void MultiplyCheckedOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.MultiplyValues(true, false);
    }

    /// <summary>
    /// Reads the operand record stored at offset through dwu. The first value, read by dgm(),
    /// selects the layout: when dvo() is 1 the record carries a dhb() value, otherwise it carries
    /// an instruction decoded by DecodeInstruction.
    /// </summary>
    private OperandInfo ReadOperandInfo(int offset) {
        // dwu must be set before any operand lookup; a call before that throws
        // InvalidOperationException.
        if (dwu == null) {
            throw new System.InvalidOperationException();
        }
        ByteStream stream = dwu.dgg();
        // The __n69897f90a7eabebd48a1c1a8(offset, 0) call and the reads after it all happen under
        // the lock on the dgg() stream, so another thread cannot make the same calls in between.
        System.Threading.Monitor.Enter((object)stream);
        try {
            dwu.dgg().__n69897f90a7eabebd48a1c1a8(offset, 0);
            OperandInfo info = new OperandInfo();
            info.dvp(dwu.dgm());
            if (info.dvo() == 1) {
                info.dvr(dwu.dhb());
            } else {
                info.dvt(DecodeInstruction(dwu));
            }
            return info;
        } finally {
            System.Threading.Monitor.Exit((object)stream);
        }
    }

    private static void ConvertToUInt32CheckedOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.ConvertToUInt32(true);
    }

    private static void StoreIndirectHandler(IlInterpreter interpreter, StackValue operand) {
        interpreter.StoreIndirectOp();
    }

    /// <summary>
    /// Resolves a field token and memoises the result in dxm. dxm's lock is held for the whole
    /// lookup, including the ReadOperandInfo and ResolveFieldInfo calls on a miss.
    /// </summary>
    private System.Reflection.FieldInfo ResolveField(int token) {
        System.Collections.Generic.Dictionary<int, object> cache = dxm;
        System.Threading.Monitor.Enter((object)cache);
        try {
            // ResolveFieldInfo may clear cacheable through its ref parameter. Such a field is
            // resolved again on every call instead of being stored.
            bool cacheable = true;
            if (cacheable && dxm.TryGetValue(token, out object cached)) {
                System.Reflection.FieldInfo cachedField = (System.Reflection.FieldInfo)cached;
                // The security check also runs on cache hits, because dxm is keyed by token alone,
                // not by the calling method dwp that CheckSecurityCritical looks at.
                CheckSecurityCritical(cachedField);
                return cachedField;
            }
            OperandInfo info = ReadOperandInfo(token);
            System.Reflection.FieldInfo field = ResolveFieldInfo(token, info, ref cacheable);
            if (cacheable) {
                dxm.Add(token, field);
            }
            CheckSecurityCritical(field);
            return field;
        } finally {
            System.Threading.Monitor.Exit((object)cache);
        }
    }

    /// <summary>
    /// Stores the stream in dws, opens its body at offset 0 under the given name, and then runs it.
    /// OpenStream must come before RunMethodBody, which receives the arguments, generic context and
    /// locals unchanged.
    /// </summary>
    public object ExecuteDynamic(System.IO.Stream stream, string name, object[] arguments, System.Type[] methodArguments, System.Type[] typeArguments, object[] locals) {
        dws = stream;
        OpenStream(stream, name);
        return RunMethodBody(arguments, methodArguments, typeArguments, locals);
    }

    private static void PushLiteralOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.PushIntegerLiteral(((ReferenceValue)(object)operand).ezu());
    }

    /// <summary>
    /// Pops the top value and hands it to the dxc entry at index through
    /// __n98174b81b703e3bdc012014f, rather than replacing the dxc entry itself.
    /// </summary>
    private void StoreLocal(int index) {
        StackValue value = PopValue();
        dxc[index].__n98174b81b703e3bdc012014f(value);
    }

    /// <summary>
    /// True only when method is virtual and the type resolved from the current method's dwp.enm()
    /// derives from the method's declaring type. The declaring type itself, or an unrelated type,
    /// gives false.
    /// </summary>
    private bool IsOverriddenInCaller(System.Reflection.MethodBase method) {
        if (!method.IsVirtual) {
            return false;
        }
        if (ResolveTypeToken(dwp.enm(), true).IsSubclassOf(method.DeclaringType)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fields that are not init-only always pass. An init-only field may be written only when three
    /// conditions hold: its static-ness equals dwp.ens(), dwp.enk() matches one of two resolved
    /// strings, and the type resolved from dwp.enm() is exactly the field's declaring type. A
    /// derived type is therefore refused.
    /// </summary>
    private bool CanWriteField(FieldOperand operand) {
        if (!operand.eve().IsInitOnly) {
            return true;
        }
        if (operand.eve().IsStatic != dwp.ens()) {
            return false;
        }
        if (dwp.enk() != StringResolver.GetString(-436496502) && dwp.enk() != StringResolver.GetString(-436496458)) {
            return false;
        }
        return ResolveTypeToken(dwp.enm(), true) == operand.eve().DeclaringType;
    }

    private static void StoreElementOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.StoreArrayElement(dwl);
    }

    /// <summary>
    /// Invokes the static method named by a token. Arguments are popped last-first into an object
    /// array, converted to the parameter types and passed to InvokeMethod. Afterwards any
    /// AddressValue arguments receive the possibly updated array entries, and then the return value
    /// is pushed.
    /// </summary>
    private void CallStatic(StackValue tokenValue) {
        int token = ((Int32Value)(object)tokenValue).dml();
        System.Reflection.MethodBase method = ResolveMethod(token);
        System.Type declaringType = method.DeclaringType;
        System.Reflection.ParameterInfo[] parameters = method.GetParameters();
        int count = parameters.Length;
        object[] arguments = new object[count];
        System.Collections.Generic.Dictionary<int, AddressValue> addresses = new System.Collections.Generic.Dictionary<int, AddressValue>();
        // The last argument is on top of the stack, so the loop fills arguments from the end: for
        // f(a, b), b is popped into index 1 and a into index 0.
        for (int index = count - 1; index >= 0; index--) {
            StackValue value = PopValue();
            // An address argument is dereferenced for the call and remembered by index, so its
            // target can be written back once the call returns.
            if (value is AddressValue address) {
                addresses.Add(index, address);
                value = LoadOperand(address);
            }
            if (value.erw() != null) {
                // When erw() gives a type, the value is first converted through a StackValue made
                // for that type, then converted again to the parameter's declared type.
                value = StackValue.eru(null, value.erw()).__n98174b81b703e3bdc012014f(value);
            }
            StackValue converted = StackValue.eru(null, parameters[index].ParameterType).__n98174b81b703e3bdc012014f(value);
            arguments[index] = converted.__n0d8084fe92a46889c931e367();
        }
        object returnValue;
        try {
            returnValue = InvokeMethod(method, null, arguments, false);
        } catch (System.Reflection.TargetInvocationException ex) {
            // The reflection wrapper is stripped so HandleException sees the exception thrown by
            // the callee. On this path nothing is pushed and no address is written back.
            System.Exception inner = ex.InnerException ?? ex;
            HandleException(inner);
            return;
        }
        // Writes back by-ref results: the invocation may have replaced entries of arguments, and
        // each is stored through its original AddressValue.
        foreach (var entry in addresses) {
            StoreMember(entry.Value, StackValue.eru(arguments[entry.Key], null));
        }
        PushOperand(StackValue.eru(returnValue, declaringType));
    }

    private static void PushTwoOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.PushInt(2);
    }

    private static void LoadLocalReferenceOp(IlInterpreter interpreter, StackValue operand) {
        ReferenceValue reference = (ReferenceValue)operand;
        BoxedValue boxed = new BoxedValue();
        // The dxc entry selected by the operand's ezu() is wrapped in a BoxedValue and pushed.
        boxed.erq(interpreter.dxc[(int)reference.ezu()]);
        interpreter.PushOperand(boxed);
    }

    private static void SlotOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.eiw(((ReferenceValue)(object)operand).ezu());
    }

    private static void ConvertToUInt16Op(IlInterpreter interpreter, StackValue operand) {
        interpreter.ConvertToType(typeof(ushort));
    }

    /// <summary>
    /// Value types and generic parameters need unbox.any to get a typed value out of an object
    /// slot; reference types are only cast, through EmitCastClass.
    /// </summary>
    private static void EmitUnbox(System.Reflection.Emit.ILGenerator generator, System.Type type) {
        if (type.IsValueType || TypeHelper.epg(type).IsGenericParameter) {
            generator.Emit(System.Reflection.Emit.OpCodes.Unbox_Any, type);
        } else {
            EmitCastClass(generator, type);
        }
    }

    private int GetIdentifier() {
        return -37229250;
    }

    /// <summary>
    /// Pops an Int32, Int64, double or enum and pushes it as an IntPtrValue sized for the running
    /// process (IntPtr.Size 4 or 8). With overflowCheck set, the conversions run in checked
    /// contexts and throw OverflowException on out-of-range input. Any other kind throws
    /// InvalidOperationException.
    /// </summary>
    private void ConvertToNativeInt(bool overflowCheck) {
        StackValue value = PopValue();
        bool is32Bit = System.IntPtr.Size == 4;
        int kind = value.erv();
        System.IntPtr pointer;
        switch (kind) {
        case 23:
            int intValue = ((Int32Value)(object)value).dml();
            if (is32Bit) {
                if (overflowCheck) {
                    // Under checked, the cast to uint throws for negative input, so only 0 through
                    // int.MaxValue pass on 32-bit.
                    pointer = new System.IntPtr(checked((int)(uint)intValue));
                } else {
                    pointer = new System.IntPtr(intValue);
                }
            } else {
                if (overflowCheck) {
                    pointer = new System.IntPtr((long)checked((uint)intValue));
                } else {
                    // On 64-bit the 32-bit value goes through uint and is zero-extended: -1
                    // becomes 4294967295.
                    pointer = new System.IntPtr((long)(uint)intValue);
                }
            }
            break;
        case 26:
            long longValue = ((Int64Value)(object)value).dic();
            if (is32Bit) {
                if (overflowCheck) {
                    pointer = new System.IntPtr(checked((int)(ulong)longValue));
                } else {
                    // Unchecked narrowing keeps the low 32 bits: 0x100000005 becomes 5.
                    pointer = new System.IntPtr((int)longValue);
                }
            } else {
                if (overflowCheck) {
                    pointer = new System.IntPtr(checked((long)(ulong)longValue));
                } else {
                    pointer = new System.IntPtr(longValue);
                }
            }
            break;
        case 17:
            double doubleValue = ((DoubleValue)(object)value).dkp();
            if (is32Bit) {
                if (overflowCheck) {
                    // The double is truncated toward zero through ulong first. Under checked,
                    // negatives, NaN and values too large throw.
                    pointer = new System.IntPtr(checked((int)(ulong)doubleValue));
                } else {
                    pointer = new System.IntPtr((int)(ulong)doubleValue);
                }
            } else {
                if (overflowCheck) {
                    pointer = new System.IntPtr(checked((long)(ulong)doubleValue));
                } else {
                    // Unchecked on 64-bit, the double goes straight to long and its fraction is
                    // dropped: 3.9 becomes 3.
                    pointer = new System.IntPtr((long)doubleValue);
                }
            }
            break;
        case 19:
            if (overflowCheck) {
                // Enums go through Convert.ToInt64. On a 32-bit process the IntPtr(long)
                // constructor then throws OverflowException for values outside the int range.
                pointer = new System.IntPtr(System.Convert.ToInt64(((EnumValue)(object)value).dpf()));
            } else {
                pointer = new System.IntPtr(System.Convert.ToInt64(((EnumValue)(object)value).dpf()));
            }
            break;
        default:
            throw new System.InvalidOperationException();
        }
        IntPtrValue result = new IntPtrValue();
        result.ews(pointer);
        PushOperand(result);
    }

    private static void LoadInt16ElementOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.ReadArrayElement(typeof(short));
    }

    private static void ConvertToNativeIntCheckedOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.ConvertToNativeInt(true);
    }

    private static void CompareIsGreaterOp(IlInterpreter interpreter, StackValue operand) {
        // Pops right before left because the right operand was pushed last, then pushes 1 or 0 as
        // an Int32Value.
        StackValue right = interpreter.PopValue();
        StackValue left = interpreter.PopValue();
        interpreter.PushOperand(new Int32Value(IsGreaterThan(left, right) ? 1 : 0));
    }

    private void OpenStream(System.IO.Stream stream, string name) {
        OpenBody(stream, 0, name);
    }

    private static void CompareGreaterThanOp(IlInterpreter interpreter, StackValue operand) {
        // Same pop order as CompareIsGreaterOp, but the test is GreaterThanOp.
        StackValue right = interpreter.PopValue();
        StackValue left = interpreter.PopValue();
        interpreter.PushOperand(new Int32Value(GreaterThanOp(left, right) ? 1 : 0));
    }

    private void ReleaseMonitor(ref MonitorState state) {
        // Monitor.Exit on dwk is called only when state.elj is true; exiting a monitor the thread
        // does not hold would throw SynchronizationLockException.
        if (state.elj) {
            System.Threading.Monitor.Exit(dwk);
        }
    }

    private void PushExceptionFrameIfSet(StackValue operand) {
        // Pops an Int32 flag. When it is nonzero, an ExceptionFrame holding the current position
        // dwi and dwc is pushed on dwh and dxa is cleared. eim() runs in both cases.
        if (((Int32Value)(object)PopValue()).dml() != 0) {
            dwh.Push(new ExceptionFrame(dwi, dwc));
            dxa = false;
        }
        eim();
    }

    /// <summary>
    /// Main dispatch loop: calls InvokeDispatchTarget repeatedly until dwj is set or dwi reaches
    /// dxi, which is read once at entry. A pending jump in dwz takes precedence over the end check
    /// and is consumed before the next dispatch.
    /// </summary>
    private void RunLoop(bool nested) {
        uint end = dxi;
        while (true) {
            try {
                while (!dwj) {
                    // A target set by SetPendingJump moves dwi and is then cleared, so each
                    // pending jump is taken once, even when the target lies at or past end.
                    if (dwz.HasValue) {
                        dwi = dwz.Value;
                        JumpTo(dwi);
                        dwz = null;
                    } else if (dwi >= end) {
                        break;
                    }
                    InvokeDispatchTarget();
                }
            } catch (System.Exception ex) {
                // An exception thrown by an instruction goes to ProcessExceptionHandlers. The
                // outer run stores the result in dwc and re-enters the inner loop, which continues
                // from the dwi and dwz state left after handler processing.
                object handled = ProcessExceptionHandlers(ex, 0);
                if (!nested) {
                    dwc = handled;
                    continue;
                }
                // A nested run returns after handler processing without storing the result in dwc.
                break;
            }
            break;
        }
    }

    private static void ExclusiveOrOp(IlInterpreter interpreter, StackValue operand) {
        StackValue right = interpreter.PopValue();
        StackValue left = interpreter.PopValue();
        interpreter.PushOperand(interpreter.ExclusiveOr(left, right));
    }

    private static void CallMethodTokenOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.CallMethodToken(operand);
    }

    private static void UnsupportedOp(IlInterpreter interpreter, StackValue operand) {
        throw new System.NotSupportedException(StringResolver.GetString(-436496576));
    }

    /// <summary>
    /// Pops the instance and looks for the most derived override of the token's method. It walks
    /// from the instance's runtime type toward the declaring type, taking the first declared method
    /// with the same name and exact parameter types whose GetBaseDefinition() is the resolved
    /// method. Without a match, the resolved method itself is pushed in a MethodHandleValue.
    /// </summary>
    private static void LoadVirtualMethodOp(IlInterpreter interpreter, StackValue operand) {
        Int32Value token = (Int32Value)operand;
        System.Reflection.MethodBase method = interpreter.ResolveMethod(token.dml());
        System.Type declaringType = method.DeclaringType;
        System.Type instanceType = interpreter.PopValue().__n0d8084fe92a46889c931e367().GetType();
        System.Reflection.ParameterInfo[] parameters = method.GetParameters();
        System.Type[] parameterTypes = new System.Type[parameters.Length];
        for (int index = 0; index < parameters.Length; index++) {
            parameterTypes[index] = parameters[index].ParameterType;
        }
        System.Reflection.MethodBase target = null;
        // The walk stops at declaringType. For Derived : Middle : Base with the method declared on
        // Base, it checks Derived, then Middle, and never Base itself.
        for (System.Type current = instanceType; current != null && current != declaringType; current = current.BaseType) {
            System.Reflection.MethodInfo candidate = current.GetMethod(method.Name, System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.ExactBinding, null, System.Reflection.CallingConventions.Any, parameterTypes, null);
            if (candidate != null && candidate.GetBaseDefinition() == method) {
                target = candidate;
                break;
            }
        }
        if (target == null) {
            target = method;
        }
        MethodHandleValue handle = new MethodHandleValue();
        handle.dlk(target);
        interpreter.PushOperand(handle);
    }

    /// <summary>
    /// Signed mode uses long %, whose sign follows the dividend (-7 % 2 is -1). Unsigned mode
    /// reinterprets both as ulong, so -7 % 2 becomes 18446744073709551609 % 2, which is 1. A zero
    /// divisor throws DivideByZeroException in either mode.
    /// </summary>
    private static StackValue Int64Remainder(StackValue left, StackValue right, bool unsigned) {
        if (!unsigned) {
            long dividend = ((Int64Value)(object)left).dic();
            long divisor = ((Int64Value)(object)right).dic();
            return new Int64Value(dividend % divisor);
        } else {
            long unsignedDividend = ((Int64Value)(object)left).dic();
            ulong unsignedDivisor = (ulong)((Int64Value)(object)right).dic();
            return new Int64Value((long)((ulong)unsignedDividend % unsignedDivisor));
        }
    }

    private static void RemainderUnsignedOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.RemainderOp(true);
    }

    private static void UnsupportedAltOp(IlInterpreter interpreter, StackValue operand) {
        throw new System.NotSupportedException(StringResolver.GetString(-436496404));
    }

    private static bool IsInRange(uint value, uint start, uint length) {
        // Both ends are inclusive: with start 10 and length 5, the values 10 through 15 are in
        // range, six values in all.
        return value >= start && value <= start + length;
    }

    private static void PushExceptionFrameOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.PushExceptionFrameIfSet(operand);
    }

    /// <summary>
    /// A generic-parameter type matches with distance 0, unless info carries a call instruction
    /// whose euf() is false. Other types match when TypeMatcher.dnk accepts them against the type
    /// resolved from dvq(), which also sets distance.
    /// </summary>
    private bool MatchesConstraint(System.Type type, OperandInfo info, out int distance) {
        distance = 0;
        CallInstruction call = (CallInstruction)info.dvs();
        if (TypeHelper.epg(type).IsGenericParameter) {
            if (call != null && !call.euf()) {
                return false;
            }
            return true;
        }
        System.Type resolved = ResolveTypeToken(info.dvq(), false);
        if (!TypeMatcher.dnk(type, resolved, out distance)) {
            return false;
        }
        return true;
    }

    private static void PushValueOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.PushOperand(operand);
    }

    private static void PushValueAltOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.PushOperand(operand);
    }

    private void CheckSecurityCritical(System.Reflection.MemberInfo member) {
        // Only active when eiu() holds and the current method dwp does not report enu(). Walks
        // from member outward through its declaring types, inspecting attributes defined in the
        // runtime's own assembly. The first attribute whose full name matches one of two resolved
        // names settles the result, and only the first name marks the member critical.
        if (eiu() && !dwp.enu()) {
            System.Reflection.MemberInfo current;
            bool critical = false;
            bool decided = false;
            System.Type attributeType;
            string attributeName;
            System.Reflection.Assembly runtimeAssembly = typeof(System.Security.SecurityCriticalAttribute).Assembly;
            for (current = member; current != null && !decided; current = current.DeclaringType) {
                object[] attributes = current.GetCustomAttributes(false);
                foreach (object attribute in attributes) {
                    attributeType = attribute.GetType();
                    // Attributes from other assemblies are ignored even when their full name
                    // matches, so a same-named type declared elsewhere has no effect.
                    if (attributeType.Assembly == runtimeAssembly) {
                        attributeName = attributeType.FullName;
                        if (StringResolver.GetString(-436497135).Equals(attributeName, System.StringComparison.Ordinal)) {
                            critical = true;
                            decided = true;
                            break;
                        }
                        if (StringResolver.GetString(-436497119).Equals(attributeName, System.StringComparison.Ordinal)) {
                            // The second name ends the walk without marking the member critical,
                            // so an outer declaring type cannot change the outcome.
                            decided = true;
                            break;
                        }
                    }
                }
            }
            // A critical member produces an exception chosen by its kind. Methods, fields and
            // types get the method, field and type-load errors built with the caller's type name;
            // anything else gets a SecurityException.
            if (critical) {
                if (member is System.Reflection.MethodBase) {
                    string methodName = DescribeMethod((System.Reflection.MethodBase)member);
                    throw CreateMethodAccessException(FormatTypeName(dwp), methodName);
                } else if (member is System.Reflection.FieldInfo) {
                    string fieldName = member.DeclaringType.FullName + StringResolver.GetString(-436497163) + member.Name;
                    throw BuildFieldAccessError(FormatTypeName(dwp), fieldName);
                } else if (member is System.Type) {
                    string typeName = ((System.Type)member).FullName;
                    throw CreateTypeLoadException(FormatTypeName(dwp), typeName);
                } else {
                    throw new System.Security.SecurityException(StringResolver.GetString(-436497155));
                }
            }
        }
    }

    private static void PushFourOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.PushInt(4);
    }

    private static void StoreObjectElementOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.StoreArrayElement(TypeHelper.eoz);
    }

    private static void ConvertToByteCheckedOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.ConvertToByte(true);
    }

    /// <summary>
    /// Adds two Int64 values. With overflowCheck the addition throws OverflowException, judged as
    /// signed or unsigned according to unsigned. long.MaxValue + 1 throws only in signed mode,
    /// while -1 + 1, read as 0xFFFFFFFFFFFFFFFF + 1, throws only in unsigned mode. Without
    /// overflowCheck both modes wrap.
    /// </summary>
    private static StackValue Int64Add(StackValue left, StackValue right, bool overflowCheck, bool unsigned) {
        if (!unsigned) {
            long first = ((Int64Value)(object)left).dic();
            long second = ((Int64Value)(object)right).dic();
            long sum;
            if (overflowCheck) {
                sum = checked(first + second);
            } else {
                sum = first + second;
            }
            return new Int64Value(sum);
        } else {
            ulong unsignedFirst = (ulong)((Int64Value)(object)left).dic();
            ulong unsignedSecond = (ulong)((Int64Value)(object)right).dic();
            ulong unsignedSum;
            if (overflowCheck) {
                unsignedSum = checked(unsignedFirst + unsignedSecond);
            } else {
                unsignedSum = unsignedFirst + unsignedSecond;
            }
            // The unsigned sum is stored back as long bits, so ulong 0xFFFFFFFFFFFFFFFF is held as
            // -1.
            return new Int64Value((long)unsignedSum);
        }
    }

    private void SetPendingJump(uint target) {
        // Only records the target. RunLoop applies it before the next dispatch, so the instruction
        // that sets it runs to completion first.
        dwz = new uint?(target);
    }

    private static void StoreIndirectAltHandler(IlInterpreter interpreter, StackValue operand) {
        interpreter.StoreIndirectOp();
    }

    private static void ConvertToObjectOp(IlInterpreter interpreter, StackValue operand) {
        interpreter.ConvertToType(TypeHelper.eoz);
    }

    /// <summary>
    /// Conditional("DEBUG") makes the compiler drop calls to DebugLog, including evaluation of
    /// their arguments, from callers built without DEBUG; the body is empty anyway.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void DebugLog(string message) {
    }

    /// <summary>
    /// Emits a DynamicMethod that takes an object receiver and an argument array of type dxg,
    /// returns object, and is wrapped as a CachedHandler. Arguments are unboxed into typed locals,
    /// the method is called or constructed, and the result is boxed. By-ref arguments are copied
    /// back into the array in a finally block, so their updates reach the array even when the
    /// callee throws.
    /// </summary>
    private static CachedHandler CreateInvoker(System.Reflection.MethodBase method, bool useVirtualCall) {
        System.Reflection.Emit.DynamicMethod dynamicMethod = null;
        if (dynamicMethod == null) {
            // The last constructor argument skips JIT visibility checks, and the owner module is
            // this type's module, which lets the generated code call non-public members.
            dynamicMethod = new System.Reflection.Emit.DynamicMethod(string.Empty, TypeHelper.eoz, new System.Type[] { TypeHelper.eoz, dxg }, typeof(IlInterpreter).Module, true);
        }
        System.Reflection.Emit.ILGenerator iLGenerator = dynamicMethod.GetILGenerator();
        System.Reflection.ParameterInfo[] parameters = method.GetParameters();

        System.Type[] parameterTypes = new System.Type[parameters.Length];
        bool hasByRef = false;
        for (int i = 0; i < parameters.Length; i++) {
            System.Type type = parameters[i].ParameterType;
            // A by-ref parameter gets a local of its element type, and that local's address is
            // passed instead; ref int, for example, gets an int local.
            if (type.IsByRef) {
                hasByRef = true;
                type = type.GetElementType();
            }
            parameterTypes[i] = type;
        }
        System.Reflection.Emit.LocalBuilder[] locals = new System.Reflection.Emit.LocalBuilder[parameterTypes.Length];
        if (locals.Length != 0) {
            // InitLocals makes each local start at its default value before the array values are
            // stored into it.
            dynamicMethod.InitLocals = true;
        }
        for (int j = 0; j < parameterTypes.Length; j++) {
            locals[j] = iLGenerator.DeclareLocal(parameterTypes[j]);
        }
        // For each index k this emits a load of arg1[k], unboxes or casts it to the parameter
        // type, and stores it in local k. A null entry for a value-type parameter makes unbox.any
        // throw NullReferenceException when the delegate runs.
        for (int k = 0; k < parameterTypes.Length; k++) {
            iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
            EmitLoadInt32(iLGenerator, k);
            iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldelem_Ref);
            EmitUnbox(iLGenerator, parameterTypes[k]);
            iLGenerator.Emit(System.Reflection.Emit.OpCodes.Stloc, locals[k]);
        }
        if (hasByRef) {
            iLGenerator.BeginExceptionBlock();
        }
        if (!method.IsStatic && !method.IsConstructor) {
            iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
            System.Type declaringType = method.DeclaringType;
            // A value-type receiver is unboxed to a managed pointer so the call acts on the boxed
            // instance. callvirt is then turned off and a direct call is emitted.
            if (declaringType.IsValueType) {
                iLGenerator.Emit(System.Reflection.Emit.OpCodes.Unbox, declaringType);
                useVirtualCall = false;
            } else {
                EmitCastClass(iLGenerator, declaringType);
            }
        }
        for (int l = 0; l < parameterTypes.Length; l++) {
            if (parameters[l].ParameterType.IsByRef) {
                iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldloca_S, locals[l]);
            } else {
                iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldloc, locals[l]);
            }
        }
        // Constructors are invoked with newobj, which needs no receiver, and the new instance is
        // boxed so it can be returned as object.
        if (method.IsConstructor) {
            iLGenerator.Emit(System.Reflection.Emit.OpCodes.Newobj, (System.Reflection.ConstructorInfo)method);
            EmitBox(iLGenerator, method.DeclaringType);
        } else {
            System.Reflection.MethodInfo methodInfo = (System.Reflection.MethodInfo)method;
            if (!useVirtualCall || method.IsStatic) {
                iLGenerator.EmitCall(System.Reflection.Emit.OpCodes.Call, methodInfo, null);
            } else {
                iLGenerator.EmitCall(System.Reflection.Emit.OpCodes.Callvirt, methodInfo, null);
            }
            // When the return type equals dwn, null is loaded so exactly one object is still on
            // the stack for ret.
            if (methodInfo.ReturnType == dwn) {
                iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldnull);
            } else {
                EmitBox(iLGenerator, methodInfo.ReturnType);
            }
        }
        // The result is saved in a local because leaving the protected block empties the
        // evaluation stack; it is reloaded after EndExceptionBlock.
        if (hasByRef) {
            System.Reflection.Emit.LocalBuilder localBuilder = iLGenerator.DeclareLocal(TypeHelper.eoz);
            iLGenerator.Emit(System.Reflection.Emit.OpCodes.Stloc, localBuilder);
            iLGenerator.BeginFinallyBlock();
            for (int m = 0; m < parameterTypes.Length; m++) {
                if (parameters[m].ParameterType.IsByRef) {
                    iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
                    EmitLoadInt32(iLGenerator, m);
                    iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldloc, locals[m]);
                    // Value-type and generic-parameter locals are boxed before stelem.ref stores
                    // them back into the object array; reference-type locals are stored as they
                    // are.
                    if (locals[m].LocalType.IsValueType || TypeHelper.epg(locals[m].LocalType).IsGenericParameter) {
                        iLGenerator.Emit(System.Reflection.Emit.OpCodes.Box, locals[m].LocalType);
                    }
                    iLGenerator.Emit(System.Reflection.Emit.OpCodes.Stelem_Ref);
                }
            }
            iLGenerator.EndExceptionBlock();
            iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldloc, localBuilder);
        }
        iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ret);
        return (CachedHandler)dynamicMethod.CreateDelegate(typeof(CachedHandler));
    }
}
