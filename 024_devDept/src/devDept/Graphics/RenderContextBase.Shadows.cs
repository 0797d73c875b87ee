using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Geometry;

namespace devDept.Graphics
{
    /// <summary>
    /// The frustum the realistic shadow maps are made for: whether the shadow light is a spot
    /// light (one map for its cone, the camera frustum is not split) and the camera depths at which
    /// the splits end.
    /// </summary>
    public class ShadowFrustumData
    {
        public bool SpotLight;

        public double[] SplitPositions = new double[4];
    }

    /// <summary>
    /// The realistic shadow passes of a render context: the maps made from the lights and the
    /// shader passes that read them.
    /// </summary>
    public abstract partial class RenderContextBase
    {
        /// <summary>
        /// The frustum of the shadow maps being made and read.
        /// </summary>
        internal ShadowFrustumData frustumData = new ShadowFrustumData();

        /// <summary>
        /// Gives how many shader passes draw the scene with shadows and which shader each pass uses.
        /// </summary>
        public abstract void ComputeShaderShadowPasses(out int numberOfPasses, out int[] shaderPasses);

        /// <summary>
        /// Sets up the shaders of pass <paramref name="pass"/>, taken from <paramref name="shaders"/>
        /// as <paramref name="shaderPasses"/> says, with the shadow maps bound.
        /// </summary>
        public abstract void PrepareShadersForShadowPass(int pass, int[] shaderPasses, Dictionary<shaderType, IShaderTechnique> shaders, ShaderParameters shaderParams);

        /// <summary>
        /// Sets up the lights that cast shadows for the shadowed draw of the scene.
        /// </summary>
        public abstract void PrepareLightsForShadow(bool planarReflections);

        /// <summary>
        /// Starts the shadow maps of a frame: the camera frustum, with the scene placed by
        /// <paramref name="transformation"/> (null for none), is split for the maps to come.
        /// </summary>
        public abstract void InitShadowMapData(Camera camera, Transformation transformation, int[] viewFrame);

        /// <summary>
        /// Makes the shadow map of light <paramref name="light"/>; <paramref name="draw"/> is called
        /// with the planes of the light frustum and <paramref name="drawData"/> to draw the casters
        /// when <paramref name="callDraw"/> is set. False when the casters could not all be drawn.
        /// </summary>
        public abstract bool CreateShadowMap(int light, bool callDraw, ShadowMapData.GfxShadowParams shadowParams, ClippingPlaneBase[] clippingPlanes, LightSettings[] lights, Func<PlaneEquation[], object, bool> draw, object drawData);
    }
}
