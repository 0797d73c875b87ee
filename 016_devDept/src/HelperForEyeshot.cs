/*
 * Holds string-valued settings as plain properties with no parsing or checks: a work plane's
 * origin and two axes, and a layer's lighting and visibility flags.
 */
using System;
using System.Drawing;
using devDept;
using ThemeColor = System.Windows.Media.Color;

internal sealed class WorkPlane
{
	private string origin, axisX, axisY;

	public string Origin { get { return origin; } set { origin = value; } }

	public string AxisX { get { return axisX; } set { axisX = value; } }

	public string AxisY { get { return axisY; } set { axisY = value; } }
}

#region classes for helper functions
/// <summary>
/// The constructor is protected, so only subclasses can be created, and all three values start as
/// null.
/// </summary>
internal abstract class LayerProperties
{
	private string lighting, visible, defaultVisible;

	protected LayerProperties()
	{
	}

	public string Lighting { get { return lighting; } set { lighting = value; } }

	public string Visible { get { return visible; } set { visible = value; } }

	public string DefaultVisible { get { return defaultVisible; } set { defaultVisible = value; } }
}
#endregion
