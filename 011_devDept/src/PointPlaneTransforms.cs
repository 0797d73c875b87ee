/*
 * Extension methods that carry 2D and 3D points through a Plane's axes and deep-copy a few
 * settings objects. The 2D TransformBy overloads and the Vector33 overload build a Point3D, with
 * the given elevation as Z where there is one, and then call the Point3D overload. That overload
 * calls TransformByCSTransposed on each unit axis to get the rows of the transposed axis matrix.
 * The two methods map coordinates in opposite directions, and neither uses the plane's origin.
 * Every coordinate they produce passes through ReadDWG.cleanNaN. The DeepClone overloads copy
 * value members directly and recursively clone nested objects when those are present.
 */
using System;
using devDept.Geometry;
using devDept.Eyeshot.Translators;
using System.Drawing;
using System.Threading;

using devDept.Eyeshot.Entities;

internal static class PointPlaneTransforms
{
	public static Point3D TransformBy(this Vector33 p, Plane tmat)
	{
		return new Point3D(p.X, p.Y, p.Z).TransformBy(tmat);
	}
	public static Point3D TransformBy(this Point2D3 p, Plane tmat, double elevation)
	{
		return new Point3D(p.X, p.Y, elevation).TransformBy(tmat);
	}
	public static Point3D TransformBy(this Vector2d p, Plane tmat, double elevation)
	{
		return new Point3D(p.X, p.Y, elevation).TransformBy(tmat);
	}
	public static Point3D TransformBy(this Point2D p, Plane tmat, double elevation)
	{
		return new Point3D(p.X, p.Y, elevation).TransformBy(tmat);
	}
	public static Point3D TransformBy(this Point3D p, Plane tmat)
	{
		// X becomes (AxisX.X, AxisY.X, AxisZ.X), and Y and Z are built the same way. The dot
		// products below therefore equal p.X·AxisX + p.Y·AxisY + p.Z·AxisZ.
		Vector3D X = new Point3D(1, 0, 0).TransformByCSTransposed(tmat).AsVector;
		Vector3D Y = new Point3D(0, 1, 0).TransformByCSTransposed(tmat).AsVector;
		Vector3D Z = new Point3D(0, 0, 1).TransformByCSTransposed(tmat).AsVector;


		// Take AxisX = (0,1,0), AxisY = (-1,0,0), AxisZ = (0,0,1) and p = (2,3,0). X = (0,-1,0)
		// and Y = (1,0,0), giving the result (-3,2,0).
		double newX = p.X * X.X + p.Y * X.Y + p.Z * X.Z;
		double newY = p.X * Y.X + p.Y * Y.Y + p.Z * Y.Z;
		double newZ = p.X * Z.X + p.Y * Z.Y + p.Z * Z.Z;

		return new Point3D(devDept.Eyeshot.Translators.ReadDWG.cleanNaN(newX), devDept.Eyeshot.Translators.ReadDWG.cleanNaN(newY), devDept.Eyeshot.Translators.ReadDWG.cleanNaN(newZ));
	}
	
	

	public static Point3D TransformByCSTransposed(this Point3D p, Plane plane)
	{
		// Each coordinate is p's dot product with one plane axis. Applied to (-3,2,0) with the
		// axes from the example above, it gives (2,3,0) back, which reverses TransformBy when the
		// axes are orthonormal.
		double newX = p.X * plane.AxisX.X + p.Y * plane.AxisX.Y + p.Z * plane.AxisX.Z;
		double newY = p.X * plane.AxisY.X + p.Y * plane.AxisY.Y + p.Z * plane.AxisY.Z;
		double newZ = p.X * plane.AxisZ.X + p.Y * plane.AxisZ.Y + p.Z * plane.AxisZ.Z;
		return new Point3D(devDept.Eyeshot.Translators.ReadDWG.cleanNaN(newX), devDept.Eyeshot.Translators.ReadDWG.cleanNaN(newY), devDept.Eyeshot.Translators.ReadDWG.cleanNaN(newZ));
	}

	public static ConfigBlock4 DeepClone(this ConfigBlock4 o)
	{
		// o.Extension is dereferenced without a null check, so o must have a non-null Extension.
		// The clone gets a new ExtendedItem, but only Note is copied into it.
		var clone = new ConfigBlock4()
		{
			Extension = new ExtendedItem()
			{
				Note = o.Extension.Note

			},
			LeftBracket = o.LeftBracket,
			RightBracket = o.RightBracket,
			LeftParen = o.LeftParen,
			RightParen = o.RightParen,
			Comma = o.Comma,
			Colon = o.Colon,
			Semicolon = o.Semicolon,
			Dot = o.Dot,
			Dash = o.Dash,
			Plus = o.Plus,
			Star = o.Star,
			ColumnWidth = o.ColumnWidth,
			RowHeight = o.RowHeight,
			Separator = o.Separator,
			Terminator = o.Terminator,
			OffsetX = o.OffsetX,
			OffsetY = o.OffsetY,
			OffsetZ = o.OffsetZ,
			Escape = o.Escape,
			Quote = o.Quote,
			Margin = o.Margin,
			Spacing = o.Spacing,
			Indent = o.Indent,
			Tabs = o.Tabs,
			Repeat = o.Repeat,
			Gap = o.Gap,
			Border = o.Border,
			Inset = o.Inset,
			Outset = o.Outset,
			Scale = o.Scale,
			Rotation = o.Rotation,
			Pitch = o.Pitch,
			Yaw = o.Yaw,
			Roll = o.Roll,
			Fov = o.Fov,
			Near = o.Near,
			Far = o.Far,
			Aspect = o.Aspect,
			Gamma = o.Gamma,
			Exposure = o.Exposure,
			Samples = o.Samples
		};
		// Nested members are cloned through ?., so a null in o stays null in the clone. Plainly
		// assigned members keep the same object as o whenever they are reference types.
		clone.TitleStyle = o.TitleStyle?.DeepClone();
		clone.Mode = o.Mode;
		clone.Filter = o.Filter;
		clone.Opacity = o.Opacity;
		clone.Brightness = o.Brightness;
		clone.Contrast = o.Contrast;
		clone.Saturation = o.Saturation;
		clone.Hue = o.Hue;
		clone.Tint = o.Tint;
		clone.Speed = o.Speed;
		clone.Loop = o.Loop;
		clone.Title = o.Title;
		clone.Description = o.Description;
		clone.Author = o.Author;
		clone.Version = o.Version;
		clone.Revision = o.Revision;
		clone.Timeout = o.Timeout;
		clone.Retries = o.Retries;
		clone.Delay = o.Delay;
		clone.Interval = o.Interval;
		clone.BodyStyle = o.BodyStyle?.DeepClone();
		clone.CaptionStyle = o.CaptionStyle?.DeepClone();
		clone.FooterStyle = o.FooterStyle?.DeepClone();
		clone.Batch = o.Batch;
		clone.Threshold = o.Threshold;
		clone.Limit = o.Limit;
		clone.Quota = o.Quota;
		clone.Capacity = o.Capacity;
		clone.Window = o.Window;
		clone.Stride = o.Stride;
		clone.Depth = o.Depth;
		clone.Layer = o.Layer;
		clone.Channel = o.Channel;
		clone.Bias = o.Bias;
		clone.Prefix = o.Prefix;
		clone.Energy = o.Energy;
		clone.Suffix = o.Suffix;
		clone.Sign = o.Sign;
		clone.Offset = o.Offset;
		clone.Grade = o.Grade;
		clone.PrimaryRef = o.PrimaryRef?.DeepClone();
		clone.SecondaryRef = o.SecondaryRef?.DeepClone();
		clone.TertiaryRef = o.TertiaryRef?.DeepClone();
		clone.QuaternaryRef = o.QuaternaryRef?.DeepClone();
		clone.QuinaryRef = o.QuinaryRef?.DeepClone();
		clone.SenaryRef = o.SenaryRef?.DeepClone();
		clone.SeptenaryRef = o.SeptenaryRef?.DeepClone();
		clone.OctonaryRef = o.OctonaryRef?.DeepClone();
		// The clone and o do not share the nested objects that were cloned above.
		return clone;
	}

	public static TextStyle2 DeepClone(this TextStyle2 o)
	{
		var clone = new TextStyle2()
		{
			Size = o.Size,
			Leading = o.Leading,
			Tracking = o.Tracking,
			Color = o.Color,
			Kerning = o.Kerning,
			FontName = o.FontName,
			FontFamily = o.FontFamily

		};
		// Font is the only member cloned recursively. All the others are assigned directly.
		clone.Font = o.Font?.DeepClone();
		clone.Underline = o.Underline;
		clone.Strikethrough = o.Strikethrough;
		return clone;
	}

	public static Frame2 DeepClone(this Frame2 o)
	{
		var clone = new Frame2()
		{
			Stamp = o.Stamp
		};
		// Buffer is cloned when present, while Stamp and Ticks are copied as they stand.
		clone.Buffer = o.Buffer?.DeepClone();
		clone.Ticks = o.Ticks;
		return clone;
	}

	public static TaggedValue DeepClone(this TaggedValue o)
	{
		// All four members are assigned directly, so this clone makes no nested copies.
		var clone = new TaggedValue()
		{
			Marker = o.Marker,
			Tag = o.Tag,
			Shift = o.Shift,
			Stamp = o.Stamp
		};
		return clone;
	}

}
