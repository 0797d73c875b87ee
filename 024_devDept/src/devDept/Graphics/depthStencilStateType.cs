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
        DepthEnabled = DepthTestLess,
        DepthTestLEqualWriteOn = DepthTestLessEqual,
        DepthTestLessEqualWrite = DepthTestLessEqual,
        DepthLessEqual = DepthTestLessEqual,
        DepthTestAlwaysPass = DepthTestOff,
        ColorBufferOnly = None,
        DepthWriteEnable = 8,
        DepthWriteEnabled = DepthWriteEnable,
        DepthWriteDisable = 16,
        DepthMaskFalse_DepthTestLess = 32,
        ZWriteDisablePost = DepthWriteDisable,
        ZTestDisabledPostZWriteEnabled = 64,
        DepthRead_NoGreaterDepth = 128,
        DepthRejectVisibleFragments = 256,
        DepthTestEqual = 512,
        StencilTestEnable = 1024,
        StencilOn = StencilTestEnable,
        StencilEqual = 2048,
        StencilTestEqual = 3072,
        DepthTestPass_StencilOpKeep = 4096,
        ZTestZWriteStencilUpdate = 8192,
        DepthTestLessEqualPass_StencilOpReplace_DepthWriteMaskZero = 16384,
        WithoutStencilWriteDepthTest = 32768,
        Set1StencilBufferIfPixelPasses = 65536,
        Ref1StencilBufferIfPixelPasses = 131072,
        Dec1StencilBufferIfPixelPasses = 262144,
        StencilIncrementAndTest = 524288,
        StencilAlwaysToggleCnd = 1048576,
        StencilToggleCndMask = 2097152,
        StencilToggleCndMaskOutline = 4194304,
        StencilIsTwoCnd = 8388608,
        StencilOddCnd = 16777216,
    }
}
