using System.Runtime.InteropServices;

namespace MIConvexHull
{
	/// <summary>
	/// Refers to the type of translation (if any) that is applied to the point set before calculation.
	/// </summary>
	[ComVisible(true)]
	public enum PointTranslationType
	{
		/// <summary>
		/// No translation.
		/// </summary>
		None,
		/// <summary>
		/// Translate data to an internal domain and translate back to the original domain afterwards.
		/// </summary>
		TranslateInternal
	}
}
