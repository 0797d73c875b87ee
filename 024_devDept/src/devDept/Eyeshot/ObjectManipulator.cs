using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using devDept.Eyeshot.Control.Converters;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The on-screen move, rotate and scale handles of a workspace: while enabled it holds a
    /// transformation for the edited entities, which Apply writes to them and Cancel drops.
    /// </summary>
    [TypeConverter(typeof(ObjectManipulatorConverter))]
    public partial class ObjectManipulator : IObjectManipulator, IDisposable
    {
        /// <summary>How the handles are drawn.</summary>
        public enum styleType
        {
            Standard,
            Rings,
            Large
        }

        /// <summary>What dragging the central ball does.</summary>
        public enum ballActionType
        {
            Translate,
            Rotate,
            Scale
        }

        private IList<Entity> editedEntities;
        private Transformation transformation;
        private bool regenScheduled;

        public ObjectManipulator()
            : this(100, false, false, styleType.Standard, ballActionType.Translate,
                   new ObjectManipulatorPartProperties(Color.White, true, true),
                   new ObjectManipulatorPartProperties(Color.Red, true, true),
                   new ObjectManipulatorPartProperties(Color.Green, true, true),
                   new ObjectManipulatorPartProperties(Color.Blue, true, true),
                   new ObjectManipulatorPartProperties(Color.Red, true, true),
                   new ObjectManipulatorPartProperties(Color.Green, true, true),
                   new ObjectManipulatorPartProperties(Color.Blue, true, true),
                   new ObjectManipulatorPartProperties(Color.Red, false, true),
                   new ObjectManipulatorPartProperties(Color.Green, false, true),
                   new ObjectManipulatorPartProperties(Color.Blue, false, true),
                   0, 0, 0, Color.FromArgb(200, Color.White), Color.Black, SystemFonts.DefaultFont, true)
        {
        }

        /// <summary>The constructor the designer converters emit, one argument per setting.</summary>
        public ObjectManipulator(int size, bool visible, bool showOriginalWhileEditing, styleType styleMode, ballActionType ballActionMode,
                                 ObjectManipulatorPartProperties ball,
                                 ObjectManipulatorPartProperties translateX, ObjectManipulatorPartProperties translateY, ObjectManipulatorPartProperties translateZ,
                                 ObjectManipulatorPartProperties rotateX, ObjectManipulatorPartProperties rotateY, ObjectManipulatorPartProperties rotateZ,
                                 ObjectManipulatorPartProperties scaleX, ObjectManipulatorPartProperties scaleY, ObjectManipulatorPartProperties scaleZ,
                                 double rotationStep, double translationStep, double scalingStep,
                                 Color transformationLabelFillColor, Color transformationLabelTextColor, Font labelFont, bool lighting)
        {
            Size = size;
            Visible = visible;
            ShowOriginalWhileEditing = showOriginalWhileEditing;
            StyleMode = styleMode;
            BallActionMode = ballActionMode;
            Ball = ball;
            TranslateX = translateX;
            TranslateY = translateY;
            TranslateZ = translateZ;
            RotateX = rotateX;
            RotateY = rotateY;
            RotateZ = rotateZ;
            ScaleX = scaleX;
            ScaleY = scaleY;
            ScaleZ = scaleZ;
            RotationStep = rotationStep;
            TranslationStep = translationStep;
            ScalingStep = scalingStep;
            TransformationLabelFillColor = transformationLabelFillColor;
            TransformationLabelTextColor = transformationLabelTextColor;
            LabelFont = labelFont;
            Lighting = lighting;
            Entities = new List<Entity>();
        }

        /// <summary>Size of the handles, in pixels.</summary>
        public int Size { get; set; }

        public bool Visible { get; set; }

        /// <summary>Draws the entities where they were while they are being moved.</summary>
        public bool ShowOriginalWhileEditing { get; set; }

        public styleType StyleMode { get; set; }

        public ballActionType BallActionMode { get; set; }

        public ObjectManipulatorPartProperties Ball { get; set; }
        public ObjectManipulatorPartProperties TranslateX { get; set; }
        public ObjectManipulatorPartProperties TranslateY { get; set; }
        public ObjectManipulatorPartProperties TranslateZ { get; set; }
        public ObjectManipulatorPartProperties RotateX { get; set; }
        public ObjectManipulatorPartProperties RotateY { get; set; }
        public ObjectManipulatorPartProperties RotateZ { get; set; }
        public ObjectManipulatorPartProperties ScaleX { get; set; }
        public ObjectManipulatorPartProperties ScaleY { get; set; }
        public ObjectManipulatorPartProperties ScaleZ { get; set; }

        /// <summary>Snap steps of a drag; zero means no snap.</summary>
        public double RotationStep { get; set; }
        public double TranslationStep { get; set; }
        public double ScalingStep { get; set; }

        public Color TransformationLabelFillColor { get; set; }
        public Color TransformationLabelTextColor { get; set; }
        public Font LabelFont { get; set; }
        public bool Lighting { get; set; }

        /// <summary>Shows the label with the current move, rotation or scale.</summary>
        public bool ShowTransformationLabel { get; set; }

        /// <summary>While dragging, only the handle being dragged is drawn.</summary>
        public bool ShowDraggedItemOnly { get; set; }

        /// <summary>Draws the preview over the scene instead of inside it.</summary>
        public bool ShowPreviewOnTop { get; set; }

        /// <summary>True while a handle is being dragged.</summary>
        internal bool Dragging { get; set; }

        /// <summary>The entities that make up the handles.</summary>
        internal List<Entity> Entities { get; private set; }

        /// <summary>The transformation the edited entities get on Apply.</summary>
        internal Transformation Transformation => transformation;

        /// <summary>
        /// Starts editing the given entities from the given transformation and shows the handles.
        /// </summary>
        internal void Enable(Transformation initialTransformation, IList<Entity> entities)
        {
            editedEntities = entities;
            transformation = (Transformation)initialTransformation.Clone();
            regenScheduled = entities != null && entities.Count > 0;
            Visible = true;
        }

        internal bool IsEditing()
        {
            return editedEntities != null;
        }

        /// <summary>True while edited entities wait to be regenerated with the transformation.</summary>
        internal bool RegenIsScheduled()
        {
            return regenScheduled;
        }

        /// <summary>Composes a step of a drag with the transformation held so far.</summary>
        internal void TransformBy(Transformation xform)
        {
            if (transformation != null)
                transformation = xform * transformation;
        }

        /// <summary>Writes the transformation to the edited entities and hides the handles.</summary>
        public void Apply()
        {
            if (editedEntities != null && transformation != null)
            {
                foreach (Entity ent in editedEntities)
                    ent.TransformBy(transformation);
            }

            Cancel();
        }

        /// <summary>Hides the handles and leaves the edited entities as they were.</summary>
        public void Cancel()
        {
            editedEntities = null;
            transformation = null;
            regenScheduled = false;
            Dragging = false;
            Visible = false;
        }

        /// <summary>
        /// Returns where the transformation label goes: the handles' origin mapped by the given
        /// column-major 4x4 model-view-projection matrix to normalized device coordinates.
        /// </summary>
        internal double[] GetLabelPosition(double[] modelViewProjection)
        {
            Point3D o = transformation != null ? transformation * Point3D.Origin : Point3D.Origin;
            double[] m = modelViewProjection;
            double x = m[0] * o.X + m[4] * o.Y + m[8] * o.Z + m[12];
            double y = m[1] * o.X + m[5] * o.Y + m[9] * o.Z + m[13];
            double z = m[2] * o.X + m[6] * o.Y + m[10] * o.Z + m[14];
            double w = m[3] * o.X + m[7] * o.Y + m[11] * o.Z + m[15];
            return new[] { x / w, y / w, z / w };
        }

        /// <summary>The handles are drawn with their preview only in the viewport being worked in.</summary>
        internal bool ControlOverridesMe(bool isCurrentViewport, bool hasFocus)
        {
            return Visible && isCurrentViewport;
        }

        internal void FreeGraphicsResources()
        {
            foreach (Entity ent in Entities)
                (ent as IDisposable)?.Dispose();
        }

        public void Dispose()
        {
            FreeGraphicsResources();
            Entities.Clear();
        }
    }
}
