/*
 * Bundles what a shadow pass needs on top of the rendered-entities parameters: the environment's
 * layers, blocks, default material and bounding-box settings, plus a shadow-map record holding the
 * entity bounds, active lights, render context, camera and view frame. The constructor reads all
 * of these from the environment and viewport when it runs. GetFirstShadowLight scans the stored
 * lights for the one to use.
 */
using System.Collections.Generic;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;


namespace devDept.Eyeshot
{
    public class DrawEntitiesShadowParams : Environment.DrawEntitiesRenderedParams
    {
        public devDept.Graphics.ShadowMapData.GfxShadowParams gfxShadowParams;
        public LayerKeyedCollection layers;
        public BlockKeyedCollection Blocks;
		public double maxDrawTime;

        /// <summary>
        /// Allows setting a material for the entities without a material of its own. 
        /// </summary>
        public Material defaultMaterial;
        public BoundingBoxSettings boundingBox;
        public bool animating;

        /// <summary>
        /// The base receives the environment's current transformation, or an identity when that is
        /// null.
        /// </summary>
        public DrawEntitiesShadowParams(Environment environment, Viewport viewport,
            IList<Entity> entList, Point3D entMin, Point3D entMax, bool simplify, ShaderParameters shaderParams, LightSettings[] lights, bool shaders, bool animating, selectionStatusType selectionStatus) : base(environment, viewport, 0, 1, entList,  new Environment.GfxAttributesRendered(environment.Layers), false, simplify, shaderParams, false, environment.CurrentTransformation ?? new Identity(), selectionStatus, false)
        {
            this.GfxParams.ForceGray = false;
            this.layers = environment.Layers;
            this.Blocks = environment.GetAllBlocks();
            // The camera and view frame are taken from the viewport here, so later viewport
            // changes need a new instance.
            this.gfxShadowParams = new devDept.Graphics.ShadowMapData.GfxShadowParams() { entMin = entMin, entMax = entMax, activeLights = lights, shaders = shaders, renderContext = environment.renderContext, camera=viewport.Camera, viewFrame=viewport.GetViewFrame()};
            this.maxDrawTime = this.maxDrawTime;
            this.animating = animating;
            this.defaultMaterial = environment.GetDefaultMaterial();
            this.boundingBox = environment.BoundingBox;
        }

        /// <summary>
        /// Returns the first active light that dinamically generate the shadows
        /// </summary>
        public int GetFirstShadowLight()
        {
            // Scans in array order; a null activeLights array throws NullReferenceException.
            for (int i = 0; i < this.gfxShadowParams.activeLights.Length; ++i)
            {
                // Headlamps are skipped even when they yield shadows: with lights [headlamp with
                // shadow, another light with shadow] the result is 1.
                if (this.gfxShadowParams.activeLights[i].YieldShadow && this.gfxShadowParams.activeLights[i].Type != lightType.Headlamp)
                {
                    return i;
                }
            }

            // Not found.
            return -1;
        }
    }
}
