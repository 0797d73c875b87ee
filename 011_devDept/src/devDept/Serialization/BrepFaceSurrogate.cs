using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Brep.Face"/>: its surface, trimming loops, sense and color.
	/// </summary>
	public class BrepFaceSurrogate : Surrogate<Brep.Face>
	{
		public BrepFaceSurrogate(Brep.Face face) : base(face)
		{
		}

		public AnalyticSurf Surface { get; set; }

		public BrepLoopSurrogate[] LoopSurrogates { get; set; }

		public bool Sense { get; set; }

		public Color? Color { get; set; }

		/// <summary>
		/// The trimming loops, or null when the surrogate holds none.
		/// </summary>
		public Brep.Loop[] Loops => LoopSurrogates?.Select(l => (Brep.Loop)l).ToArray();

		internal Color? GetColor()
		{
			return Color;
		}

		protected override Brep.Face ConvertToObject()
		{
			return new Brep.Face(this);
		}

		protected override void CopyDataToObject(Brep.Face face)
		{
			face.Surface = Surface;
			face.Loops = Loops;
			face.Sense = Sense;
			face.Color = Color;
		}

		protected override void CopyDataFromObject(Brep.Face face)
		{
			Surface = face.Surface;
			LoopSurrogates = face.Loops?.Select(l => l.ConvertToSurrogate()).ToArray();
			Sense = face.Sense;
			Color = face.Color;
		}

		/// <summary>
		/// A null surrogate gives a null face.
		/// </summary>
		public static implicit operator Brep.Face(BrepFaceSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator BrepFaceSurrogate(Brep.Face source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}
}
