/*
 * Argument-check helpers that throw when a value is null, empty or out of range, plus checks on
 * who called the caller and a strong-name signature test. The caller checks walk a StackTrace
 * through GetCallerOfCallersCaller. That method skips frames declared in this class, takes the
 * next frame as the callee, skips further frames of the same method, and returns the first
 * distinct frame as the caller. The strong-name test calls StrongNameSignatureVerification from
 * mscoree or clr, chosen by the runtime's major version.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Reflection.Emit;
using System.Security.Policy;
using System.Runtime.CompilerServices;

internal sealed class CallerGuard
{

    #region [      Internal support methods        ]

    /// <summary>
    /// Two imports of one native entry point, one for each runtime library; VerifyStrongName picks
    /// between them.
    /// </summary>
    [DllImport(@"mscoree", EntryPoint = "StrongNameSignatureVerification", CharSet = CharSet.Unicode)]
    private static extern Int32 StrongNameVerificationMscoree(String pwzFilePath, [In]Int32 dwInFlags, out Int32 pdwOutFlags);

    [DllImport(@"clr", EntryPoint = "StrongNameSignatureVerification", CharSet = CharSet.Unicode)]
    private static extern Int32 StrongNameVerificationClr(String pwzFilePath, [In]Int32 dwInFlags, out Int32 pdwOutFlags);

    #endregion

    #region  [     Constructors    ]

    /// <summary>
    /// Private constructor; only the static members are used.
    /// </summary>
    private CallerGuard() { }

    #endregion

    #region [      Public methods      ]

    #region [    Argument checking tools   ]
    // This method checks only for null.
    public static void ThrowIfNull(Object Value, String ParameterName, String Message)
    {
        if (Value == null)
        {
            throw new ArgumentNullException(ParameterName, Message);
        }
    }

    public static void ThrowIfNull(Object Value, String ParameterName)
    {
        ThrowIfNull(Value, ParameterName, null);
    }

    // This method checks for null and empty strings.  
    public static void ThrowIfNullOrEmpty(String Value, String ParameterName, String Message)
    {
        // An empty string also raises ArgumentNullException, not ArgumentException.
        if (Value == null || Value.Length == 0)
        {
            throw new ArgumentNullException(ParameterName, Message);
        }
    }

    public static void ThrowIfNullOrEmpty(String Value, String ParameterName)
    {
        ThrowIfNullOrEmpty(Value, ParameterName, null);
    }

    /// <summary>
    /// Passes only when Value is strictly greater than LowerBound: Value 5 with bound 5 throws.
    /// </summary>
    public static void ThrowIfLessThanOrEqual(Int32 Value, Int32 LowerBound, String ParameterName)
    {
        if (Value > LowerBound)
        {
            return;
        }
        throw new ArgumentOutOfRangeException(ParameterName, Value, null);
    }

    /// <summary>
    /// Passes when Value is at least LowerBound.
    /// </summary>
    public static void ThrowIfLessThan(Int32 Value, Int32 LowerBound, String ParameterName)
    {
        if (Value >= LowerBound)
        {
            return;
        }

        throw new ArgumentOutOfRangeException(ParameterName, Value, null);
    }


    /// <summary>
    /// Passes only when Value is strictly below UpperBound.
    /// </summary>
    public static void ThrowIfGreaterThanOrEqual(Int32 Value, Int32 UpperBound, String ParameterName)
    {
        if (Value < UpperBound)
        {
            return;
        }

        throw new ArgumentOutOfRangeException(ParameterName, Value, null);
    }

    /// <summary>
    /// Passes when Value is at most UpperBound.
    /// </summary>
    public static void ThrowIfGreaterThan(Int32 Value, Int32 UpperBound, String ParameterName)
    {
        if (Value <= UpperBound)
        {
            return;
        }

        throw new ArgumentOutOfRangeException(ParameterName, Value, null);
    }
    #endregion

    #region   [     Caller accessibility checks    ]

    public static Boolean IsCallerOfType(Type PermittedCaller)
    {
        MethodBase Callee;
        // StackTrace(1, false) drops this method's own frame and skips file and line data; the
        // remaining CallerGuard frames are skipped by the walk.
        MethodBase Caller = GetCallerOfCallersCaller(new StackTrace(1, false), out Callee);

        if (Callee == null || Callee.DeclaringType == null || Caller == null || Caller.DeclaringType == null)
        {
            return false;
        }

        // True when the caller's declaring type is PermittedCaller, or derives from or implements
        // it.
        return PermittedCaller.IsAssignableFrom(Caller.DeclaringType);
    }

    public static Boolean IsCallerSubtype()
    {
        MethodBase Callee;
        MethodBase Caller = GetCallerOfCallersCaller(new StackTrace(1, false), out Callee);

        if (Callee == null || Callee.DeclaringType == null || Caller == null || Caller.DeclaringType == null)
        {
            return false;
        }

        // True when the caller is declared in the callee's type or a type derived from it, for
        // example a subclass method calling a base method that ran this check.
        return Callee.DeclaringType.IsAssignableFrom(Caller.DeclaringType);
    }

    public static Boolean IsCallerFromAssembly(Assembly PermittedAssembly)
    {
        // When GetSecurityRestriction returns true, the stack is not walked and every caller
        // passes.
        if (SecurityConfig.GetSecurityRestriction())
        {
            return true;
        }
        MethodBase Callee;
        MethodBase Caller = GetCallerOfCallersCaller(new StackTrace(1, false), out Callee);

        if (Callee == null || Callee.DeclaringType == null || Caller == null || Caller.DeclaringType == null)
        {
            return false;
        }
        // The assembly of the caller's ReflectedType is compared by reference with
        // PermittedAssembly.
        if (PermittedAssembly != Caller.ReflectedType.Assembly)
        {
            return false;
        }
        return true;
    }

    public static Boolean IsCallingAssemblyAllowed()
    {
        // GetCallingAssembly here returns the assembly of the method that called
        // IsCallingAssemblyAllowed. The test therefore passes when that method's own caller lives
        // in the same assembly: if A calls B and B calls this, A must share B's assembly.
        return IsCallerFromAssembly(Assembly.GetCallingAssembly());
    }

    // The same checks under the names 021's copy of this class gave them; its callers use those names.
    // Frames of this class are skipped by the stack walk, so these add no frame to what is tested.
    public static void RequireGreaterOrEqual(Int32 Value, Int32 LowerBound, String ParameterName) => ThrowIfLessThan(Value, LowerBound, ParameterName);

    public static Boolean CallerIsAssignableTo(Type PermittedCaller) => IsCallerOfType(PermittedCaller);

    public static Boolean CallerIsAssignable() => IsCallerSubtype();

    public static Boolean CallerInCallingAssembly() => IsCallerFromAssembly(Assembly.GetCallingAssembly());

    // This method returns the Caller of the function who called this method
    // That is, if A calls B and B calls GetCallingMethod(), A will be returned.
    private static MethodBase GetCallerOfCallersCaller(StackTrace ComponentStackTrace, out MethodBase CalleeFrame)
    {
        MethodBase IntrCaller;
        Int32 CurrentFrameIndex = 0;
        CalleeFrame = null;

        // skip frames which represent ourselves
        for (; CurrentFrameIndex < ComponentStackTrace.FrameCount; CurrentFrameIndex++)
        {
            StackFrame CurrentStackFrame = ComponentStackTrace.GetFrame(CurrentFrameIndex);
            if (CurrentStackFrame == null)
            {
                return null;
            }

            CalleeFrame = CurrentStackFrame.GetMethod();
            if (CalleeFrame == null || CalleeFrame.DeclaringType == null)
            {
                return null;
            }

            if (CalleeFrame.DeclaringType != typeof(CallerGuard))
            {
                break;
            }

            // Cleared so that a trace made only of CallerGuard frames leaves CalleeFrame null and
            // returns null.
            CalleeFrame = null;
        }

        if (CalleeFrame == null)
        {
            return null;
        }

        // Moves past the callee's frame before looking for its caller.
        CurrentFrameIndex++;

        for (; CurrentFrameIndex < ComponentStackTrace.FrameCount; CurrentFrameIndex++)
        {
            StackFrame CurrentStackFrame = ComponentStackTrace.GetFrame(CurrentFrameIndex);
            if (CurrentStackFrame == null)
            {
                return null;
            }

            IntrCaller = CurrentStackFrame.GetMethod();
            if (IntrCaller == null || IntrCaller.DeclaringType == null)
            {
                return null;
            }

            // A frame from another type or with another name is the caller. Frames with the same
            // type and name are examined further as possible recursion or overloads of the callee.
            if (CalleeFrame.DeclaringType != IntrCaller.DeclaringType || CalleeFrame.Name != IntrCaller.Name)
            {
                return IntrCaller;
            }

            // A constructor and a method of the same name never match, so either mix ends the
            // search.
            if (CalleeFrame.IsConstructor)
            {
                if (!IntrCaller.IsConstructor)
                {
                    return IntrCaller;
                }
            }
            else
            {
                if (IntrCaller.IsConstructor)
                {
                    return IntrCaller;
                }

                MethodInfo SignatureMethodInfo = (MethodInfo)CalleeFrame;
                MethodInfo SignatureMethodJitInfo = (MethodInfo)IntrCaller;

                ParameterInfo[] CalleeInfoParameters = SignatureMethodInfo.GetParameters();
                ParameterInfo[] IntrCallerInfoParameters = SignatureMethodJitInfo.GetParameters();
                if (CalleeInfoParameters == null && IntrCallerInfoParameters == null)
                {
                    return IntrCaller;
                }

                if (IntrCallerInfoParameters != null)
                {
                    if (CalleeInfoParameters == null)
                    {
                        return IntrCaller;
                    }

                    // Parameter types are compared only up to the shorter list, so M(int) and
                    // M(int, string) count as the same method and that frame is skipped. A type
                    // mismatch at any position returns the frame.
                    Int32 Index = 0;
                    for (; Index < IntrCallerInfoParameters.Length; Index++)
                    {
                        if (Index >= CalleeInfoParameters.Length)
                        {
                            break;
                        }

                        Type CalleeParameter = CalleeInfoParameters[Index].ParameterType;
                        Type IntrCallerParameter = IntrCallerInfoParameters[Index].ParameterType;
                        if (CalleeParameter != IntrCallerParameter)
                        {
                            return IntrCaller;
                        }
                    }
                }
            }
        }

        // Null when the trace runs out before a distinct caller is found.
        return null;
    }
    #endregion

    #region [      Strong name security checks        ]

    [SecuritySafeCritical]
    public static Boolean VerifyStrongName(String assemblyFile)
    {
        Int32 dwResult;

        // Runtimes with major version 2 or lower use mscoree; later ones use clr.
        if (Environment.Version.Major <= 2)
        {
            StrongNameVerificationMscoree(assemblyFile, 1, out dwResult);
        }
        else
        {
            StrongNameVerificationClr(assemblyFile, 1, out dwResult);
        }
        // The native return value is ignored; only the output flags are tested against 1.
        return dwResult == 1;
    }

    #endregion

    #endregion

}
