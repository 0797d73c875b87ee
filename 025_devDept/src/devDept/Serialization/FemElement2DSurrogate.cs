using devDept.Eyeshot.Fem;

namespace devDept.Serialization
{
	/// <summary>
	/// Common base for the plane element surrogates; it passes the element to the shared element
	/// surrogate and adds nothing of its own.
	/// </summary>
	public abstract class FemElement2DSurrogate : FemElementSurrogate
	{
		public FemElement2DSurrogate(Element2D element2D) : base(element2D) { }
	}
}
