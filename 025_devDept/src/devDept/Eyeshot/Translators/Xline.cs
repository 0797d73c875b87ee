using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using devDept.Geometry;
using devDept.Serialization;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Line that starts in <i>startPoint</i> and has infinite length in <i>Direction</i> direction (and its opposite).
    /// </summary>
    [Serializable]
    public class Xline : Point
    {
        #region Constructors

        // Copy constructor
        protected Xline(Xline another, bool keepTessellation = false) : base(another)
        {
            _direction = (Vector3D)another._direction.Clone();                
        }

        // Deserialization constructor
        protected Xline(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _direction = (Vector3D)info.GetValue("Direction", typeof(Vector3D));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="startPoint">Start Point</param>
        /// <param name="direction">Direction (Vettore)</param>
        public Xline(Point3D startPoint, Vector3D direction) : base(startPoint) { _direction = direction; }

        #endregion

        #region Internal Constructors
        protected internal Xline(XlineSurrogate surrogate)
            : this(surrogate.GetPosition(), surrogate.Direction)
        {

        }
        #endregion

        #region Properties
        Vector3D _direction;
        /// <summary>
        /// Direction of arrow.
        /// </summary>
        public Vector3D Direction
        {
            set
            {
                _direction = value;
                RegenMode = regenType.RegenAndCompile;
            }
            get { return _direction; }
        }
        /// <summary>
        /// Gets This Xline EndPoint.
        /// </summary>
        public Point3D EndPoint
        {
            get
            {
                return StartPoint + Direction;
            }
        }

        #endregion

        #region Methods

        #region ISerializable interface support
        /// <summary>
        /// Gets Xline serialization data
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Direction", _direction);
        }
        #endregion

        /// <summary>
        /// Gets bounding box.
        /// </summary>
        /// <param name="blocks">Blocks collection.</param>
        /// <param name="layers">Layers collection.</param>
        /// <returns>A Point3D array with bounding box values: {min, max}.</returns>
        public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
        {
            return new Point3D[] { StartPoint, EndPoint };
        }

        protected internal override bool GetAllVertices(TraversalParams data, out IList<float> verticesCoords)
        {
            verticesCoords = new float[] { (float)StartPoint.X, (float)StartPoint.Y, (float)StartPoint.Z, (float)EndPoint.X, (float)EndPoint.Y, (float)EndPoint.Z };
            return true;
        }

        protected internal override bool ComputeBoundingBox(TraversalParams data, out Point3D boxMin, out Point3D boxMax)
        {
            return ComputeBoundingBox(new Point3D[] { StartPoint, EndPoint }, out boxMin, out boxMax);
        }

        /// <summary>
        /// Gets a copy of this entity.
        /// </summary>
        /// <returns>A new entity that is a copy of this entity.</returns>
        public override object Clone() { return new Xline(this, false); }

        /// <summary>
        /// Gets a deep copy of this entity with tessellation.
        /// </summary>
        /// <returns>A new entity that is a copy of this entity.</returns>
        public override object CloneWithTessellation() { return new Xline(this, !(RegenMode == regenType.RegenAndCompile)); }

        /// <summary>
        /// Shows the content of an entity.
        /// </summary>
        /// <param name="linearUnits"><see cref="linearUnitsType"/></param>
        /// <param name="massUnits"><see cref="massUnitsType"/></param>
        /// <param name="layers">Layers collection.</param>
        /// <param name="materials">Materials collection.</param>
        /// <param name="blocks">Blocks collection.</param>
        /// <returns>Content of this entity.</returns>
        public override string Dump(linearUnitsType linearUnits = linearUnitsType.Unitless, massUnitsType massUnits = massUnitsType.Unitless, LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
        {
            StringBuilder sb = new StringBuilder(base.Dump(linearUnits, massUnits, layers, materials, blocks));

            sb.AppendLine("direction.X=" + Direction.X);
            sb.AppendLine("direction.Y=" + Direction.Y);
            sb.AppendLine("direction.Z=" + Direction.Z);

            return sb.ToString();
        }

        /// <summary>
        /// Converts current instance to an instance of a <see cref="EntitySurrogate"/>-derived class. For internal use only.
        /// </summary>
        /// <returns>An instance of a <see cref="EntitySurrogate"/>-derived class</returns>
        public override EntitySurrogate ConvertToSurrogate()
        {
            return new XlineSurrogate(this);
        }
        #endregion

        #region Internal Methods
        internal protected override void DrawDirection(DrawParams data)
        {
            if (!Direction.IsZero)
            {
                UtilityEx.DrawArrowOnView((DrawDirectionParams)data, Direction, EndPoint);
            }
        }

        internal protected override void DrawForShadow(RenderParams data)
        {
            // dont draw shadows
        }

        internal protected override void Draw(DrawParams data)
        {
            if (_coincidentPoints)
            {
                data.RenderContext.SetPointSize(data.RenderContext.CurrentLineWidth, true);
                data.RenderContext.DrawBufferedPoint(StartPoint);
            }
            else
            {
                data.RenderContext.DrawBufferedLine(StartPoint, EndPoint);
            }
        }

        #endregion          
        
        #region Regen
        bool _coincidentPoints;
        /// <summary>
        /// Regenerates the entity.
        /// </summary>
        public override void Regen(RegenParams data)
        {
            base.Regen(data);
            _coincidentPoints = StartPoint == EndPoint;              
        }
        #endregion

        #region Transform
        public override void TransformBy(Transformation xform)
        {
            Direction.TransformBy(xform);
            base.TransformBy(xform);
        }
        #endregion

        #region Behaviour        
        /// <summary>
        /// Gets whether this is a point xline.
        /// </summary>
        public bool IsPoint { get { return Direction.LengthSquared == 0; } }
        #endregion

    }
}
