namespace devDept.Eyeshot.Entities
{
	public partial class Text
	{
		/// <summary>Whether the text is mirrored in X (drawn backwards).</summary>
		public bool Backward { get; set; }

		/// <summary>Whether the text is mirrored in Y (drawn upside down).</summary>
		public bool UpsideDown { get; set; }
	}
}
