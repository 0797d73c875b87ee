namespace devDept.Graphics
{
    /// <summary>
    /// A shader technique of a render context. UpdatedInFrame tells whether its per-frame data was
    /// set in the frame being drawn; the workspace clears it at the start of each frame.
    /// </summary>
    public interface IShaderTechnique
    {
        bool UpdatedInFrame { get; set; }

        /// <summary>Whether the technique's programs were built for a render context.</summary>
        bool IsCompiled { get; }

        /// <summary>Builds the technique's programs for the render context.</summary>
        void Compile(RenderContextBase renderContext);

        /// <summary>Passes the drawing parameters (lights, material, matrices) to the technique.</summary>
        void SetParameters(ShaderParameters shaderParams);
    }
}
