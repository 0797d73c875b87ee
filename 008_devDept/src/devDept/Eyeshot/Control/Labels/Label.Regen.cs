using devDept.Graphics;

namespace devDept.Eyeshot.Control.Labels
{
	public abstract partial class Label
	{
		/// <summary>
		/// Builds what the label draws, at the given scale of its size (1 on screen; printing and
		/// thumbnails use others).
		/// </summary>
		public abstract void Regen(RenderContextBase context, float scale);
	}

	public partial class TextOnly
	{
		/// <summary>
		/// Builds the text image; a text label needs nothing from the render context.
		/// </summary>
		public override void Regen(RenderContextBase context, float scale)
		{
			BuildImage(scale);
		}
	}

	public partial class StackedLabel
	{
		/// <summary>
		/// A constraint label shows the image it was given; there is nothing to build.
		/// </summary>
		public override void Regen(RenderContextBase context, float scale)
		{
		}
	}
}
