namespace devDept.Graphics
{
    /// <summary>
    /// Depth and stencil states a render context switches between.
    /// </summary>
    public enum depthStencilStateType
    {
        /// <summary>Depth test less, depth write on, stencil off.</summary>
        Default,
        /// <summary>No depth test, no depth write, no stencil.</summary>
        None,
        /// <summary>Depth test less.</summary>
        DepthTestLess,
        /// <summary>Depth test less or equal.</summary>
        DepthTestLessEqual,
        /// <summary>Depth test off.</summary>
        DepthTestOff,
        /// <summary>Depth test less, depth write off.</summary>
        DepthMaskFalse_DepthTestLess,
        /// <summary>Depth test equal: only fragments at the stored depth pass.</summary>
        DepthTestEqual
    }
}
