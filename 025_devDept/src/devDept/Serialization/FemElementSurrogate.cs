using devDept.Eyeshot;
using devDept.Eyeshot.Fem;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a finite element: the indices of its nodes and its material. Each
	/// element kind has a subclass that builds the element from them.
	/// </summary>
	public abstract class FemElementSurrogate : Surrogate<Element>
	{
		protected FemElementSurrogate(Element element) : base(element)
		{
		}

		public int[] Connection { get; set; }

		public Material Material { get; set; }

		protected override void CopyDataToObject(Element element)
		{
			element.Connection = Connection;
			element.Material = Material;
		}

		protected override void CopyDataFromObject(Element element)
		{
			Connection = element.Connection;
			Material = element.Material;
		}

		/// <summary>
		/// A null surrogate gives a null element.
		/// </summary>
		public static implicit operator Element(FemElementSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator FemElementSurrogate(Element source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}
}
