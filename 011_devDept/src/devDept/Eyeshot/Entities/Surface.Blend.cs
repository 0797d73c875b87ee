namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>How a blend section joins its two support surfaces.</summary>
		public enum BlendMode
		{
			/// <summary>A circular arc tangent to both supports.</summary>
			Fillet,
			/// <summary>A straight segment between the two contact points.</summary>
			Chamfer
		}

		/// <summary>Which ends of a blend meet the faces around the blended edge's end vertices.</summary>
		public enum JoinBoundary
		{
			None,
			Start,
			End,
			Both
		}
	}
}
