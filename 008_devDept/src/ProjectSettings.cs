using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

/// <summary>
/// Drawing settings. Scale, spacing, offset and density default to 1, tolerance to 10.
/// </summary>
internal sealed class ProjectSettings : js<ProjectSettings>
{
	private acn transform = new acn();

	private decimal scale = decimal.One;

	private EntryGroup canvas;

	private LineCapStyle brush;

	private LineJoin2 stroke;

	private decimal tolerance = new decimal(10);

	private WeightSet gradient = WeightSet.tqr();

	private SignatureProvider format = (SignatureProvider)1;

	private bool visible;

	private decimal spacing = decimal.One;

	private decimal offset = decimal.One;

	private bool locked;

	private Catalog mode = Catalog.rng;

	private IDecimalCalculator effect;

	private IColorSource fill;

	private IColorSource outline;

	private bool hidden;

	private bool selected;

	private decimal opacity;

	private decimal density = decimal.One;

	private decimal rotation;

	public EntryGroup GetCanvas()
	{
		return canvas;
	}

	public void SetCanvas(EntryGroup value)
	{
		canvas = value;
	}

	public acn GetTransform()
	{
		return transform;
	}

	public void SetTransform(acn value)
	{
		transform = value;
	}

	public decimal GetScale()
	{
		return scale;
	}

	public void SetScale(decimal value)
	{
		scale = value;
	}

	public LineCapStyle GetBrush()
	{
		return brush;
	}

	public void SetBrush(LineCapStyle value)
	{
		brush = value;
	}

	public LineJoin2 GetStroke()
	{
		return stroke;
	}

	public void SetStroke(LineJoin2 value)
	{
		stroke = value;
	}

	public decimal GetTolerance()
	{
		return tolerance;
	}

	public void SetTolerance(decimal value)
	{
		tolerance = value;
	}

	public WeightSet GetGradient()
	{
		return gradient;
	}

	public void SetGradient(WeightSet value)
	{
		gradient = value;
	}

	public SignatureProvider GetFormat()
	{
		return format;
	}

	public void SetFormat(SignatureProvider value)
	{
		format = value;
	}

	public bool GetVisible()
	{
		return visible;
	}

	public void SetVisible(bool value)
	{
		visible = value;
	}

	public decimal GetSpacing()
	{
		return spacing;
	}

	public void SetSpacing(decimal value)
	{
		spacing = value;
	}

	public decimal GetOffset()
	{
		return offset;
	}

	public void SetOffset(decimal value)
	{
		offset = value;
	}

	public bool GetLocked()
	{
		return locked;
	}

	public void SetLocked(bool value)
	{
		locked = value;
	}

	public Catalog GetMode()
	{
		return mode;
	}

	public void SetMode(Catalog value)
	{
		mode = value;
	}

	public IDecimalCalculator GetEffect()
	{
		return effect;
	}

	public void SetEffect(IDecimalCalculator value)
	{
		effect = value;
	}

	public IColorSource GetFill()
	{
		return fill;
	}

	public void SetFill(IColorSource value)
	{
		fill = value;
	}

	public IColorSource GetOutline()
	{
		return outline;
	}

	public void SetOutline(IColorSource value)
	{
		outline = value;
	}

	public bool GetHidden()
	{
		return hidden;
	}

	public void SetHidden(bool value)
	{
		hidden = value;
	}

	public bool GetSelected()
	{
		return selected;
	}

	public void SetSelected(bool value)
	{
		selected = value;
	}

	public decimal GetOpacity()
	{
		return opacity;
	}

	public void SetOpacity(decimal value)
	{
		opacity = value;
	}

	public decimal GetDensity()
	{
		return density;
	}

	public void SetDensity(decimal value)
	{
		density = value;
	}

	public decimal GetRotation()
	{
		return rotation;
	}

	public void SetRotation(decimal value)
	{
		rotation = value;
	}

	/// <summary>
	/// Transform and effect are copied through their own copy method when present. Canvas, fill,
	/// outline and the other reference values are shared with the original.
	/// </summary>
	public ProjectSettings Clone()
	{
		ProjectSettings obj = new ProjectSettings();
		obj.SetTransform(GetTransform()?.__n25d22016bdc69d52ca9b99e0());
		obj.SetFormat(GetFormat());
		obj.SetGradient(GetGradient());
		obj.SetMode(GetMode());
		obj.SetScale(GetScale());
		obj.SetStroke(GetStroke());
		obj.SetHidden(GetHidden());
		obj.SetBrush(GetBrush());
		obj.SetTolerance(GetTolerance());
		obj.SetDensity(GetDensity());
		obj.SetSpacing(GetSpacing());
		obj.SetOffset(GetOffset());
		obj.SetLocked(GetLocked());
		obj.SetSelected(GetSelected());
		obj.SetOpacity(GetOpacity());
		obj.SetRotation(GetRotation());
		obj.SetVisible(GetVisible());
		obj.SetFill(GetFill());
		obj.SetOutline(GetOutline());
		obj.SetCanvas(GetCanvas());
		obj.SetEffect(GetEffect()?.__n25d22016bdc69d52ca9b99e0());
		return obj;
	}
}
