using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// COM import of the manipulation processor; vtable order follows the declaration order of members,
/// so members must not be reordered.
/// </summary>
[
    ComImport,
    Guid("A22AC519-8300-48a0-BEF4-F1BE8737DBA4"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
]
internal interface IManipulationProcessor : System.Runtime.InteropServices.ComTypes.IConnectionPointContainer
{
    /// <summary>
    /// Each property accessor counts as its own COM slot, get before set.
    /// </summary>
    devDept.Eyeshot.MultiTouch.Manipulation.ProcessorManipulations SupportedManipulations
    {
        [
            MethodImpl(MethodImplOptions.InternalCall) // Mark de internal call for the interface methods
        ]
        get;

        [
            MethodImpl(MethodImplOptions.InternalCall) // Mark de internal call for the interface methods
        ]
        set;
    }

    float PivotPointX
    {
        [
            MethodImpl(MethodImplOptions.InternalCall) // Mark de internal call for the interface methods
        ]
        get;

        [
            MethodImpl(MethodImplOptions.InternalCall) // Mark de internal call for the interface methods
        ]
        set;
    }

    float PivotPointY
    {
        [
            MethodImpl(MethodImplOptions.InternalCall) // Mark de internal call for the interface methods
        ]
        get;

        [
            MethodImpl(MethodImplOptions.InternalCall) // Mark de internal call for the interface methods
        ]
        set;
    }

    float PivotRadius
    {
        [
            MethodImpl(MethodImplOptions.InternalCall) // Mark de internal call for the interface methods
        ]
        get;

        [
            MethodImpl(MethodImplOptions.InternalCall) // Mark de internal call for the interface methods
        ]
        set;
    }

    /// <summary>
    /// Ends the current manipulation.
    /// </summary>
    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    void CompleteManipulation();

    /// <summary>
    /// Pointer down, move and up are given by pointer ID plus x and y coordinates as floats.
    /// </summary>
    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    void ProcessDown(
        [In]
        uint pointerID,
        [In]
        float x,
        [In]
        float y
    );

    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    void ProcessMove(
        [In]
        uint pointerID,
        [In]
        float x,
        [In]
        float y
    );

    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    void ProcessUp(
        [In]
        uint pointerID,
        [In]
        float x,
        [In]
        float y
    );

    /// <summary>
    /// The timed variants take an extra int timestamp after the coordinates.
    /// </summary>
    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    void ProcessDownWithTime(
        [In]
        uint pointerID,
        [In]
        float x,
        [In]
        float y,
        [In]
        int timestamp
    );

    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    void ProcessMoveWithTime(
        [In]
        uint pointerID,
        [In]
        float x,
        [In]
        float y,
        [In]
        int timestamp
    );

    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    void ProcessUpWithTime(
        [In]
        uint pointerID,
        [In]
        float x,
        [In]
        float y,
        [In]
        int timestamp
    );

    /// <summary>
    /// Velocity getters return floats read through the COM interface.
    /// </summary>
    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    float GetVelocityX();

    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    float GetVelocityY();

    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    float GetExpansionVelocity();

    [
        MethodImpl(MethodImplOptions.InternalCall)
    ]
    float GetAngularVelocity();

    /// <summary>
    /// This property sits after the velocity methods, so its accessor slots come last in the
    /// vtable.
    /// </summary>
    float MinimumScaleRotateRadius
    {
        [
            MethodImpl(MethodImplOptions.InternalCall) // Mark de internal call for the interface methods
        ]
        get;

        [
            MethodImpl(MethodImplOptions.InternalCall) // Mark de internal call for the interface methods
        ]
        set;
    }
}
