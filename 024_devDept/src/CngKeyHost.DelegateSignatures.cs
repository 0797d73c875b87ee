internal sealed partial class CngKeyHost
{
    private static partial class DelegateSignatures
    {
        /// <summary>
        /// Delegate types with zero to nine parameters (actions) and zero to eight parameters plus
        /// a result (funcs); parameters are contravariant and results covariant, so a delegate
        /// taking a base type can be assigned where one taking a derived type is expected.
        /// </summary>
        internal delegate void PairAction<in T0, in T1>(T0 p0, T1 p1);
        internal delegate T5 FiveArgFunc<in T0, in T1, in T2, in T3, in T4, out T5>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4);
        internal delegate T8 EightArgFunc<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7, out T8>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7);
        internal delegate void SingleAction<in T0>(T0 p0);
        internal delegate T7 SevenArgFunc<in T0, in T1, in T2, in T3, in T4, in T5, in T6, out T7>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);
        internal delegate void NineAction<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7, in T8>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7, T8 p8);
        internal delegate void FourAction<in T0, in T1, in T2, in T3>(T0 p0, T1 p1, T2 p2, T3 p3);
        internal delegate T1 OneArgFunc<in T0, out T1>(T0 p0);
        internal delegate T3 ThreeArgFunc<in T0, in T1, in T2, out T3>(T0 p0, T1 p1, T2 p2);
        internal delegate T0 NoArgFunc<out T0>();
        internal delegate void ThreeAction<in T0, in T1, in T2>(T0 p0, T1 p1, T2 p2);
        internal delegate void SixAction<in T0, in T1, in T2, in T3, in T4, in T5>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);
        internal delegate void SevenAction<in T0, in T1, in T2, in T3, in T4, in T5, in T6>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);
        internal delegate T6 SixArgFunc<in T0, in T1, in T2, in T3, in T4, in T5, out T6>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);
        internal delegate void FiveAction<in T0, in T1, in T2, in T3, in T4>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4);
        internal delegate T2 TwoArgFunc<in T0, in T1, out T2>(T0 p0, T1 p1);
        internal delegate void NoArgAction();
        internal delegate void EightAction<in T0, in T1, in T2, in T3, in T4, in T5, in T6, in T7>(T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7);
        internal delegate T4 FourArgFunc<in T0, in T1, in T2, in T3, out T4>(T0 p0, T1 p1, T2 p2, T3 p3);
    }

    /// <summary>
    /// Carries no state; its only member is an explicit public parameterless constructor.
    /// </summary>
    private sealed class EmptyMarker
    {
        public EmptyMarker()
        {
        }
    }

    /// <summary>
    /// Wraps a single bool in a value type, so each copy holds its own independent flag.
    /// </summary>
    private struct FlagHolder
    {
        public bool Flag;
    }

    /// <summary>
    /// Untyped call shape: a target plus an array of boxed arguments, with the result returned as
    /// object.
    /// </summary>
    private delegate object ObjectInvoker(object target, object[] arguments);

    /// <summary>
    /// Receives the host together with a CallbackContext.
    /// </summary>
    private delegate void ContextCallback(CngKeyHost host, CallbackContext context);
}
