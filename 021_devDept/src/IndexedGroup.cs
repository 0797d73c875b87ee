/*
 * Parses a group record's text into integer indices, resolves those indices into component lists,
 * and then pushes a three-value reference and a name down to the signature nodes those lists point
 * at. IndexedGroup moves through its parse states one step per ResolveState call, so members exist
 * only after a second call. ApplyValues and AssignContext both walk Members and then each member's
 * indexes into the shared Entries table. The smaller types build elements from records or buffers:
 * GfxElement takes sequential ids from a static counter, and ShapeBinding reads its key and unit
 * value in a fixed order.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class IndexedGroup : Element2
{
	/// <summary>
	/// Stays null until ResolveState runs from the Initial state, so GetIndices returns null before
	/// that.
	/// </summary>
	private System.Collections.Generic.List<int> indices;
	internal System.Collections.Generic.List<ComponentListParser> Members;
	public IndexedGroup(int layerIndex, string linetypeName, string colorMethod, Hashtable layers) : base(layerIndex, linetypeName, colorMethod, layers)
	{
		this.indices = null;
		// If the state is Initial, this call only fills indices; a further ResolveState call is
		// needed to build Members.
		this.ResolveState();
	}
	public void CopyValues(ref double[] zAxis, ref string patternName)
	{
		// Without a reference, both outputs are left as they were; zAxis must hold at least three
		// elements.
		if (this.Reference != null)
		{
			zAxis[0] = this.Reference[0];
			zAxis[1] = this.Reference[1];
			zAxis[2] = this.Reference[2];
			patternName = this.ReferenceName;
		}
	}
	public System.Collections.Generic.List<int> GetIndices()
	{
		return this.indices;
	}
	/// <summary>
	/// Advances at most one state per call, Initial to Parsed to Resolved, so callers repeat the
	/// call until IsResolved is true.
	/// </summary>
	internal override void ResolveState()
	{
		this.IsResolved = false;
		switch (this.State)
		{
		case ParseState.Initial:
		{
			string data = this.Data;
			int startDataIndex = data.IndexOf(StringResolver.Lookup(966134208));
			int endDataIndex = data.IndexOf(StringResolver.Lookup(966134232));
			this.indices = new System.Collections.Generic.List<int>();
			string chainStr = data.Substring(startDataIndex + 1, endDataIndex - startDataIndex - 1);
			string refToken = string.Empty;
			int id = -1;
			while (chainStr.Length > 0)
			{
				ValueTextHelper.SplitTopLevelComma(ref chainStr, ref refToken);
				refToken = refToken.Trim();
				// Each token loses its first character before parsing, so " #7" trims to "#7" and
				// becomes 7. A token that does not parse stores -1, which keeps each index at its
				// token's position.
				refToken = refToken.Remove(0, 1);
				int c;
				if (int.TryParse(refToken, out c))
				{
					id = c;
				}
				else
				{
					id = -1;
				}
				this.indices.Add(id);
			}
			this.IsResolved = false;
			this.State = ParseState.Parsed;
			break;
		}
		case ParseState.Parsed:
		{
			this.Members = new System.Collections.Generic.List<ComponentListParser>();
			for (int k = 0; k < this.indices.Count; k++)
			{
				int id = this.indices[k];
				// The lookup result is added even when it is null or not a ComponentListParser,
				// and later loops skip such null members.
				ComponentListParser member = FindEntry(id, this.Entries) as ComponentListParser;
				this.Members.Add(member);
			}
			// With no indices, Members stays empty and the state remains Parsed, so the next call
			// rebuilds it and IsResolved stays false.
			if (this.Members.Count > 0)
			{
				this.IsResolved = true;
				this.State = ParseState.Resolved;
			}
			break;
		}
		case ParseState.Resolved:
			this.IsResolved = true;
			break;
		}
	}
	internal override void ApplyValues(double[] zAxis, string patternName)
	{
		this.HasReference = true;
		// A fresh array is made, so later writes to the caller's zAxis do not change this group's
		// reference.
		this.Reference = new double[3];
		this.Reference[0] = zAxis[0];
		this.Reference[1] = zAxis[1];
		this.Reference[2] = zAxis[2];
		this.ReferenceName = patternName;
		if (this.Members != null)
		{
			foreach (ComponentListParser member in this.Members)
			{
				if (member == null)
				{
					continue;
				}
				foreach (int id in member.GetIndexes())
				{
					Element2 element = this.Entries[id] as Element2;
					if (element != null)
					{
						SignatureNode signature = (element as SignatureNode);
						bool isPointer = false;
						// A signature whose three reference components are all other than -1 keeps
						// its own values. If any component is -1, it takes the group's reference
						// and name.
						if (signature != null && signature.Reference[0] != -1.0 && signature.Reference[1] != -1.0 && signature.Reference[2] != -1.0)
						{
							isPointer = true;
						}
						if (signature != null && !isPointer)
						{
							signature.ApplyValues(this.Reference, this.ReferenceName);
						}
					}
				}
			}
		}
	}
	internal void AssignContext(NodeGroup group)
	{
		if (this.Members != null)
		{
			foreach (ComponentListParser member in this.Members)
			{
				if (member == null)
				{
					continue;
				}
				foreach (int id in member.GetIndexes())
				{
					Element2 element = this.Entries[id] as Element2;
					if (element != null)
					{
						SignatureNode signature = (element as SignatureNode);
						if (signature != null)
						{
							// Every signature reached through the members gets the same group on
							// its ReturnNode, whatever its reference holds.
							signature.ReturnNode.Group = group;
						}
					}
				}
			}
		}
	}
}
internal sealed class FallbackEntity : Element2
{
	private string tempText;
	private string tempStyleName;
	private int tempMTextStateAttach;
	internal FallbackEntity(ConfigRecord r, Hashtable layers) : base(r.Index, r.Name, string.Empty, layers)
	{
		this.tempMTextStateAttach = -1;
		// A negative value read at position (0, 0) is clamped to 0.
		this.tempMTextStateAttach = (int)r.ReadNumber(0, 0);
		if (this.tempMTextStateAttach < 0)
		{
			this.tempMTextStateAttach = 0;
		}
	}
}
internal sealed partial class GfxElement : CoefficientSet
{
	private static int count;
	public bool IsEnabled;
	public GfxElement.ElementStyle Style;
	public int ColorIndex;
	public int LineTypeIndex;
	public int WidthIndex;
	public int PatternIndex;
	public System.Collections.Generic.List<double[]> Points;
	/// <summary>
	/// Post-increment hands out the counter's current value, so the first element gets id 0 and
	/// each later one the next integer.
	/// </summary>
	public GfxElement(double[] dev, GfxElement.ElementStyle cls, devDept.Eyeshot.Environment.GfxAttributesWire gfxAttr, BlockPathKey lay, int a, int b, int c, int d, int e, bool ptr = false) : this(dev, GfxElement.count++, cls, gfxAttr, lay, a, b, c, d, e, ptr)
	{
	}
	/// <summary>
	/// Copies the source's indices, style and related values, but takes a new id from the counter
	/// and always passes false for ptr.
	/// </summary>
	public GfxElement(GfxElement src, double[] pts) : this(pts, src.GetLayer(), src.Style, src.GetAttributes(), src.GetParent(), src.ColorIndex, src.LineTypeIndex, src.WidthIndex, src.PatternIndex, src.GetPriority(), false)
	{
	}
	public GfxElement(double[] dev, int id, GfxElement.ElementStyle cls, devDept.Eyeshot.Environment.GfxAttributesWire gfxAttr, BlockPathKey lay, int a, int b, int c, int d, int e, bool ptr) : base(dev, gfxAttr, id, lay, e, ptr)
	{
		this.ColorIndex = a;
		this.LineTypeIndex = b;
		this.WidthIndex = c;
		this.PatternIndex = d;
		this.Style = cls;
	}
	internal GfxElement(int a, int b)
	{
		this.WidthIndex = a;
		this.PatternIndex = b;
	}
	static GfxElement()
	{
	}
}
internal sealed class ShapeBinding
{
	private DeviceKey key;
	private UnitPreset unit;
	public ShapeBinding(DeviceKey key, int unitValue, int reserved)
	{
		this.key = key;
		this.unit = UnitPreset.FromNumericValue(unitValue);
	}
	public DeviceKey GetKey()
	{
		return this.key;
	}
	public UnitPreset GetUnit()
	{
		return this.unit;
	}
	public static ShapeBinding Create(EntitySnapshot snapshot)
	{
		ByteBuffer buffer = snapshot.GetSource();
		// Arguments are evaluated left to right, so the key is read first and then the two counts,
		// in that order.
		return new ShapeBinding(DeviceKey.Read(snapshot), buffer.ReadCount(), buffer.ReadCount());
	}
}
