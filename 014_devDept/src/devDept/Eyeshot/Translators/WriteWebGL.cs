/*
 * Exports visible entities as a single HTML page whose embedded script draws them with WebGL.
 * Every constructor passes through InitParams overloads into the last one, which stores the
 * deviation, materials, default material, body colour and template path. DoWork loads the template
 * and regenerates entities to measure their bounding box. It then builds a transformation that
 * centres the model and scales it to a fixed scene size. Each accepted entity renders itself
 * through a RenderTraversal that appends script text to a shared StringBuilder. That script and an
 * asset reference replace placeholders in the template, and the result is written out as ASCII
 * text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators.Interop;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Serializes an Entity collection to an html file.
    /// </summary>
    public class WriteWebGL : WriteFileAsync
    {
        /// <summary>
        /// The environment-based constructors take the materials and the default material from the
        /// environment. The overloads without a deviation argument store 0.
        /// </summary>
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(Environment environment, string fileName, bool selectedOnly = false, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(environment, fileName, selectedOnly) {
            InitParams(environment, 0, htmlBodyColor, htmlTemplate);
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(Environment environment, Stream stream, bool selectedOnly = false, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(environment, stream, selectedOnly) {
            InitParams(environment, 0, htmlBodyColor, htmlTemplate);
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(Environment environment, string fileName, double deviation, bool selectedOnly = false, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(environment, fileName, selectedOnly) {
            InitParams(environment, deviation, htmlBodyColor, htmlTemplate);
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(Environment environment, Stream stream, double deviation, bool selectedOnly = false, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(environment, stream, selectedOnly) {
            InitParams(environment, deviation, htmlBodyColor, htmlTemplate);
        }

        /// <summary>
        /// Initialize a new instance of the translator using default deviation.
        /// </summary>
        public WriteWebGL(WriteParamsWithMaterials writeParams, Material defaultMaterial, string fileName, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(writeParams, fileName) { 
            // Materials come from writeParams.Materials, and selectedOnly is left to the base
            // constructor.
            InitParams(writeParams, defaultMaterial, 0, htmlBodyColor, htmlTemplate);
        }

        /// <summary>
        /// Initialize a new instance of the translator using default deviation.
        /// </summary>
        public WriteWebGL(WriteParamsWithMaterials writeParams, Material defaultMaterial,  Stream stream, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(writeParams, stream) {
            InitParams(writeParams, defaultMaterial, 0, htmlBodyColor, htmlTemplate);
        }

        /// <summary>
        /// Initialize a new instance of the translator.
        /// </summary>
        /// <param name="writeParams"></param>
        /// <param name="defaultMaterial"></param>
        /// <param name="fileName"></param>
        /// <param name="deviation">The maximum distance allowed between the regenerated surface and the theoretical one. If set to zero every Mesh object will use its default internal RegenParams (BoundingBox diagonal / 1000).</param>
        /// <param name="htmlBodyColor"></param>
        /// <param name="htmlTemplate"></param>
        public WriteWebGL(WriteParamsWithMaterials writeParams, Material defaultMaterial, string fileName, double deviation, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(writeParams, fileName) {
            InitParams(writeParams, defaultMaterial, deviation, htmlBodyColor, htmlTemplate);
        }

        /// <summary>
        /// Initialize a new instance of the translator.
        /// </summary>
        /// <param name="writeParams"></param>
        /// <param name="defaultMaterial"></param>
        /// <param name="stream"></param>
        /// <param name="deviation">The maximum distance allowed between the regenerated surface and the theoretical one. If set to zero every Mesh object will use its default internal RegenParams (BoundingBox diagonal / 1000).</param>
        /// <param name="htmlBodyColor"></param>
        /// <param name="htmlTemplate"></param>
        public WriteWebGL(WriteParamsWithMaterials writeParams, Material defaultMaterial, Stream stream, double deviation, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(writeParams, stream) {
            InitParams(writeParams, defaultMaterial, deviation, htmlBodyColor, htmlTemplate);
        }

        /// <summary>
        /// These copy the values of matDict into a new collection. They also set selectedOnly here,
        /// because this base constructor takes no selection flag.
        /// </summary>
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Material defaultMaterial, string fileName, bool selectedOnly = false, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(entList, layerList, blockDict, fileName) {
            InitParams(matDict, defaultMaterial, selectedOnly, 0, htmlBodyColor, htmlTemplate);
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Material defaultMaterial, Stream stream, bool selectedOnly = false, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(entList, layerList, blockDict, stream) {
            InitParams(matDict, defaultMaterial, selectedOnly, 0, htmlBodyColor, htmlTemplate);
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Material defaultMaterial, string fileName, double deviation, bool selectedOnly = false, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(entList, layerList, blockDict, fileName) {
            InitParams(matDict, defaultMaterial, selectedOnly, deviation, htmlBodyColor, htmlTemplate);
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Material defaultMaterial, Stream stream, double deviation, bool selectedOnly = false, Color? htmlBodyColor = null, string htmlTemplate = null)
            : base(entList, layerList, blockDict, stream) {
            InitParams(matDict, defaultMaterial, selectedOnly, deviation, htmlBodyColor, htmlTemplate);
        }

        #region Units

        /// <summary>
        /// Supported linear units (<c>supportedLinearUnitsType</c> flags)
        /// </summary>
        public static supportedLinearUnitsType SupportedLinearUnitsType { get { return supportedLinearUnitsType.Unitless; } }

        #endregion

        void InitParams(WriteParamsWithMaterials writeParams, Material defaultMaterial, double deviation, Color? htmlBodyColor, string htmlTemplate) {
            InitParams(writeParams.Materials, defaultMaterial, deviation, htmlBodyColor, htmlTemplate);
        }

        void InitParams(Environment environment, double deviation, Color? htmlBodyColor, string htmlTemplate) {
            InitParams(environment.GetMaterials(), environment.GetDefaultMaterial(), deviation, htmlBodyColor, htmlTemplate);
        }

        void InitParams(IDictionary<string, Material> matDict, Material defaultMaterial, bool selectedOnly, double deviation, Color? htmlBodyColor, string htmlTemplate) {
            MaterialKeyedCollection materials = new MaterialKeyedCollection();
            // Only the dictionary values are copied and its keys are ignored, so lookups depend on
            // how MaterialKeyedCollection keys its items.
            foreach (KeyValuePair<string, Material> kvp in matDict) {
                materials.Add(kvp.Value);
            }
            this.selectedOnly = selectedOnly;
            InitParams(materials, defaultMaterial, deviation, htmlBodyColor, htmlTemplate);
        }

        // final
        void InitParams(MaterialKeyedCollection materials, Material defaultMaterial, double deviation, Color? htmlBodyColor, string htmlTemplate) {
            // Every constructor ends here, so all five fields are assigned exactly once.
            // defaultMaterial, htmlTemplate and htmlBodyColor are stored as given, including null.
            Deviation = deviation;
            this.defaultMaterial = defaultMaterial;
            this.materials = materials;
            this.htmlBodyColor = htmlBodyColor;
            this.htmlTemplate = htmlTemplate;
        }

        private Material defaultMaterial;
        private MaterialKeyedCollection materials;
        /// <summary>
        /// Null or empty selects the built-in template. Any other value is read as a file path.
        /// </summary>
        private string htmlTemplate;
        /// <summary>
        /// Used only when it has a value that is not Color.Empty.
        /// </summary>
        private Color? htmlBodyColor;

        /// <summary>
        /// Worker method writing the html file.
        /// </summary>        
        protected internal override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            LicenseService.GetInstance().Check(LicenseService.GetKey(), "", null);
            DoWorkForHtml(worker, doWorkEventArgs);
            // Runs after DoWorkForHtml even when it returned early, so progress always reaches 100
            // and the stream is closed.
            UpdateProgressTo100(ComposingText, worker);
            CloseStream();
        }       
        
        private void DoWorkForHtml(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            string universalHtmlTemplate = htmlTemplate;
            if (string.IsNullOrEmpty(universalHtmlTemplate))
                universalHtmlTemplate = BitmapResources.GetStringResource02(); // use default template
            else 
                try {
                    universalHtmlTemplate = File.ReadAllText(universalHtmlTemplate);
                } catch (Exception ex) {
                    // Any read failure, such as a missing file, surfaces as ArgumentException
                    // carrying the original message. This happens before the output is opened, so
                    // no output file is created.
                    throw new ArgumentException("Cannot read the provided htmlTemplate: " + ex.Message);
                }

            // A given Stream takes precedence. Otherwise the file is created or truncated.
            TextWriter tw = new StreamWriter(Stream?? File.Open(FileName, FileMode.Create, FileAccess.Write), Encoding.ASCII);
            SetWriter(tw);

            int progr = 0, entCount = entities.Count;

            // Regeneration settings for the bounding-box pass: Deviation as the tolerance, texts
            // skipped, and block references resolved through blocks.
            RegenParams rp = new RegenParams(Deviation, (Environment)null);
            rp.SkipTexts = true;
            rp.Blocks = blocks;
            List<Entity> transformedEntities = new List<Entity>();
            // preprocessing loop: regens every entity and skips texts
            foreach (Entity ent in entities) {
                // Keeps texts out of the list that is measured, so their extents never widen the
                // box that drives centring and scaling.
                if (ent is Text)
                    continue; // text has to be skipped!
                if (ent.RegenMode == regenType.RegenAndCompile) {
                    ent.Regen(rp); // regen every entity before calculate the bbox
                }
                transformedEntities.Add(ent);
            }

            Point3D vMin, vMax;
            // Measures the bounding box of the non-text entities, taking layers into account.
            // isEmpty reports when there is nothing to measure.
            UtilityEx.GetBounding(transformedEntities, layers, out vMin, out vMax, out bool isEmpty);
            // With no entities or an empty box, the method logs the error and returns before
            // writing anything, so the output stays empty.
            if (entCount == 0 || isEmpty) {
                errorLog.AppendLine("No entity defined in the scene");
                return;
            }

            // target is the box centre. scalefactor maps the model diagonal onto the default scene
            // diagonal: for example, a scene diagonal of 200 and a model diagonal of 50 give a
            // factor of 4.
            Point3D target = (vMin + vMax) / 2;
            Size3D vSize = new Size3D(vMin, vMax);
            double scalefactor = Defaults.SceneSize.Diagonal / vSize.Diagonal;

            // Combines a translation of the centre to the origin, a uniform scale by scalefactor,
            // and -90 degree rotations about Y and X through the origin. Whatever its original
            // coordinates, the model ends up centred at the origin at a fixed size.
            Transformation tr = new Rotation(Utility.DegToRad(-90), Vector3D.AxisY, Point3D.Origin)
                               * new Rotation(Utility.DegToRad(-90), Vector3D.AxisX, Point3D.Origin)
                               * new Scaling(scalefactor, scalefactor, scalefactor)
                               * new Translation(-target.X, -target.Y, -target.Z);

            StringBuilder bodyBuilder = new StringBuilder();
            // The script opens with fixed calls that name its helper modules and an introduction
            // carrying the library's about text. Each entity then appends its own lines.
            bodyBuilder.Append($"require('WebGLMiscUtils','WebGLUtilsEx');" + System.Environment.NewLine + 
                               $"introduce('AS_modeler','VK_shading','{Environment.GetAboutText(true, true)}');");

            // The traversal receives the shared builder and the transformation, plus layers,
            // materials, default material, tolerance and blocks. RenderTo calls back into it.
            RenderTraversal listener = new RenderTraversal(bodyBuilder, tr, layers, materials, defaultMaterial, Deviation, Angle, blocks);
            // A snapshot of the traversal's starting attributes, cloned so that later changes to
            // renderAttributes do not alter it.
            Environment.GfxAttributesRendered initGfx = (Environment.GfxAttributesRendered) listener.renderAttributes.Clone();

            // With no layers, no entity is rendered, but the page is still written with the header
            // script.
            if (layers.Count > 0)
            {
                Entity ent;
                for (int i = 0; i < entCount; i++)
                {
                    ent = entities[i];

                    Mesh mesh = ent as Mesh;
                    if (mesh != null) {
                        // A mesh without normals is regenerated with Deviation before rendering.
                        // This runs for every mesh in the list, whether visible or not.
                        if (mesh.Normals == null ||  mesh.Normals.Length == 0)
                            mesh.Regen(Deviation);
                    }
                    
                    // Accepts an entity only if it is visible, selected when selectedOnly is set,
                    // and on an existing visible layer.
                    if (ent.Visible && (!selectedOnly || ent.Selected) && layers.TryGetValue(ent.LayerName, out Layer lay) && lay.Visible) {
                        // Resetting to the snapshot before applying this entity's own attributes
                        // keeps one entity's colour or material from leaking into the next.
                        listener.renderAttributes.Assign(initGfx);
                        listener.renderAttributes.ApplyEntityAttributes(ent, lay, materials);
                        try {
                            bodyBuilder.Append(System.Environment.NewLine);
                            // A newline separates each entity's script. An exception thrown while
                            // rendering is logged and the loop moves on, so one failing entity
                            // does not stop the export.
                            ent.RenderTo(listener);
                        }
                        catch(Exception ex) {
                            errorLog.AppendLine(ex.Message);
                        }
                    }

                    // progr counts every entity, accepted or not, so progress reaches entCount at
                    // the end of the loop.
                    if (!UpdateProgressAndCheckCancelled(++progr, entCount, ComposingText, worker, doWorkEventArgs))
                        return;
                }
                UpdateProgressTo100(ComposingText, worker);
            }
            // The asset placeholder gets a built-in resource string, and the script placeholder
            // gets the generated body.
            string htmlTextToEmbed = universalHtmlTemplate.Replace("AS_pathAssetAbsRef", BitmapResources.GetStringResource01())
                                                          .Replace("AS_bodyOfJs", bodyBuilder.ToString());
            if (htmlBodyColor.HasValue) {
                if (!htmlBodyColor.Value.IsEmpty) {
                    // The colour placeholder becomes a background attribute holding the colour's
                    // hex code.
                    htmlTextToEmbed = htmlTextToEmbed.Replace("AS_htmlBodyColor", " background=\"" + Color2Hex(htmlBodyColor.Value) + "\"");
                }
            }
            tw.Write(htmlTextToEmbed);
        }

        /// <summary>
        /// Two uppercase hex digits per channel, with alpha ignored. For example, R=255, G=128, B=0
        /// gives "#FF8000".
        /// </summary>
        private string Color2Hex(Color c) {
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

    }
}
