/*
 * Declares a COM interface that is called through its IUnknown vtable. Members map to slots in the
 * order they are declared, and each property's get and set take separate slots. Reordering or
 * inserting members shifts every later slot. Pointer input arrives as Down, Move and Up calls
 * keyed by a uint manipulatorId, each with a timestamped variant, and separate getters read back
 * velocities.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("A22AC519-8300-48a0-BEF4-F1BE8737DBA4")]
internal interface IManipulationProcessor : IConnectionPointContainer
{
    /// <summary>
    /// The get and set accessors each take their own vtable slot in declared order, so keep both
    /// even if one goes unused.
    /// </summary>
    ManipulationKinds SupportedManipulations
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    float PivotPointX
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    float PivotPointY
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    float PivotRadius
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [MethodImpl(MethodImplOptions.InternalCall)]
    void CompleteManipulation();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void ProcessDown([In] uint manipulatorId, [In] float x, [In] float y);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void ProcessMove([In] uint manipulatorId, [In] float x, [In] float y);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void ProcessUp([In] uint manipulatorId, [In] float x, [In] float y);

    /// <summary>
    /// Takes the same arguments as ProcessDown plus an int timestamp; the plain and timed forms sit
    /// in separate slots.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void ProcessDownWithTime([In] uint manipulatorId, [In] float x, [In] float y, [In] int timestamp);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void ProcessMoveWithTime([In] uint manipulatorId, [In] float x, [In] float y, [In] int timestamp);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void ProcessUpWithTime([In] uint manipulatorId, [In] float x, [In] float y, [In] int timestamp);

    [MethodImpl(MethodImplOptions.InternalCall)]
    float GetVelocityX();

    [MethodImpl(MethodImplOptions.InternalCall)]
    float GetVelocityY();

    [MethodImpl(MethodImplOptions.InternalCall)]
    float GetExpansionVelocity();

    [MethodImpl(MethodImplOptions.InternalCall)]
    float GetAngularVelocity();

    /// <summary>
    /// Declared after the velocity getters, so its two accessors take the last two slots.
    /// </summary>
    float MinimumScaleRotateRadius
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }
}
