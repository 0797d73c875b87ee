using System;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// The device the last camera input came from.
    /// </summary>
    internal enum mouseInputType
    {
        Standard,
        Space
    }

    /// <summary>
    /// What a key press asks of the zoom.
    /// </summary>
    internal enum ZoomKeyAction
    {
        None,
        ZoomIn,
        ZoomOut
    }

    /// <summary>
    /// The entities a drawing pass draws: the opaque ones, the transparent ones, or both for the
    /// last pass, the alpha accumulation of accurate transparency and the face selection pass.
    /// </summary>
    [Flags]
    internal enum DrawMode
    {
        opaque = 1,
        transparent = 2,
        FinalDraw = opaque | transparent,
        InitializationAndAlphaAccumulation = 4 | opaque | transparent,
        FaceSelection = 8 | opaque | transparent
    }
}
