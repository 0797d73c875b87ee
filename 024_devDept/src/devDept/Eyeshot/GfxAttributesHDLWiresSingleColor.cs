using System.Drawing;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The attributes of the hidden-lines display that draws every wire in one color: faces keep
	/// their color and material, wires take <see cref="WireColor"/>.
	/// </summary>
	public class GfxAttributesHDLWiresSingleColor : Environment.GfxAttributesRendered
	{
		public GfxAttributesHDLWiresSingleColor(Color wireColor, Color defaultColor, LayerKeyedCollection layers) : base(defaultColor, layers)
		{
			WireColor = wireColor;
		}

		protected GfxAttributesHDLWiresSingleColor(GfxAttributesHDLWiresSingleColor other) : base(other)
		{
			WireColor = other.WireColor;
		}

		/// <summary>
		/// The color of all the wires.
		/// </summary>
		public Color WireColor;

		/// <summary>
		/// The wire color, as the workspace grays it out when <paramref name="forceGray"/>.
		/// </summary>
		internal Color GetWireColor(bool forceGray, IWorkspaceInternal workspace, Entity ent)
		{
			if (!forceGray)
				return WireColor;

			return workspace.ComputeNonCurrentEntityColor(ent, WireColor, false, false);
		}

		public override object Clone()
		{
			return new GfxAttributesHDLWiresSingleColor(this);
		}

		public override void Assign(Environment.GfxAttributes other)
		{
			base.Assign(other);

			WireColor = ((GfxAttributesHDLWiresSingleColor)other).WireColor;
		}
	}
}
