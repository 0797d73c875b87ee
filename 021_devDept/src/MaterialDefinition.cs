/*
 * Holds one material's colour terms as float arrays (ambient, diffuse, specular, emission), plus
 * shininess, index of refraction and its source, as an indexed node that reports no child or
 * linked indices and takes its parent index from the source. Read decodes one record from a
 * snapshot buffer, checking its count and shininess range, and Clone rebuilds the material and its
 * children under a new parent.
 */
using System;
using System.Runtime.CompilerServices;
using devDept.Geometry;

internal sealed class MaterialDefinition : IndexedArrayBase
{
	private ModelSource source;
	/// <summary>
	/// Read stores the record's leading count here: 1 or 2, or -1 when the scale is below 9.5.
	/// </summary>
	private int blendType;
	/// <summary>
	/// Read stores the raw flag word here.
	/// </summary>
	private int illuminationType;
	private float[] ambient;
	private float[] diffuse;
	private float[] specular;
	private float[] emission;
	private float shininess;
	/// <summary>
	/// Stays -1 unless the record count is 2.
	/// </summary>
	private float indexOfRefraction;

	public MaterialDefinition(ModelSource source, int blendType, int illuminationType, float[] ambient, float[] diffuse, float[] specular, float[] emission, float shininess, float indexOfRefraction)
	{
		this.source = source;
		this.blendType = blendType;
		this.illuminationType = illuminationType;
		this.ambient = ambient;
		this.diffuse = diffuse;
		this.specular = specular;
		this.emission = emission;
		this.shininess = shininess;
		this.indexOfRefraction = indexOfRefraction;
	}

	[SpecialName]
	public override int GetParentIndex()
	{
		return this.source.GetParentIndex();
	}

	[SpecialName]
	public override int[] GetChildIndices()
	{
		return new int[0];
	}

	[SpecialName]
	public override int[] GetLinkedIndices()
	{
		return new int[0];
	}

	public bool IsVisible()
	{
		return true;
	}

	public System.Drawing.Color GetDiffuseColor()
	{
		return Utility.FloatArrayToColor(this.diffuse);
	}

	/// <summary>
	/// Each array passes through DataConversion.CloneArray, the overlay and shadow flags are
	/// copied, and every child is cloned with the new material as its parent.
	/// </summary>
	public override IndexedArrayBase Clone(IndexedArrayBase parent)
	{
		MaterialDefinition material = new MaterialDefinition(this.source.Clone(), this.blendType, this.illuminationType, DataConversion.CloneArray(this.ambient), DataConversion.CloneArray(this.diffuse), DataConversion.CloneArray(this.specular), DataConversion.CloneArray(this.emission), this.shininess, this.indexOfRefraction);
		material.SetDrawAsOverlay(base.GetDrawAsOverlay());
		material.SetCastShadows(base.GetCastShadows());
		material.SetParent(parent);
		foreach (IndexedArrayBase child in base.GetChildren())
		{
			material.AddChild(child.Clone(material));
		}
		return material;
	}

	public static MaterialDefinition Read(EntitySnapshot snapshot)
	{
		ByteBuffer buffer = snapshot.GetSource();
		ModelSource source = ModelSource.Read(snapshot);
		int num = -1;
		// From scale 9.5 on, a count precedes the data; only 1 or 2 are accepted and any other
		// value throws.
		if (snapshot.GetScale() >= 9.5)
		{
			num = buffer.ReadUShortCount();
			if (num != 1 && num != 2)
			{
				throw new ArgumentException(StringResolver.Lookup(966225575) + num.ToString());
			}
		}
		int num2 = buffer.ReadUShort();
		// Flag 1 enables compact colours, used only below scale 9.5: flag 2 marks ambient, 8
		// specular and 4 emission as one float expanded to grey with alpha 1, e.g. 0.3 becomes
		// {0.3, 0.3, 0.3, 1}.
		bool flag = (num2 & 1) != 0;
		float[] array = null;
		if (flag && (num2 & 2) != 0 && snapshot.GetScale() < 9.5)
		{
			float num3 = buffer.ReadFloat32();
			array = new float[]
			{
				num3,
				num3,
				num3,
				1f
			};
		}
		else
		{
			array = buffer.ReadVector4();
		}
		// Diffuse is always read as four floats.
		float[] array2 = buffer.ReadVector4();
		float[] array3 = null;
		if (flag && (num2 & 8) != 0 && snapshot.GetScale() < 9.5)
		{
			float num4 = buffer.ReadFloat32();
			array3 = new float[]
			{
				num4,
				num4,
				num4,
				1f
			};
		}
		else
		{
			array3 = buffer.ReadVector4();
		}
		float[] array4 = null;
		if (flag && (num2 & 4) != 0 && snapshot.GetScale() < 9.5)
		{
			float num5 = buffer.ReadFloat32();
			array4 = new float[]
			{
				num5,
				num5,
				num5,
				1f
			};
		}
		else
		{
			array4 = buffer.ReadVector4();
		}
		float num6 = buffer.ReadFloat32();
		// Shininess outside 1 to 128, such as 0.5 or 200, throws.
		if (num6 < 1f || num6 > 128f)
		{
			throw new ArgumentException(StringResolver.Lookup(966223967) + num6.ToString());
		}
		float num7 = -1f;
		// Index of refraction is present only in count-2 records.
		if (num == 2)
		{
			num7 = buffer.ReadFloat32();
		}
		return new MaterialDefinition(source, num, num2, array, array2, array3, array4, num6, num7);
	}
}
