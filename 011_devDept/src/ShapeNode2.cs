using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

/// <summary>
/// Scene node that carries four colour-like component arrays plus two scalars read from a versioned
/// stream.
/// </summary>
internal sealed class ShapeNode2 : GraphNode
{
	private ShapeInfo shape;
	private int mode;
	private int flags;
	private float[] firstComponents;
	private float[] colorComponents;
	private float[] thirdComponents;
	private float[] fourthComponents;
	private float primaryValue;
	private float secondaryValue;

	public ShapeNode2(ShapeInfo shape, int mode, int flags, float[] firstComponents, float[] colorComponents, float[] thirdComponents, float[] fourthComponents, float primaryValue, float secondaryValue)
	{
		this.shape = shape;
		this.mode = mode;
		this.flags = flags;
		this.firstComponents = firstComponents;
		this.colorComponents = colorComponents;
		this.thirdComponents = thirdComponents;
		this.fourthComponents = fourthComponents;
		this.primaryValue = primaryValue;
		this.secondaryValue = secondaryValue;
	}

	public override int Count()
	{
		return shape.GetKind();
	}

	public override int[] GetShape()
	{
		return new int[0];
	}

	public override int[] GetStrides()
	{
		return new int[0];
	}

	public bool IsVisible()
	{
		return true;
	}

	public Color GetColor()
	{
		return ToColor(colorComponents);
	}

	/// <summary>
	/// Components are expected in 0..1 order red, green, blue, alpha; each is scaled by 255 and
	/// clamped, so 1.2 becomes 255 and -0.1 becomes 0. Arrays shorter than four elements throw.
	/// </summary>
	private static Color ToColor(float[] components)
	{
		int alpha = (int)(components[3] * 255f);
		int red = (int)(components[0] * 255f);
		int green = (int)(components[1] * 255f);
		int blue = (int)(components[2] * 255f);
		Utility.LimitRange(0, ref alpha, 255);
		Utility.LimitRange(0, ref red, 255);
		Utility.LimitRange(0, ref green, 255);
		Utility.LimitRange(0, ref blue, 255);
		return Color.FromArgb(alpha, red, green, blue);
	}

	/// <summary>
	/// Copies the component arrays so the clone and the original do not share buffers, then clones
	/// every child with the new node as its parent.
	/// </summary>
	public override GraphNode CloneWith(GraphNode parent)
	{
		ShapeNode2 clone = new ShapeNode2(shape.Copy(), mode, flags, Codec.Copy(firstComponents), Codec.Copy(colorComponents), Codec.Copy(thirdComponents), Codec.Copy(fourthComponents), primaryValue, secondaryValue);
		clone.SetDependencies(GetDependencies());
		clone.SetMappings(GetMappings());
		clone.SetParent(parent);
		foreach (GraphNode child in GetChildren())
		{
			clone.AddChild(child.CloneWith(clone));
		}
		return clone;
	}

	/// <summary>
	/// Field order here is the stream layout; reading any field out of order shifts every later
	/// value.
	/// </summary>
	public static ShapeNode2 Read(ParameterBlock source)
	{
		ByteBuffer buffer = source.GetSource();
		ShapeInfo shape = ShapeInfo.Read(source);
		int mode = -1;
		// Only streams with scale 9.5 or above carry a mode; older ones keep -1, which also means
		// no second scalar is read later.
		if (source.GetScale() >= 9.5)
		{
			mode = buffer.ReadAlignedShort();
			if (mode != 1 && mode != 2)
				throw new ArgumentException($"{StringResources.GetString(923153188)}{mode}{StringResources.GetString(923152572)}{shape.GetKind()}");
		}

		int flags = buffer.ReadAlignedUShort();
		bool hasFlags = (flags & 1) != 0;

		float[] firstComponents;
		// Older streams with bit 1 and bit 2 set store a single grey value instead of four floats;
		// it is widened to (v, v, v, 1).
		if (hasFlags && (flags & 2) != 0 && source.GetScale() < 9.5)
		{
			float value = buffer.ReadAlignedFloat();
			firstComponents = new float[] { value, value, value, 1f };
		}
		else
		{
			firstComponents = buffer.ReadFloat4();
		}

		// The colour block has no shortened form and is always read as four floats.
		float[] colorComponents = buffer.ReadFloat4();

		float[] thirdComponents;
		// Bit 8 governs the third block and bit 4 the fourth, so the bit order differs from the
		// field order.
		if (hasFlags && (flags & 8) != 0 && source.GetScale() < 9.5)
		{
			float value = buffer.ReadAlignedFloat();
			thirdComponents = new float[] { value, value, value, 1f };
		}
		else
		{
			thirdComponents = buffer.ReadFloat4();
		}

		float[] fourthComponents;
		if (hasFlags && (flags & 4) != 0 && source.GetScale() < 9.5)
		{
			float value = buffer.ReadAlignedFloat();
			fourthComponents = new float[] { value, value, value, 1f };
		}
		else
		{
			fourthComponents = buffer.ReadFloat4();
		}

		float primaryValue = buffer.ReadAlignedFloat();
		float secondaryValue = -1f;
		// A second scalar exists only in mode 2; otherwise it stays -1.
		if (mode == 2)
			secondaryValue = buffer.ReadAlignedFloat();

		return new ShapeNode2(shape, mode, flags, firstComponents, colorComponents, thirdComponents, fourthComponents, primaryValue, secondaryValue);
	}
}
