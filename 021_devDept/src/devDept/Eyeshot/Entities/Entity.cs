using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Text;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Base class of every object a scene holds: curves, meshes, solids, texts and block
    /// references. It keeps the attributes all of them share (layer, colour, line style, material,
    /// visibility, selection and user data) and the axis-aligned bounding box of the geometry.
    /// </summary>
    [Serializable]
    public abstract partial class Entity : ICloneable, ISerializable, IDisposable, ISelectableItem
    {
        /// <summary>
        /// The points that describe the entity; derived classes fill and read them directly.
        /// </summary>
        protected internal Point3D[] _vertices;

        /// <summary>
        /// Copies of the vertices, the reference point and the pick point in the space the entity
        /// is drawn in, for entities drawn away from their model data; null when not used.
        /// </summary>
        internal Point3D[] renderVertices;
        internal Point3D renderData, pickData;

        /// <summary>
        /// What kind of geometry the entity currently stands for (a wire, a polygon, ...).
        /// </summary>
        protected internal entityNatureType entityNature;

        /// <summary>
        /// Corners of the axis-aligned bounding box, null until the box is first computed.
        /// </summary>
        protected internal Point3D boxMin, boxMax;

        protected internal regenType _regenMode = regenType.RegenAndCompile;

        /// <summary>
        /// Default constructor. Colour, line type and line weight are taken from the layer.
        /// </summary>
        protected Entity()
        {
            Color = Color.Black;
            ColorMethod = colorMethodType.byLayer;
            LineWeight = 1;
            LineWeightMethod = colorMethodType.byLayer;
            LineTypeMethod = colorMethodType.byLayer;
            LineTypeScale = 1;
            Visible = true;
            Selectable = true;
        }

        /// <summary>
        /// Constructor requiring the nature of the entity.
        /// </summary>
        protected Entity(entityNatureType nature) : this()
        {
            entityNature = nature;
        }

        /// <summary>
        /// Copy constructor: attributes, vertices (as copies) and bounding box of another entity.
        /// </summary>
        protected Entity(Entity another)
        {
            CopyAttributes(another);

            if (another._vertices != null)
            {
                _vertices = new Point3D[another._vertices.Length];
                for (int i = 0; i < _vertices.Length; i++)
                    _vertices[i] = another._vertices[i] == null ? null : (Point3D)another._vertices[i].Clone();
            }

            entityNature = another.entityNature;
            boxMin = another.boxMin == null ? null : (Point3D)another.boxMin.Clone();
            boxMax = another.boxMax == null ? null : (Point3D)another.boxMax.Clone();
            _regenMode = another._regenMode;
        }

        /// <summary>
        /// Copy constructor; unless <paramref name="keepTessellation"/> is true the copy is marked to be
        /// regenerated, so its tessellation is built anew before it is drawn.
        /// </summary>
        protected Entity(Entity another, bool keepTessellation) : this(another)
        {
            if (!keepTessellation)
                _regenMode = regenType.RegenAndCompile;
        }

        /// <summary>
        /// Serialization constructor: reads back what <see cref="GetObjectData"/> wrote.
        /// </summary>
        protected Entity(SerializationInfo info, StreamingContext context) : this()
        {
            LayerName = info.GetString("LayerName");
            Color = Color.FromArgb(info.GetInt32("Color"));
            ColorMethod = (colorMethodType)info.GetByte("ColorMethod");
            LineWeight = info.GetSingle("LineWeight");
            LineWeightMethod = (colorMethodType)info.GetByte("LineWeightMethod");
            LineTypeName = info.GetString("LineTypeName");
            LineTypeMethod = (colorMethodType)info.GetByte("LineTypeMethod");
            LineTypeScale = info.GetSingle("LineTypeScale");
            MaterialName = info.GetString("MaterialName");
            Visible = info.GetBoolean("Visible");
            GroupIndex = info.GetInt32("GroupIndex");
            _vertices = (Point3D[])info.GetValue("Vertices", typeof(Point3D[]));
            entityNature = (entityNatureType)info.GetByte("EntityNature");
        }

        #region Attributes

        /// <summary>
        /// Name of the layer the entity belongs to.
        /// </summary>
        public string LayerName { get; set; }

        /// <summary>
        /// Entity colour, used when <see cref="ColorMethod"/> is <see cref="colorMethodType.byEntity"/>.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Where the colour is taken from: the entity, its layer or its parent block reference.
        /// </summary>
        public colorMethodType ColorMethod { get; set; }

        /// <summary>
        /// Line weight, used when <see cref="LineWeightMethod"/> is <see cref="colorMethodType.byEntity"/>.
        /// </summary>
        public float LineWeight { get; set; }

        /// <summary>
        /// Where the line weight is taken from.
        /// </summary>
        public colorMethodType LineWeightMethod { get; set; }

        /// <summary>
        /// Name of the line type, used when <see cref="LineTypeMethod"/> is <see cref="colorMethodType.byEntity"/>.
        /// </summary>
        public virtual string LineTypeName { get; set; }

        /// <summary>
        /// Where the line type is taken from.
        /// </summary>
        public virtual colorMethodType LineTypeMethod { get; set; }

        /// <summary>
        /// Scale factor of the line type pattern.
        /// </summary>
        public float LineTypeScale { get; set; }

        /// <summary>
        /// Name of the material the entity is rendered with.
        /// </summary>
        public virtual string MaterialName { get; set; }

        /// <summary>
        /// Whether the entity is drawn.
        /// </summary>
        public bool Visible { get; set; }

        private bool selected;

        /// <summary>
        /// Whether the entity is selected as a whole.
        /// </summary>
        public bool Selected
        {
            get
            {
                bool value = selected;
                ReadSelected(ref value);
                return value;
            }
            set
            {
                selected = value;
                WriteSelected(value);
            }
        }

        /// <summary>Where the entity keeps selection flags, reads the selection state from them.</summary>
        partial void ReadSelected(ref bool value);

        /// <summary>Where the entity keeps selection flags, sets them from the selection state.</summary>
        partial void WriteSelected(bool value);

        /// <summary>
        /// Whether the entity can be selected.
        /// </summary>
        public bool Selectable { get; set; }

        /// <summary>
        /// Index of the group the entity belongs to.
        /// </summary>
        public int GroupIndex { get; set; }

        /// <summary>
        /// Custom data the application attaches to the entity; it is not used by the library.
        /// </summary>
        public object EntityData { get; set; }

        /// <summary>
        /// What the entity needs before it is drawn again: regeneration and compilation,
        /// compilation only, or nothing.
        /// </summary>
        public virtual regenType RegenMode
        {
            get { return _regenMode; }
            set { _regenMode = value; }
        }

        /// <summary>
        /// The points that describe the entity.
        /// </summary>
        public virtual Point3D[] Vertices
        {
            get { return _vertices; }
            set { _vertices = value; }
        }

        /// <summary>
        /// Tells if the entity stands for an area (a closed polygon, with or without holes)
        /// rather than a wire or a point.
        /// </summary>
        public bool IsPolygonal()
        {
            return entityNature == entityNatureType.Polygon || entityNature == entityNatureType.RichPolygon;
        }

        /// <summary>
        /// Tells if the entity is shown where it is reached through the given block references:
        /// it and each of them must be visible.
        /// </summary>
        public bool GetVisibility(Stack<BlockReference> parents)
        {
            if (!Visible)
                return false;

            if (parents != null)
            {
                foreach (BlockReference parent in parents)
                {
                    if (!parent.Visible)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Tells if the entity can be picked where it is reached through the given block
        /// references: it and each of them must be selectable.
        /// </summary>
        public bool GetSelectability(Stack<BlockReference> parents)
        {
            if (!Selectable)
                return false;

            if (parents != null)
            {
                foreach (BlockReference parent in parents)
                {
                    if (!parent.Selectable)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Tells if the entity is selected where it is reached through the given block references.
        /// </summary>
        [Obsolete("use GetSelection(parents) instead.")]
        public bool IsSelected(Stack<BlockReference> parents = null)
        {
            return GetSelection(parents);
        }

        /// <summary>
        /// Tells if the entity is selected where it is reached through the given block references.
        /// </summary>
        public bool GetSelection(Stack<BlockReference> parents = null)
        {
            return IsSelected(parents, selectionStatusType.Permanent);
        }

        /// <summary>
        /// Whether the entity, reached through the given block references, is selected; the base looks at the entity as a whole.
        /// </summary>
        internal virtual bool IsSelected(Stack<BlockReference> parents, selectionStatusType status)
        {
            bool value = Selected;
            ReadSelected(parents, status, ref value);
            return value;
        }

        /// <summary>
        /// Tells if the entity is selected in any of its instances.
        /// </summary>
        public virtual bool IsAnyInstanceSelected()
        {
            bool value = Selected;
            ReadAnyInstanceSelected(ref value);
            return value;
        }

        /// <summary>
        /// Clears the selection of the entity in all of its instances.
        /// </summary>
        public virtual void ClearSelectionForAllInstances()
        {
            Selected = false;
            ClearInstanceSelections();
        }

        /// <summary>Where the entity keeps selection flags per instance, reads the status of the instance reached through the given block references.</summary>
        partial void ReadSelected(Stack<BlockReference> parents, selectionStatusType status, ref bool value);

        /// <summary>Where the entity keeps selection flags per instance, tells whether any instance is selected.</summary>
        partial void ReadAnyInstanceSelected(ref bool value);

        /// <summary>Where the entity keeps selection flags per instance, clears them.</summary>
        partial void ClearInstanceSelections();

        /// <summary>
        /// Tells if the entity uses sub-item (face, edge, vertex) selection rather than whole
        /// entity selection.
        /// </summary>
        protected internal virtual bool SelectedInternal()
        {
            return false;
        }

        #endregion

        #region Bounding box

        /// <summary>
        /// Minimum corner of the bounding box.
        /// </summary>
        public Point3D BoxMin
        {
            get { return boxMin; }
        }

        /// <summary>
        /// Maximum corner of the bounding box.
        /// </summary>
        public Point3D BoxMax
        {
            get { return boxMax; }
        }

        /// <summary>
        /// Size of the bounding box along the axes; null while there is no box.
        /// </summary>
        public Size3D BoxSize
        {
            get { return boxMin == null || boxMax == null ? null : new Size3D(boxMin, boxMax); }
        }

        /// <summary>
        /// Grows <paramref name="min"/> and <paramref name="max"/>, in place, to take in the bounding box of the
        /// entity, moved by <paramref name="transformation"/> when one is given. False when the entity has no box.
        /// </summary>
        internal virtual bool CombineBoundingBox(Transformation transformation, Point3D min, Point3D max)
        {
            if (boxMin == null || boxMax == null)
                return false;

            if (transformation == null)
            {
                Utility.UpdateMinMaxQuick(boxMin, min, max);
                Utility.UpdateMinMaxQuick(boxMax, min, max);
            }
            else
            {
                foreach (Point3D corner in Utility.GetBoundingBoxCorners(boxMin, boxMax))
                    Utility.UpdateMinMaxQuick(transformation * corner, min, max);
            }

            return true;
        }

        /// <summary>
        /// Recomputes the bounding box from the entity vertices. Leaves the box unchanged when
        /// the entity has no vertices.
        /// </summary>
        public void UpdateBoundingBox()
        {
            Point3D min, max;
            if (ComputeBoundingBox(out min, out max))
            {
                boxMin = min;
                boxMax = max;
            }
        }

        /// <summary>
        /// Computes the box of the points the entity is made of. Returns false when there are none.
        /// </summary>
        protected virtual bool ComputeBoundingBox(out Point3D min, out Point3D max)
        {
            return ComputeBoundingBox(_vertices, out min, out max);
        }

        /// <summary>
        /// Computes the axis-aligned box of the non-null points of a list; false if there are none.
        /// </summary>
        internal static bool ComputeBoundingBox(IList<Point3D> points, out Point3D min, out Point3D max)
        {
            min = max = null;
            if (points == null)
                return false;

            Utility.ComputeBoundingBox(points, out Point3D lo, out Point3D hi);
            if (lo.X > hi.X)
                return false;

            min = lo;
            max = hi;
            return true;
        }

        #endregion

        #region Transformations

        /// <summary>
        /// Transforms the entity vertices, asks for a regeneration and updates the bounding box.
        /// Derived classes transform their own geometry and call this method.
        /// </summary>
        public virtual void TransformBy(Transformation xform)
        {
            if (_vertices != null)
            {
                foreach (Point3D p in _vertices)
                    p?.TransformBy(xform);
            }

            RegenMode = regenType.RegenAndCompile;
            OrientedBounding?.TransformBy(xform);

            if (!ComputeBoundingBox(out Point3D min, out Point3D max) && boxMin != null && boxMax != null)
            {
                // Without vertices of its own the entity keeps a box that holds the eight
                // transformed corners of the old one.
                Point3D[] corners = new Point3D[8];
                for (int i = 0; i < 8; i++)
                {
                    corners[i] = new Point3D((i & 1) == 0 ? boxMin.X : boxMax.X, (i & 2) == 0 ? boxMin.Y : boxMax.Y, (i & 4) == 0 ? boxMin.Z : boxMax.Z);
                    corners[i].TransformBy(xform);
                }
                ComputeBoundingBox(corners, out min, out max);
            }

            if (min != null)
            {
                boxMin = min;
                boxMax = max;
            }
        }

        /// <summary>
        /// Moves the entity by the given amounts along the axes.
        /// </summary>
        public void Translate(double dx, double dy, double dz = 0)
        {
            TransformBy(new Translation(dx, dy, dz));
        }

        /// <summary>
        /// Moves the entity by the given vector.
        /// </summary>
        public void Translate(Vector3D delta)
        {
            TransformBy(new Translation(delta));
        }

        /// <summary>
        /// Rotates the entity about an axis through the origin.
        /// </summary>
        public void Rotate(double angleInRadians, Vector3D axis)
        {
            TransformBy(new devDept.Geometry.Rotation(angleInRadians, axis));
        }

        /// <summary>
        /// Rotates the entity about an axis through the given point.
        /// </summary>
        public void Rotate(double angleInRadians, Vector3D axis, Point3D center)
        {
            TransformBy(new devDept.Geometry.Rotation(angleInRadians, axis, center));
        }

        /// <summary>
        /// Scales the entity uniformly about the origin.
        /// </summary>
        public void Scale(double factor)
        {
            TransformBy(new Scaling(factor));
        }

        /// <summary>
        /// Scales the entity about the origin with a factor per axis.
        /// </summary>
        public void Scale(double scaleX, double scaleY, double scaleZ)
        {
            TransformBy(new Scaling(scaleX, scaleY, scaleZ));
        }

        /// <summary>
        /// Scales the entity uniformly about the given point.
        /// </summary>
        public void Scale(Point3D fixedPoint, double factor)
        {
            TransformBy(new Scaling(fixedPoint, factor));
        }

        /// <summary>
        /// Scales the entity about the given point by a factor along each axis.
        /// </summary>
        public void Scale(Point3D fixedPoint, double sx, double sy, double sz)
        {
            TransformBy(new Translation(fixedPoint.X, fixedPoint.Y, fixedPoint.Z) * new Scaling(sx, sy, sz) * new Translation(-fixedPoint.X, -fixedPoint.Y, -fixedPoint.Z));
        }

        #endregion

        #region Colour

        /// <summary>
        /// Gives the entity its own colour.
        /// </summary>
        public virtual void AssignColor(Color color)
        {
            Color = color;
            ColorMethod = colorMethodType.byEntity;
        }

        #endregion

        #region Copy, validity, disposal

        /// <summary>
        /// Copies the shared attributes (not the geometry) of another entity.
        /// </summary>
        protected internal void CopyAttributes(Entity another)
        {
            LayerName = another.LayerName;
            Color = another.Color;
            ColorMethod = another.ColorMethod;
            LineWeight = another.LineWeight;
            LineWeightMethod = another.LineWeightMethod;
            LineTypeName = another.LineTypeName;
            LineTypeMethod = another.LineTypeMethod;
            LineTypeScale = another.LineTypeScale;
            MaterialName = another.MaterialName;
            Visible = another.Visible;
            Selectable = another.Selectable;
            GroupIndex = another.GroupIndex;
            EntityData = another.EntityData;
        }

        /// <summary>
        /// Creates a deep copy of the entity.
        /// </summary>
        public abstract object Clone();

        /// <summary>
        /// Tells whether the entity geometry can be used: every vertex present and finite.
        /// </summary>
        public virtual bool IsValid()
        {
            if (_vertices == null)
                return true;

            foreach (Point3D p in _vertices)
            {
                if (p == null || double.IsNaN(p.X) || double.IsNaN(p.Y) || double.IsNaN(p.Z) || double.IsInfinity(p.X) || double.IsInfinity(p.Y) || double.IsInfinity(p.Z))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Tells whether the entity geometry can be used; the base has nothing to write to the log.
        /// </summary>
        public virtual bool IsValid(StringBuilder log = null)
        {
            return IsValid();
        }

        /// <summary>
        /// A copy of the entity together with its tessellation; the base copy is a plain clone.
        /// </summary>
        public virtual object CloneWithTessellation()
        {
            return Clone();
        }

        /// <summary>
        /// The box of the points that control the entity shape: here the bounding box.
        /// </summary>
        public virtual void ControlBoundingBox(out Point3D min, out Point3D max)
        {
            ComputeBoundingBox(out min, out max);
        }

        /// <summary>Drops curves the entity keeps cached; the base keeps none.</summary>
        private protected virtual void ClearCachedCurves()
        {
        }

        /// <summary>Copies the shared attributes of another entity.</summary>
        private protected virtual void CopyFromEntity(Entity entity)
        {
            LayerName = entity.LayerName;
            Color = entity.Color;
            ColorMethod = entity.ColorMethod;
            LineWeight = entity.LineWeight;
            LineWeightMethod = entity.LineWeightMethod;
            LineTypeName = entity.LineTypeName;
            LineTypeMethod = entity.LineTypeMethod;
            LineTypeScale = entity.LineTypeScale;
            MaterialName = entity.MaterialName;
            Visible = entity.Visible;
            GroupIndex = entity.GroupIndex;
        }

        /// <summary>Called after the entity has been assigned from another one; nothing to do in the base.</summary>
        private protected virtual void OnAssigned(Entity entity)
        {
        }

        /// <summary>The number of sub items (faces, edges) that can be selected one by one; none in the base.</summary>
        internal virtual int GetSubItemCount()
        {
            return 0;
        }

        /// <summary>The number of faces; none in the base.</summary>
        internal virtual int GetFaceCount()
        {
            return 0;
        }

        /// <summary>Whether texture coordinates follow the material texture length; not in the base.</summary>
        internal virtual bool UseMaterialTextureLength
        {
            get { return false; }
        }

        /// <summary>
        /// A readable description of the entity: its type, attributes and bounding box.
        /// </summary>
        public virtual string Dump()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Type: " + GetType().Name);
            sb.AppendLine("Layer: " + LayerName);
            sb.AppendLine("Color: " + Color + " (" + ColorMethod + ")");
            if (_vertices != null)
                sb.AppendLine("Vertices: " + _vertices.Length);
            if (boxMin != null && boxMax != null)
                sb.AppendLine("Bounding box: " + boxMin + " - " + boxMax);
            return sb.ToString();
        }

        /// <summary>
        /// Releases what the entity holds beside its geometry.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Writes the shared attributes and vertices for serialization.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("LayerName", LayerName);
            info.AddValue("Color", Color.ToArgb());
            info.AddValue("ColorMethod", (byte)ColorMethod);
            info.AddValue("LineWeight", LineWeight);
            info.AddValue("LineWeightMethod", (byte)LineWeightMethod);
            info.AddValue("LineTypeName", LineTypeName);
            info.AddValue("LineTypeMethod", (byte)LineTypeMethod);
            info.AddValue("LineTypeScale", LineTypeScale);
            info.AddValue("MaterialName", MaterialName);
            info.AddValue("Visible", Visible);
            info.AddValue("GroupIndex", GroupIndex);
            info.AddValue("Vertices", _vertices, typeof(Point3D[]));
            info.AddValue("EntityNature", (byte)entityNature);
        }

        #endregion
    }
}
