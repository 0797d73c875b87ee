namespace devDept.Eyeshot
{
	/// <summary>
	/// Defines where zooming is centered.
	/// </summary>
	public enum zoomStyleType
	{
		/// <summary>
		/// 
		/// </summary>
		Centered = 0,

		/// <summary>
		/// 
		/// </summary>
		AtCursorLocation = 1
	}
}
