using System.Linq;
using devDept.Eyeshot.Entities;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Brep.Loop"/>: its oriented edges and sense.
	/// </summary>
	public class BrepLoopSurrogate : Surrogate<Brep.Loop>
	{
		public BrepLoopSurrogate(Brep.Loop loop) : base(loop)
		{
		}

		public BrepOrientedEdgeSurrogate[] Segments { get; set; }

		public bool Sense { get; set; }

		protected override Brep.Loop ConvertToObject()
		{
			return new Brep.Loop((Segments ?? new BrepOrientedEdgeSurrogate[0]).Select(s => (Brep.OrientedEdge)s).ToArray(), Sense);
		}

		protected override void CopyDataToObject(Brep.Loop loop)
		{
			loop.Segments = (Segments ?? new BrepOrientedEdgeSurrogate[0]).Select(s => (Brep.OrientedEdge)s).ToArray();
			loop.Sense = Sense;
		}

		protected override void CopyDataFromObject(Brep.Loop loop)
		{
			Segments = loop.Segments?.Select(s => s.ConvertToSurrogate()).ToArray();
			Sense = loop.Sense;
		}

		/// <summary>
		/// A null surrogate gives a null loop.
		/// </summary>
		public static implicit operator Brep.Loop(BrepLoopSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator BrepLoopSurrogate(Brep.Loop source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}
}
