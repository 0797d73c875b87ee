using devDept.Eyeshot;
using devDept.Graphics;

namespace devDept.Geometry
{
	public partial class UtilityEx : Utility
	{
		internal delegate void ViewportDrawCallback(RenderContextBase renderContext, Viewport viewport);
	}
}
