using devDept.Eyeshot.Entities;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Brep.Edge"/>: its curve and the indices of its end vertices.
	/// </summary>
	public class BrepEdgeSurrogate : Surrogate<Brep.Edge>
	{
		public BrepEdgeSurrogate(Brep.Edge edge) : base(edge)
		{
		}

		public EntitySurrogate Curve { get; set; }

		public int StartPointIndex { get; set; }

		public int EndPointIndex { get; set; }

		internal ICurve GetCurve()
		{
			return (ICurve)(Entity)Curve;
		}

		protected override Brep.Edge ConvertToObject()
		{
			return new Brep.Edge(this);
		}

		protected override void CopyDataToObject(Brep.Edge edge)
		{
			edge.Curve = GetCurve();
			edge.StartPointIndex = StartPointIndex;
			edge.EndPointIndex = EndPointIndex;
		}

		protected override void CopyDataFromObject(Brep.Edge edge)
		{
			Curve = (Entity)edge.Curve;
			StartPointIndex = edge.StartPointIndex;
			EndPointIndex = edge.EndPointIndex;
		}

		/// <summary>
		/// A null surrogate gives a null edge.
		/// </summary>
		public static implicit operator Brep.Edge(BrepEdgeSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator BrepEdgeSurrogate(Brep.Edge source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}
}
