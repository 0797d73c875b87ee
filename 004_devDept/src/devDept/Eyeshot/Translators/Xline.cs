/*
 * Draws a point-based entity as a finite segment from its start point to start plus direction.
 * Setting Direction flags the entity for regeneration. Regen then records whether the two points
 * coincide, and Draw uses that flag to choose between a single point and a line. The same two
 * points feed the bounding box, and the direction is also written and read during serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Entity consisting of a start point and a direction.
	/// </summary>
	[Serializable]
	public class Xline : Point
	{
		/// <summary>
		/// Offset from the start point to EndPoint, so its length sets how long the drawn segment
		/// is.
		/// </summary>
		private Vector3D _direction;
		/// <summary>
		/// Set only by Regen and neither serialized nor copied by the copy constructor, so it holds
		/// false until the first Regen runs.
		/// </summary>
		private bool _coincidentPoints;

		protected Xline(Xline another) : base(another)
		{
			_direction = (Vector3D) another.Direction.Clone();
		}

		public Xline(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Reads the direction under the same resolved key that GetObjectData writes; the two
			// calls must keep using the same id.
			_direction = (Vector3D) info.GetValue(StringResolver.GetString(-328810794), typeof(Vector3D));
		}

		/// <summary>
		/// Constructs an xline starting at startPoint and following Direction.
		/// </summary>
		/// <param name="startPoint">Start point of the xline.</param>
		/// <param name="direction">Direction of the xline.</param>
		public Xline(Point3D startPoint, Vector3D direction) : base(startPoint)
		{
			_direction = direction;
		}

		public Vector3D Direction
		{
			get { return _direction; }
			set
			{
				_direction = value;
				// The geometry has changed, so the entity must be regenerated and recompiled
				// before it is drawn again.
				RegenMode = regenType.RegenAndCompile;
			}
		}

		public Point3D EndPoint
		{
			// For example, start (1,2,0) with direction (3,0,0) gives end (4,2,0).
			get { return base.StartPoint + Direction; }
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(StringResolver.GetString(-328810794), _direction);
		}

		public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
		{
			var position = new Point3D[2];
			position[0] 
				= base.StartPoint;
			position[1] 
				= this.EndPoint;
			return position;
		}

		protected override bool ComputeBoundingBox(TraversalParams data, out Point3D boxMin, out Point3D boxMax)
		{
			var position = new Point3D[2];
			position[0]
				= base.StartPoint;
			position[1]
				= this.EndPoint;
			// Passing only the two endpoints makes the box enclose exactly the drawn segment.
			return Entity.ComputeBoundingBox(data, position, out boxMin, out boxMax);
		}
		
		public override object Clone()
		{
			return new Xline(this);
		}

		public override string Dump()
		{
			var s = new StringBuilder(base.Dump());
			s.AppendLine(StringResolver.GetString(-328810810) + Direction.X);
			s.AppendLine(StringResolver.GetString(-328810767) + Direction.Y);
			s.AppendLine(StringResolver.GetString(-328810772) + Direction.Z);
			return s.ToString();
		}

	    public override EntitySurrogate ConvertToSurrogate()
	    {
	        return new XlineSurrogate(this);
	    }

		protected override void DrawDirection(DrawDirectionParams data)
		{
			// A zero direction has no arrow to show, so nothing is drawn.
			if (!Direction.IsZero)
				UtilityEx.DrawArrowOnView(data, Direction, this.EndPoint);
		}

        /// <summary>
        /// The entity adds nothing to the shadow pass.
        /// </summary>
        protected override void DrawForShadow(RenderParams data)
        {
            // Do nothing
        }

		protected override void Draw(DrawParams data)
		{
			// When the points coincide, a zero-length line would not show, so a point is drawn
			// instead, sized to the current line width.
			if (_coincidentPoints)
			{
				data.RenderContext.SetPointSize(data.RenderContext.CurrentLineWidth, true,false);
				data.RenderContext.DrawBufferedPoint(this.StartPoint);
			}
			else
				data.RenderContext.DrawBufferedLine(this.StartPoint, this.EndPoint);
		}

		public override void Regen(RegenParams data)
		{
			base.Regen(data);
			// Must run after base.Regen so it compares the current points, and before Draw, which
			// reads the result.
			_coincidentPoints = this.StartPoint == this.EndPoint;
		}

		public bool IsPoint
		{
			// Exact zero test on the squared length, with no tolerance.
			get { return this.Direction.LengthSquared == 0; }
		}
	}
}
