/*
 * Keeps the per-instance state of a stack-based evaluator that reads from a byte array and a
 * stream. That state includes a Module, operand and call stacks, arrays for locals, arguments and
 * parameter types, and counters for position and depth. Process-wide dictionaries keyed by
 * MethodBase or Int32 are shared by every instance. The constructors store a TypeDescriptor and a
 * Module before calling aimx, and the static constructor sets up the shared dictionaries and Type
 * handles before any instance exists. Warning CS0109, about a new modifier on a member that hides
 * nothing, is silenced.
 */
#pragma warning disable 109


internal sealed partial class CngKeyHost
{
  private readonly System.Reflection.Module module;
  private readonly System.Collections.Generic.Stack<CngKeyHost.cqz> callStack = new System.Collections.Generic.Stack<CngKeyHost.cqz>();
  private ca evaluationState;
  /// <summary>
  /// Starts with room for 16 entries, and the Stack grows past that when needed.
  /// </summary>
  private readonly System.Collections.Generic.Stack<CallbackContext> operandStack = new System.Collections.Generic.Stack<CallbackContext>(16);
  private cz[] localVariables;
  private object[] stackValues;
  private System.Type[] localTypes;
  private static System.Type nativeIntType;
  private static System.Type voidType;
  private static System.Type assemblyType;
  private static System.Type objectArrayType;
  private static System.Type methodBaseType;
  /// <summary>
  /// Static, so an entry added through one instance is visible to all of them. The capacity of 256
  /// is set in the static constructor.
  /// </summary>
  private static readonly System.Collections.Generic.Dictionary<CngKeyHost.cqy, CngKeyHost.cqw> resolvedCallSites;
  private static readonly System.Collections.Generic.Dictionary<System.Reflection.MethodBase, System.Int32> methodIds;
  private static readonly System.Collections.Generic.Dictionary<System.Int32, System.Object> constantPool;
  private static readonly System.Collections.Generic.Dictionary<System.Reflection.MethodBase, System.Object> methodCache;
  private static System.Collections.Generic.Dictionary<System.Int32, CngKeyHost.crb> exceptionHandlers;
  private static System.Type interpreterMarkerType;
  private CallbackContext currentFrame;
  private static System.Type runtimeHelpersType;
  private System.UInt32? pendingToken;
  private fj methodContext;
  private bool hasReturnValue;
  private System.Collections.Generic.Stack<CngKeyHost.cqx> branchTargets;
  private bool isInitialized;
  private System.Type declaringType;
  private byte[] ilBytes;
  private readonly TypeDescriptor sourceProvider;
  private System.Int64 streamPosition;
  private System.IO.Stream ilStream;
  private CallbackContext[] argumentSlots;
  private System.Type[] parameterTypes;
  private System.UInt32 stackDepth;
  private static object syncRoot;
  private object instanceTarget;
  private System.UInt32 tryDepth;
  private CallbackContext[] argumentValues;
  private System.UInt32 opcodeIndex;
  private CallbackContext returnValue;
  private fj callerContext;
  /// <summary>
  /// Both fields are assigned before aimx is called, so aimx already sees them set.
  /// </summary>
  public CngKeyHost(TypeDescriptor a, System.Reflection.Module b)
  {
    sourceProvider = a;
    module = b;
    aimx();
  }
  /// <summary>
  /// Falls back to the module that contains CngKeyHost itself.
  /// </summary>
  public CngKeyHost(TypeDescriptor a) : this(a, typeof(CngKeyHost).Module)
  {
  }
  /// <summary>
  /// The runtime runs this once, before first use, so the readonly dictionaries are created exactly
  /// once.
  /// </summary>
  static  CngKeyHost()
  {
    syncRoot = new System.Object();
    resolvedCallSites = new System.Collections.Generic.Dictionary<CngKeyHost.cqy, CngKeyHost.cqw>(256);
    methodIds = new System.Collections.Generic.Dictionary<System.Reflection.MethodBase, System.Int32>(256);
    methodCache = new System.Collections.Generic.Dictionary<System.Reflection.MethodBase, System.Object>();
    constantPool = new System.Collections.Generic.Dictionary<System.Int32, System.Object>();
    interpreterMarkerType = typeof(CngKeyHost.EmptyMarker);
    voidType = typeof(void);
    objectArrayType = typeof(System.Object[]);
    nativeIntType = typeof(System.IntPtr);
    assemblyType = typeof(System.Reflection.Assembly);
    methodBaseType = typeof(System.Reflection.MethodBase);
    runtimeHelpersType = typeof(System.Runtime.CompilerServices.RuntimeHelpers);
  }
  /// <summary>
  /// Calls aihg, passes its result through ailt, then hands that to aiiv, all on the same instance
  /// and in that order.
  /// </summary>
  private static void ApplyFrame(CngKeyHost a, CallbackContext b)
  {
    CallbackContext c = a.aihg();
    a.aiiv(a.ailt(c));
  }
}
