using devDept.Eyeshot.Entities;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Brep.OrientedEdge"/>: the edge index and its sense.
	/// </summary>
	public class BrepOrientedEdgeSurrogate : Surrogate<Brep.OrientedEdge>
	{
		public BrepOrientedEdgeSurrogate(Brep.OrientedEdge orientedEdge) : base(orientedEdge)
		{
		}

		public int CurveIndex { get; set; }

		public bool Sense { get; set; }

		protected override Brep.OrientedEdge ConvertToObject()
		{
			return new Brep.OrientedEdge(CurveIndex, Sense);
		}

		/// <summary>
		/// An oriented edge is a value: the surrogate builds a new one in <see cref="ConvertToObject"/> instead.
		/// </summary>
		protected override void CopyDataToObject(Brep.OrientedEdge orientedEdge)
		{
		}

		protected override void CopyDataFromObject(Brep.OrientedEdge orientedEdge)
		{
			CurveIndex = orientedEdge.CurveIndex;
			Sense = orientedEdge.Sense;
		}

		public static implicit operator Brep.OrientedEdge(BrepOrientedEdgeSurrogate surrogate)
		{
			return surrogate.ConvertToObject();
		}

		public static implicit operator BrepOrientedEdgeSurrogate(Brep.OrientedEdge source)
		{
			return source.ConvertToSurrogate();
		}
	}
}
