/// <summary>
/// Imported COM interface that derives from IUnknown, so calls go through the vtable by slot
/// position. The declaration order of members, including each property's get and set, must follow
/// the native interface exactly. Inserting, removing or reordering a member silently calls the
/// wrong native method.
/// </summary>
[System.Runtime.InteropServices.ComImport]
[System.Runtime.InteropServices.Guid("A22AC519-8300-48a0-BEF4-F1BE8737DBA4")]
[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
internal interface IManipulationProcessor : System.Runtime.InteropServices.ComTypes.IConnectionPointContainer {
    gm SupportedManipulations {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        set;
    }

    float PivotPointX {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        set;
    }

    float PivotPointY {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        set;
    }

    float PivotRadius {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        set;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void CompleteManipulation();

    /// <summary>
    /// The same manipulatorId must be passed for the down, every move, and the up of one contact. A
    /// contact that never receives its up keeps the manipulation open.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ProcessDown([System.Runtime.InteropServices.In] uint manipulatorId, [System.Runtime.InteropServices.In] float x, [System.Runtime.InteropServices.In] float y);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ProcessMove([System.Runtime.InteropServices.In] uint manipulatorId, [System.Runtime.InteropServices.In] float x, [System.Runtime.InteropServices.In] float y);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ProcessUp([System.Runtime.InteropServices.In] uint manipulatorId, [System.Runtime.InteropServices.In] float x, [System.Runtime.InteropServices.In] float y);

    /// <summary>
    /// The timed variants take the event time so velocities reflect the real spacing of input
    /// rather than the moment of the call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ProcessDownWithTime([System.Runtime.InteropServices.In] uint manipulatorId, [System.Runtime.InteropServices.In] float x, [System.Runtime.InteropServices.In] float y, [System.Runtime.InteropServices.In] int timestamp);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ProcessMoveWithTime([System.Runtime.InteropServices.In] uint manipulatorId, [System.Runtime.InteropServices.In] float x, [System.Runtime.InteropServices.In] float y, [System.Runtime.InteropServices.In] int timestamp);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ProcessUpWithTime([System.Runtime.InteropServices.In] uint manipulatorId, [System.Runtime.InteropServices.In] float x, [System.Runtime.InteropServices.In] float y, [System.Runtime.InteropServices.In] int timestamp);

    /// <summary>
    /// Velocities describe the most recent input and are only meaningful after at least one move.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    float GetVelocityX();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    float GetVelocityY();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    float GetExpansionVelocity();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    float GetAngularVelocity();

    float MinimumScaleRotateRadius {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        set;
    }
}
