using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;
internal sealed partial class IlInterpreter {
    private Type[] ArgumentTypes;
    private static readonly Dictionary<MethodBase, int> MethodIndexes;
    private BodyReader ActiveReader;
    private StackValue[] Locals;
    private static readonly Dictionary<MethodKey, MethodEntry> ConversionCache;
    private StackValue ReturnValue;
    private bool IsInitialized;
    private static Type MarkerType;
    private uint CodeLength;
    private bool IsFinished;
    private StackValue[] Arguments;
    private Stack<FrameState> FrameStack;
    private readonly Stack<StackValue> OperandStack;
    private static readonly Dictionary<int, object> TokenCache;
    private static object SyncRoot;
    private readonly Stack<HandlerState> HandlerStack;
    private long InstructionOffset;
    private static Type NativeIntType;
    private readonly ExecutionContext Context;
    private BodyReader MethodBody;
    private static Dictionary<int, TokenResolver> TokenResolvers;
    private uint? PendingJump;
    private byte[] IlBytes;
    private StackValue CurrentValue;
    private Type[] GenericArguments;
    private static Type MethodBaseType;
    private Stream CodeStream;
    private ExceptionClause[] ExceptionClauses;
    private static Type VoidType;
    private CallFrame CurrentFrame;
    private object[] BoxedValues;
    private readonly Module ExecutingModule;
    private uint StackHeight;
    private static Type ObjectArrayType;
    private static Type AssemblyType;
    private uint CurrentOffset;
    private Type DeclaringType;
    private static Type RuntimeHelpersType;
    private static readonly Dictionary<MethodBase, object> MethodObjectCache;
    private object LastObject;
    public IlInterpreter(ExecutionContext a, Module b) {
        HandlerStack = new Stack<HandlerState>();
        OperandStack = new Stack<StackValue>(16);
        Context = a;
        ExecutingModule = b;
        Initialize();
    }
    public IlInterpreter(ExecutionContext a) : this(a, typeof(IlInterpreter).Module) { }
    static IlInterpreter() {
        SyncRoot = new object();
        ConversionCache = new Dictionary<MethodKey, MethodEntry>(256);
        MethodIndexes = new Dictionary<MethodBase, int>(256);
        MethodObjectCache = new Dictionary<MethodBase, object>();
        TokenCache = new Dictionary<int, object>();
        MarkerType = typeof(MarkerClass);
        VoidType = typeof(void);
        ObjectArrayType = typeof(object[]);
        NativeIntType = typeof(IntPtr);
        AssemblyType = typeof(Assembly);
        MethodBaseType = typeof(MethodBase);
        RuntimeHelpersType = typeof(RuntimeHelpers);
    }
    /// <summary>
    /// Pops value, index and array in reverse push order. int and uint arrays are written directly;
    /// enum element arrays keep their own type, and every other element type is stored through the
    /// Int32 path.
    /// </summary>
    private static void StoreElement(IlInterpreter a, StackValue b) {
        object c = a.Pop().GetObject();
        long d = a.PopIndex();
        Array e = (Array) a.Pop().GetObject();
        Type f = e.GetType().GetElementType();
        if (f == typeof(Int32)) {
            StackValue g = StackValue.FromObject(c, typeof(Int32));
            ((Int32[]) e)[d] = (Int32) g.GetObject();
        } else {
            if (f == typeof(UInt32)) {
                StackValue h = StackValue.FromObject(c, typeof(UInt32));
                ((UInt32[]) e)[d] = (UInt32) h.GetObject();
            } else {
                if (f.IsEnum) {
                    a.StoreArrayElement(f, c, d, e);
                } else {
                    a.StoreArrayElement(typeof(Int32), c, d, e);
                }
            }
        }
    }
    /// <summary>
    /// Runs instructions until IsFinished or the offset passes the code end. A thrown exception
    /// goes to HandleException and the loop resumes at whatever jump that sets. Parameter a marks a
    /// nested call: the outer call retries once through a recursive RunLoop(true) and then returns,
    /// while the nested call keeps looping.
    /// </summary>
    private void RunLoop(bool a) {
        var b = CodeLength;
        while (true) {
            try {
                while (!IsFinished) {
                    // A pending jump is applied before the next instruction so a branch takes
                    // effect only after the instruction that set it has finished.
                    if (PendingJump != null) {
                        CurrentOffset = PendingJump.Value;
                        SeekTo(CurrentOffset);
                        PendingJump = null;
                    } else {
                        // The end check is skipped when a jump was applied, so a jump target is
                        // executed even if it equals the code length.
                        if (CurrentOffset >= b) {
                            break;
                        }
                    }
                    ExecuteInstruction();
                }
            } catch(Exception e) {
                HandleException(e, 0u);
                if (!a) {
                    RunLoop(true);
                    break;
                }
                continue;
            }
            break;
        }
    }
    /// <summary>
    /// Compares for less-than after widening: an enum is converted to long or int to match the
    /// other side, and an int is widened to long against a long. An int compared with a long (left
    /// int, right long) is cast straight to Int32Value.
    /// </summary>
    private static bool IsLessThan(StackValue a, StackValue b) {
        var c = false;
        switch (a.GetKind()) {
            case 1:
                if (b.GetKind() == 19) {
                    return IsLessThan(a, new Int32Value(Convert.ToInt32(((BoxedValue) b).GetValue())));
                }
                c = ((Int32Value) a).GetValue() < ((Int32Value) b).GetValue();
                break;
            case 13:
                if (b.GetKind() == 19) {
                    return IsLessThan(a, new Int64Value(Convert.ToInt64(((BoxedValue) b).GetValue())));
                }
                if (b.GetKind() == 1) {
                    return IsLessThan(a, new Int64Value((long) ((Int32Value) b).GetValue()));
                }
                c = ((Int64Value) a).GetValue() < ((Int64Value) b).GetValue();
                break;
            case 19:
                return IsLessThan(new Int64Value(Convert.ToInt64(((BoxedValue) a).GetValue())), b);
            case 8:
                c = ((DoubleValue) a).GetValue() < ((DoubleValue) b).GetValue();
                break;
        }
        return c;
    }
    private static void Branch(IlInterpreter a, StackValue b) {
        var c = ((UInt32Value) b).GetValue();
        a.JumpTo(c);
    }
    private static void PushLessThan(IlInterpreter a, StackValue b) {
        var c = a.Pop();
        var d = a.Pop();
        // Operands pop in reverse, so d is the earlier pushed value and the result is d < c,
        // pushed as 1 or 0.
        a.Push(new Int32Value(IsLessThan(d, c) == true ? 1 : 0));
    }
    private void StoreLocal(int a) {
        var b = Pop();
        Locals[a].Assign(b);
    }
    /// <summary>
    /// Binary multiply over mixed operand kinds. Kinds seen here: 1 is Int32Value, 13 is
    /// Int64Value, 8 is DoubleValue, 19 is a boxed enum. c requests overflow checking and d treats
    /// the operands as unsigned; an unsupported pairing throws InvalidOperationException.
    /// </summary>
    private static StackValue Multiply(StackValue a, StackValue b, bool c, bool d) {
        if (a.GetKind() == 1) {
            if (b.GetKind() == 1) {
                if (!d) {
                    var e = ((Int32Value) a).GetValue();
                    var f = ((Int32Value) b).GetValue();
                    int g;
                    if (c) {
                        g = checked(e * f);
                    } else  {
                        g = e * f;
                    }
                    return new Int32Value(g);
                } else {
                    // Unsigned path: reinterpret the int bits as uint so checked overflow follows
                    // unsigned rules, e.g. -1 becomes 4294967295 and any product with it above 1
                    // overflows.
                    var h = (UInt32) (((Int32Value) a).GetValue());
                    var i = (UInt32) (((Int32Value) b).GetValue());
                    UInt32 j;
                    if (c) {
                        j = checked(h * i);
                    } else  {
                        j = h * i;
                    }
                    // The uint product is stored back as an Int32Value with the same bits; the
                    // stack keeps no separate unsigned 32-bit kind.
                    return new Int32Value((Int32) j);
                }
            } else {
                if (b.GetKind() == 13) {
                    return MultiplyInt64(new Int64Value((long) ((Int32Value) a).GetValue()), b, c, d);
                } else  {
                    if (b.GetKind() == 19) {
                        // An enum operand is narrowed by its underlying type: 64-bit enums go to
                        // the long path so their values are not truncated to int.
                        var k = Enum.GetUnderlyingType(b.GetObject().GetType());
                        if (k == typeof(Int64) || k == typeof(UInt64)) {
                            return MultiplyInt64(new Int64Value((long) ((Int32Value) a).GetValue()), new Int64Value(((IConvertible) b.GetObject()).ToInt64(null)), c, d);
                        } else {
                            return Multiply(a, new Int32Value(((IConvertible) b.GetObject()).ToInt32(null)), c, d);
                        }
                    }
                }
            }
        }
        if (a.GetKind() == 13) {
            if (b.GetKind() == 13) {
                return MultiplyInt64(a, b, c, d);
            } else {
                if (b.GetKind() == 1) {
                    return MultiplyInt64(a, new Int64Value((long) ((Int32Value) b).GetValue()), c, d);
                } else {
                    if (b.GetKind() == 19) {
                        var l = Enum.GetUnderlyingType(b.GetObject().GetType());
                        if (l == typeof(Int64) || l == typeof(UInt64)) {
                            return MultiplyInt64(a, new Int64Value(((IConvertible) b.GetObject()).ToInt64(null)), c, d);
                        } else {
                            // The int32 enum value is handed to MultiplyInt64 without widening to
                            // Int64Value, unlike the kind-1 case just above.
                            return MultiplyInt64(a, new Int32Value(((IConvertible) b.GetObject()).ToInt32(null)), c, d);
                        }
                    }
                }
            }
        }
        // Doubles multiply only with doubles; an int or long paired with a double falls through to
        // the exception.
        if (a.GetKind() == 8 && b.GetKind() == 8) {
            var n = new DoubleValue();
            n.SetValue(((DoubleValue) a).GetValue() * ((DoubleValue) b).GetValue());
            return n;
        }
        // A left-hand enum is unwrapped and the call repeats, so a right-hand enum or int is then
        // handled by the branches above.
        if (a.GetKind() == 19) {
            var m = Enum.GetUnderlyingType(a.GetObject().GetType());
            if (m == typeof(Int64) || m == typeof(UInt64)) {
                return Multiply(new Int64Value(((IConvertible) a.GetObject()).ToInt64(null)), b, c, d);
            } else {
                return Multiply(new Int32Value(((IConvertible) a.GetObject()).ToInt32(null)), b, c, d);
            }
        }
        throw new InvalidOperationException();
    }
    private static void BranchIfNotEqual(IlInterpreter a, StackValue b) {
        var c = a.Pop();
        var d = a.Pop();
        bool e;
        // Double equality uses its own comparison, chosen by the kind of the earlier pushed
        // operand only.
        if (d.GetKind() == 8) {
            e = (AreDoublesEqual(d, c) == false);
        } else {
            e = (AreEqual(d, c) == false);
        }
        if (e) {
            var f = ((UInt32Value) b).GetValue();
            a.JumpTo(f);
        }
    }
    private static void Rethrow(Exception a) {
        // Capture keeps the original stack trace when the exception is thrown again.
        ExceptionDispatchInfo.Capture(a).Throw();
    }
    private static void PushValue(IlInterpreter a, StackValue b) {
        a.Push(b);
    }
}
