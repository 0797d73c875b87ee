/*
 * Guards methods against bad arguments and unexpected callers. Argument and range checks throw at
 * once. The caller checks walk the current stack through FindCallingMethod, which skips every
 * CallerGuard frame to find the guarded (target) method, then climbs past frames that repeat it to
 * the first outside caller. The public checks compare that caller's type or assembly with the one
 * asked for, and return false whenever a frame or declaring type cannot be read. VerifyStrongName
 * separately asks the runtime's native strong-name verifier about a file on disk.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;

/// <summary>
/// For internal use only.
/// </summary>
internal sealed class CallerGuard
{
    #region ctor

    /// <summary>
    /// Private, so the class, which has only static members, cannot be instantiated.
    /// </summary>
    private CallerGuard()
    {
    }

    #endregion

    #region Methods
    #region Argument Check

    public static void ThrowIfNull(object argumentValue, string argumentName, string message)
    {
        if (argumentValue == null)
        {
            throw new ArgumentNullException(argumentName, message);
        }
    }

    public static void ThrowIfNull(object argumentValue, string argumentName)
    {
        ThrowIfNull(argumentValue, argumentName, null);
    }

    /// <summary>
    /// An empty string is also rejected with ArgumentNullException rather than ArgumentException,
    /// so callers see the same exception type for both cases.
    /// </summary>
    public static void ThrowIfNullOrEmpty(string argumentValue, string argumentName, string message)
    {
        if (argumentValue == null || argumentValue.Length == 0)
        {
            throw new ArgumentNullException(argumentName, message);
        }
    }

    public static void ThrowIfNullOrEmpty(string argumentValue, string argumentName)
    {
        ThrowIfNullOrEmpty(argumentValue, argumentName, null);
    }
    #endregion

    #region Range Check
    /// <summary>
    /// Strict bound: RequireGreaterThan(5, 5, "n") throws, while RequireGreaterOrEqual(5, 5, "n")
    /// returns. The exception carries the offending value but no message.
    /// </summary>
    public static void RequireGreaterThan(int argumentValue, int unspecifiedValue, string argumentName)
    {
        if (argumentValue > unspecifiedValue)
        {
            return;
        }
        throw new ArgumentOutOfRangeException(argumentName, argumentValue, null);
    }

    public static void RequireGreaterOrEqual(int argumentValue, int unspecifiedValue, string argumentName)
    {
        if (argumentValue >= unspecifiedValue)
        {
            return;
        }
        throw new ArgumentOutOfRangeException(argumentName, argumentValue, null);
    }

    /// <summary>
    /// Strict upper bound: with value 3 and bound 3 this throws, whereas RequireLessOrEqual accepts
    /// it.
    /// </summary>
    public static void RequireLessThan(int argumentValue, int unspecifiedValue, string argumentName)
    {
        if (argumentValue < unspecifiedValue)
        {
            return;
        }
        throw new ArgumentOutOfRangeException(argumentName, argumentValue, null);
    }

    public static void RequireLessOrEqual(int argumentValue, int unspecifiedValue, string argumentName)
    {
        if (argumentValue <= unspecifiedValue)
        {
            return;
        }
        throw new ArgumentOutOfRangeException(argumentName, argumentValue, null);
    }
    #endregion
    #region Type Checks

    /// <summary>
    /// Tests whether the calling method's type is assignable to the given type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool CallerIsAssignableTo(Type type)
    {
        MethodBase targetMethodInfo;
        // Skipping one frame leaves out this method. FindCallingMethod skips any other CallerGuard
        // frames, so the target is the method that called this check, and the returned method is
        // whoever called that target.
        MethodBase callingMethodInfo = FindCallingMethod(new StackTrace(1, false), out targetMethodInfo);

        if (targetMethodInfo == null || targetMethodInfo.DeclaringType == null || callingMethodInfo == null || callingMethodInfo.DeclaringType == null)
            return false;

        // True when the caller is declared in type itself or in a type deriving from or
        // implementing it.
        return type.IsAssignableFrom(callingMethodInfo.DeclaringType);
    }


    /// <summary>
    /// Tests whether the calling method's type is assignable to the target method's type.
    /// </summary>
    /// <returns></returns>
    public static bool CallerIsAssignable()
    {
        MethodBase targetMethodInfo;
        MethodBase callingMethodInfo = FindCallingMethod(new StackTrace(1, false), out targetMethodInfo);

        if (targetMethodInfo == null || targetMethodInfo.DeclaringType == null || callingMethodInfo == null || callingMethodInfo.DeclaringType == null)
            return false;

        // Holds when the caller is declared in the target's own class or a subclass of it, so a
        // call from an unrelated class yields false.
        return targetMethodInfo.DeclaringType.IsAssignableFrom(callingMethodInfo.DeclaringType);
    }

    /// <summary>
    /// Tests whether the calling method belongs to the given assembly.
    /// </summary>
    /// <param name="assembly"></param>
    /// <returns></returns>
    public static bool CallerInAssembly(Assembly assembly)
    {
        // When CompatibilityHelper reports that verification can be skipped, the stack is never
        // inspected and every caller passes.
        if (CompatibilityHelper.CanSkipVerification())
            return true;


        MethodBase targetMethodInfo;
        MethodBase callingMethodInfo = FindCallingMethod(new StackTrace(1, false), out targetMethodInfo);

        if (targetMethodInfo == null || targetMethodInfo.DeclaringType == null || callingMethodInfo == null || callingMethodInfo.DeclaringType == null)
            return false;

        // The caller's ReflectedType supplies the assembly compared here; any other assembly gives
        // false.
        if (assembly != callingMethodInfo.ReflectedType.Assembly)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Tests whether the calling method belongs to the calling assembly.
    /// </summary>
    /// <returns></returns>
    public static bool CallerInCallingAssembly()
    {
        // GetCallingAssembly, run here, yields the assembly of the method that called this one,
        // which is the target. The check therefore passes when the target's caller sits in the
        // target's own assembly.
        return CallerInAssembly(Assembly.GetCallingAssembly());
    }
    #endregion
    #region Private Methods

    /// <summary>
    /// Returns the calling method and, as out parameter, the called method.
    /// </summary>
    /// <param name="stackTrace" type="System.Diagnostics.StackTrace">
    ///     <para>
    ///         The stack trace.
    ///     </para>
    /// </param>
    /// <param name="targetMethod" type="System.Reflection.MethodBase">
    ///     <para>
    ///         [out] MethodBase that represents the target method.
    ///     </para>
    /// </param>
    private static MethodBase FindCallingMethod(StackTrace stackTrace, out MethodBase targetMethod)
    {
        // Walks the frames in two passes: the first finds the target, the second finds its caller.
        // A null frame, a null method or a method without a declaring type aborts with null, and
        // so does running out of frames.
        MethodBase callingMethod;
        int frameIndex = 0;
        targetMethod = null;

        // locate target frame - won't be first one since we call ourselves
        for (; frameIndex < stackTrace.FrameCount; frameIndex++)
        {
            StackFrame stackFrame = stackTrace.GetFrame(frameIndex);

            if (stackFrame == null)
                return null;

            targetMethod = stackFrame.GetMethod();

            if (targetMethod == null || targetMethod.DeclaringType == null)
                return null;


            // The first frame outside CallerGuard is the target. For CallerGuard frames
            // targetMethod is reset, so a trace made only of them leaves it null.
            if (targetMethod.DeclaringType != typeof(CallerGuard))
                break;

            targetMethod = null;
        }

        // failed to locate actual target
        if (targetMethod == null)
        {
            return null;
        }

        frameIndex++;

        while (frameIndex < stackTrace.FrameCount)
        {
            StackFrame stackFrame = stackTrace.GetFrame(frameIndex);

            if (stackFrame == null)
                return null;

            callingMethod = stackFrame.GetMethod();

            if (callingMethod == null || callingMethod.DeclaringType == null)
            {
                return null;
            }

            // A frame from another type, or with another name, is taken as the caller at once.
            if (targetMethod.DeclaringType != callingMethod.DeclaringType ||
                targetMethod.Name != callingMethod.Name)
            {
                return callingMethod;
            }

            // Two constructors of the same type both count as the target itself, as with chained
            // constructors, and are skipped. A constructor paired with a non-constructor ends the
            // search.
            if (targetMethod.IsConstructor)
            {
                if (!callingMethod.IsConstructor)
                {
                    return callingMethod;
                }
            }
            else
            {
                if (callingMethod.IsConstructor)
                {
                    return callingMethod;
                }


                MethodInfo tm = targetMethod as MethodInfo;
                MethodInfo cm = callingMethod as MethodInfo;

                // Parameter types are compared position by position over the shorter list, and the
                // first mismatch returns the frame as the caller. If all shared positions match,
                // for example target Foo(int) under frame Foo(int, string), the frame counts as
                // the target again and the walk moves up.
                ParameterInfo[] targetParameterInfo = tm.GetParameters();
                ParameterInfo[] callingParameterInfo = cm.GetParameters();

                if (targetParameterInfo == null && callingParameterInfo == null)
                {
                    return callingMethod;
                }

                if (callingParameterInfo != null)
                {

                    if (targetParameterInfo == null)
                    {
                        return callingMethod;
                    }

                    // handle vararg methods
                    for (int j = 0; j < callingParameterInfo.Length; j++)
                    {
                        if (j >= targetParameterInfo.Length)
                        {
                            break;
                        }

                        if (targetParameterInfo[j].ParameterType != callingParameterInfo[j].ParameterType)
                        {

                            return callingMethod;
                        }
                    }

                }


            }

            frameIndex++;
        }


        return null;
    }

    #endregion

    #region ThirdPartyAssembliesCheck
    [DllImport("mscoree", EntryPoint = "StrongNameSignatureVerification", CharSet = CharSet.Unicode)]
    private static extern int StrongNameVerifyMscoree(string strFilename, [In] int dwInFlags, out int pdwOutFlags);

    [DllImport("clr", EntryPoint = "StrongNameSignatureVerification", CharSet = CharSet.Unicode)]
    private static extern int StrongNameVerifyClr(string strFilename, [In] int dwInFlags, out int pdwOutFlags);

    [System.Security.SecuritySafeCritical]
    public static bool VerifyStrongName(string path)
    {
        // Picks the native verifier by runtime: mscoree for major version 2 and below, clr
        // otherwise, passing 1 as the in-flags.
        int dwOutFlags;

        if (Environment.Version.Major <= 2)
        {
            StrongNameVerifyMscoree(path, 1, out dwOutFlags);
        }
        else
        {
            StrongNameVerifyClr(path, 1, out dwOutFlags);
        }

        // The result comes from the out flags: true only when the verifier sets them to 1.
        var successfullyVerified = dwOutFlags == 1;

        return successfullyVerified;
    }
    #endregion
    #endregion
}
