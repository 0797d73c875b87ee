/// <summary>
/// A mutable bag of display state: visibility, position, rotation, zoom, style, thickness, stroke,
/// opacity and lock. Get returns a new instance carrying the same values, so setting a field on the
/// copy leaves the original unchanged.
/// </summary>
internal sealed class DisplayOptions : IValueSource2<DisplayOptions>
{
	private bool visible;
	private double positionX;
	private double positionY;
	private double rotation;
	private Binding style;
	private double thickness;
	private PaintMode stroke;
	private double opacity;
	private bool isLocked;
	/// <summary>
	/// Zoom starts at 100, while every other field starts at its type default. A fresh instance is
	/// therefore invisible, unlocked, at the origin and at zero opacity.
	/// </summary>
	private double zoom = 100d;

	public DisplayOptions()
	{
	}

	public bool GetVisible()
	{
		return visible;
	}

	public void SetVisible(bool value)
	{
		visible = value;
	}

	public double GetPositionX()
	{
		return positionX;
	}

	public void SetPositionX(double value)
	{
		positionX = value;
	}

	public double GetPositionY()
	{
		return positionY;
	}

	public void SetPositionY(double value)
	{
		positionY = value;
	}

	public double GetZoom()
	{
		return zoom;
	}

	public void SetZoom(double value)
	{
		zoom = value;
	}

	public double GetRotation()
	{
		return rotation;
	}

	public void SetRotation(double value)
	{
		rotation = value;
	}

	public Binding GetStyle()
	{
		return style;
	}

	public void SetStyle(Binding value)
	{
		style = value;
	}

	public double GetThickness()
	{
		return thickness;
	}

	public void SetThickness(double value)
	{
		thickness = value;
	}

	public PaintMode GetStroke()
	{
		return stroke;
	}

	public void SetStroke(PaintMode value)
	{
		stroke = value;
	}

	public double GetOpacity()
	{
		return opacity;
	}

	public void SetOpacity(double value)
	{
		opacity = value;
	}

	public bool GetIsLocked()
	{
		return isLocked;
	}

	public void SetIsLocked(bool value)
	{
		isLocked = value;
	}

	/// <summary>
	/// Builds a new instance and copies all ten fields across through the getters and setters. The
	/// order doesn't matter, because each setter only stores its value. Any field added to the
	/// class must be added here too, or copies will drop it.
	/// </summary>
	public DisplayOptions Get()
	{
		var displayOptions = new DisplayOptions();
		displayOptions.SetVisible(GetVisible());
		displayOptions.SetPositionX(GetPositionX());
		displayOptions.SetStroke(GetStroke());
		displayOptions.SetOpacity(GetOpacity());
		displayOptions.SetRotation(GetRotation());
		displayOptions.SetPositionY(GetPositionY());
		displayOptions.SetStyle(GetStyle());
		displayOptions.SetThickness(GetThickness());
		displayOptions.SetZoom(GetZoom());
		displayOptions.SetIsLocked(GetIsLocked());
		return displayOptions;
	}
}
