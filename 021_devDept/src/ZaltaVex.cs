using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class SignalBatch
{
	private IList<double> values;

	public SignalBatch(int count, int channelCount, int quantization, IList<IList<int>> highParts, IList<IList<int>> lowParts, IList<IList<int>> quantizedParts, DualPointHolder range, IList<double> values)
	{
		this.values = values;
	}

	public IList<double> GetValues()
	{
		return values;
	}

	public static SignalBatch Read(EntitySnapshot s)
	{
		int quantization;
		IList<double> first;
		int i, j, k;
		ByteBuffer block = s.GetSource();
		int channelCount;
		IList<IList<int>> quantizedParts;
		DualPointHolder range;
		IList<IList<int>> mergedParts;
		IList<IList<int>> highParts, lowParts;
		int count = block.ReadCount();
		channelCount = block.ReadByteValue();
		quantization = block.ReadByteValue();
		highParts = new List<IList<int>>();
		lowParts = new List<IList<int>>();
		mergedParts = new List<IList<int>>();
		quantizedParts = new List<IList<int>>();
		range = null;
		IList<double> result = new List<double>();
		// A quantization of zero means raw high/low split values, a positive one means
		// range-scaled quantized values, and a negative one is rejected.
		if (quantization == 0)
		{
			for (i = 0; i < channelCount; i++)
			{
				IList<int> high = IndexReader.ReadMappedIndices(s, ElementKind2.Packed);
				IList<int> low = IndexReader.ReadMappedIndices(s, ElementKind2.Packed);
				IList<int> merged = new List<int>();
				for (j = 0; j < high.Count; j++)
				{
					// Each merged value keeps the low part in bits 0..22 and shifts the high part
					// up by 23 bits. The low value is assumed to fit in 23 bits, because a wider
					// one would overlap the high bits after the OR. Example: high 1, low 5 gives
					// 8388613.
					merged.Add(high[j] << 23 | low[j]);
				}
				highParts.Add(high);
				lowParts.Add(low);
				mergedParts.Add(merged);
			}
			// At least two channels are required. Only channels 0 and 1 go into the result; any
			// further channels are read only to keep the stream position correct.
			IList<int> firstParts = mergedParts[0];
			IList<int> secondParts = mergedParts[1];
			// The output interleaves channel 0 and channel 1 per sample (a0, b0, a1, b1 and so
			// on). The sample count comes from channel 0, so channel 1 must have at least as many
			// entries.
			for (k = 0; k < firstParts.Count; k++)
			{
				result.Add(DataConversion.ExtractDouble(firstParts[k]));
				result.Add(DataConversion.ExtractDouble(secondParts[k]));
			}
		}
		else if (quantization > 0)
		{
			// The range must be read before the channel arrays, because it comes first in the
			// stream.
			range = DualPointHolder.Read(s, channelCount);
			{
				int l = 0;
				while (l < channelCount)
				{
					quantizedParts.Add(IndexReader.ReadMasked16Indices(s, ElementKind2.Default));
					l += 1;
				}
			}
			first = DataConversion.DequantizeValues(quantizedParts[0], range.GetFirstPoint(), quantization);
			IList<double> second = DataConversion.DequantizeValues(quantizedParts[1], range.GetSecondPoint(), quantization);
			for (i = 0; i < first.Count; i++)
			{
				result.Add(first[i]);
				result.Add(second[i]);
			}
			// This trailing 32-bit word is consumed only to advance the buffer. Its value is
			// discarded, and the zero-quantization branch does not read it.
			block.ReadUInt32();
		}
		else
		{
			throw new System.ArgumentException("Wrong quantization factor " + quantization.ToString());
		}
		return new SignalBatch(count, channelCount, quantization, highParts, lowParts, quantizedParts, range, result);
	}
}

internal sealed class GroupNode2 : Element2
{
	internal Element2 Fallback;
	private List<int> childIds;
	private int fallbackId;
	private bool isPlane;
	internal List<Element2> Children;

	internal GroupNode2(int a, string b, string c, Hashtable d) : base(a, b, c, d)
	{
		childIds = null;
		fallbackId = -1;
		isPlane = false;
		Coordinates = new double[3];
		Coordinates[0] = -1d;
		Coordinates[1] = -1d;
		Coordinates[2] = -1d;
		ResolveState();
	}

	public bool CanExclude()
	{
		return isPlane;
	}

	internal override void ResolveState()
	{
		// Each call advances at most one state, so callers have to invoke this repeatedly until
		// IsResolved becomes true.
		IsResolved = false;
		string token;
		string text;
		int value;
		switch (State)
		{
			case ParseState.Pending:
				text = Definition;
				// This parses a definition shaped like "(#a,#b,...);" followed by the fallback
				// reference and the type token. It uses the first "(" and the first ");", so
				// nested parentheses before the list would break the slice.
				int start = text.IndexOf("(");
				int end = text.IndexOf(");");
				childIds = new List<int>();
				string list = text.Substring(start + 1, end - start - 1);
				token = string.Empty;
				value = -1;
				while (list.Length > 0)
				{
					ValueTextHelper.SplitTopLevelComma(ref list, ref token);
					token = token.Trim();
					// This drops the leading reference marker, such as '#'. A token that is empty
					// after trimming would throw here.
					token = token.Remove(0, 1);
					int id;
					// An id that does not parse is kept as -1, so the position of each child in
					// the list is preserved.
					if (int.TryParse(token, out value))
					{
						id = value;
					}
					else
					{
						id = -1;
					}
					childIds.Add(id);
				}
				// This cuts away everything up to and including the ')' of the list, which leaves
				// ";" and the rest of the text.
				text = text.Remove(0, end + 1);
				int separator = text.IndexOf(StringResolver.Lookup(966162395));
				text = text.Remove(0, separator + 1);
				text = text.Trim();
				ValueTextHelper.SplitTopLevelComma(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				if (int.TryParse(token, out value))
				{
					fallbackId = value;
				}
				else
				{
					fallbackId = -1;
				}
				ValueTextHelper.SplitTopLevelComma(ref text, ref token);
				token = token.Trim();
				if (token == "Plane")
				{
					isPlane = true;
				}
				else
				{
					isPlane = false;
				}
				// Parsing alone never resolves the node. A second call in the Parsed state is
				// needed to look up the referenced entities.
				IsResolved = false;
				State = ParseState.Parsed;
				break;
			case ParseState.Parsed:
				Children = new List<Element2>();
				for (int i = 0; i < childIds.Count; i++)
				{
					value = childIds[i];
					Element2 child = FindEntity(value, EntityTable);
					Children.Add(child);
				}
				Fallback = FindEntity(fallbackId, EntityTable);
				// The node advances to Resolved only when it has at least one child and the
				// fallback is found. Otherwise it stays Parsed and is retried on the next call.
				// Children that are not found are still added as null entries.
				if (Children.Count > 0 && Fallback != null)
				{
					IsResolved = true;
					State = ParseState.Resolved;
				}
				break;
			case ParseState.Resolved:
				IsResolved = true;
				break;
		}
	}
}

internal sealed class Binding : Element2
{
	internal ItemBinding Target;
	internal CoordinateFrame Source;
	private int targetId;
	private int sourceId;

	internal Binding(int a, string b, string c, Hashtable d) : base(a, b, c, d)
	{
		Target = null;
		Source = null;
		ResolveState();
	}

	internal override void ResolveState()
	{
		IsResolved = false;
		switch (State)
		{
			case ParseState.Pending:
				string text = Definition;
				// This strips every '(' by always removing the first character. That works only
				// while each '(' is leading, so a '(' in the middle would remove the wrong
				// characters.
				int i = text.IndexOf('(');
				while (i > -1)
				{
					text = text.Remove(0, 1);
					i = text.IndexOf('(');
				}
				i = text.IndexOf(')');
				while (i > -1)
				{
					text = text.Remove(i, 1);
					i = text.IndexOf(')');
				}
				string token = string.Empty;
				int value;
				ValueTextHelper.SplitTopLevelComma(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				if (int.TryParse(token, out value))
				{
					targetId = value;
				}
				else
				{
					targetId = -1;
				}
				ValueTextHelper.SplitTopLevelComma(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				if (int.TryParse(token, out value))
				{
					sourceId = value;
				}
				else
				{
					sourceId = -1;
				}
				IsResolved = false;
				State = ParseState.Parsed;
				break;
			// Unlike the other elements, this one never moves to Resolved, so IsResolved stays
			// false even when both lookups succeed. A lookup of the wrong type yields null through
			// "as".
			case ParseState.Parsed:
				Target = FindEntity(targetId, EntityTable) as ItemBinding;
				Source = FindEntity(sourceId, EntityTable) as CoordinateFrame;
				break;
			case ParseState.Resolved:
				IsResolved = true;
				break;
		}
	}
}

internal sealed class FlagTable : EntityBase
{
	public int[] Values;
	public bool[] Flags;

	public FlagTable(int[] a, bool[] b, string c) : base(@"OBJREF", false, c, System.Drawing.Color.Black)
	{
		Values = a;
		Flags = b;
		TypeId = 514;
		Signature = "―09A 䓉焜沞焞塘";
	}

	public FlagTable(int a, int b, int c, int d, bool e, bool f, int g) : base(a, b, c, d, e, f, g)
	{
	}

	public override void WriteTo(Dictionary<string, int> a)
	{
		base.WriteTo(a);
		int count = Values.Length;
		Write(count, ',');
		// The output is written as count,v0,f0,...,vn,fn; and the last pair ends with ';' instead
		// of ','. An empty Values array would index -1 and throw.
		for (int i = 0; i < count - 1; i++)
		{
			Write(Values[i], ',');
			Write(Flags[i], ',');
		}
		Write(Values[count - 1], ',');
		Write(Flags[count - 1], ';');
	}

	public override void Deserialize(string a, List<EntityBase> b)
	{
		string[] fields = EntityBase.SplitFields(a);
		int count = StringUtility.ParseCount(fields[1]);
		Values = new int[count];
		Flags = new bool[count];
		for (int i = 0; i < count; i++)
		{
			// Fields alternate value and flag after the count at index 1. For example, pair 2 sits
			// at fields 6 and 7.
			Values[i] = StringUtility.ParseCount(fields[2 + i * 2]);
			// Only an exact value of 1 is read as true.
			Flags[i] = StringUtility.ParseCount(fields[3 + i * 2]) == 1;
		}
	}
}

internal sealed class GroupWidget : EntityBase
{
	public int[] Indices;
	private EntityBase[] items;

	public GroupWidget(EntityBase[] a, bool b, string c, System.Drawing.Color d, bool e) : base(@"OBJREF", b, c, d)
	{
		items = a;
		TypeId = 102;
		Signature = "―09A 䓉焜沞焞塈";
	}

	public GroupWidget(int a, int b, int c, int d, bool e, bool f, int g) : base(a, b, c, d, e, f, g)
	{
	}

	public int[] GetIndices()
	{
		return Indices;
	}

	public override void Deserialize(string a, List<EntityBase> b)
	{
		string[] fields = a.TrimEnd(new char[] {';'}).Split(new char[] {','});
		int count = StringUtility.ParseCount(fields[1]);
		Indices = new int[count];
		for (int i = 0; i < count; i++)
		{
			Indices[i] = StringUtility.ParseCount(fields[2 + i]);
			AddReference(Indices[i], b);
		}
	}

	public override void WriteTo(Dictionary<string, int> a)
	{
		base.WriteTo(a);
		Write(items.Length, ',');
		// This writes items.Length as the count but iterates over Indices. The two match only
		// after Prepare has sized Indices from items.
		for (int i = 0; i < Indices.Length - 1; i++)
		{
			Write(Indices[i], ',');
		}
		Write(Indices[Indices.Length - 1], ';');
	}

	public override void Prepare(ref int a, string b)
	{
		base.Prepare(ref a, b);
		// Each child is prepared and then receives the next id. That id is recorded before
		// AssignId advances the counter, so Indices holds the ids the children are written under.
		Indices = new int[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			EntityBase item = items[i];
			item.Prepare(ref a, b);
			Indices[i] = a;
			item.AssignId(ref a);
			item.SetSuffix(";");
			Records.Add(item);
		}
	}
}

internal sealed class Bounds
{
	private double left;
	private double bottom;
	private double right;
	private double top;

	public Bounds(double a, double b, double c, double d)
	{
		left = a;
		bottom = b;
		right = c;
		top = d;
	}

	public double GetLeft()
	{
		return left;
	}

	public double GetBottom()
	{
		return bottom;
	}

	public double GetRight()
	{
		return right;
	}

	public double GetTop()
	{
		return top;
	}
}

internal sealed class AssemblyNameParser
{
	private string simpleName;
	private Version version;
	private string culture;
	private string publicKey;

	public AssemblyNameParser(string a)
	{
		CallerGuard.ThrowIfNull((object)a, "assemblyReference");
		int separator;
		string key;
		// A part without '=' is taken as the simple name. If several such parts appear, the last
		// one wins.
		foreach (string part in a.Split(','))
		{
			separator = part.IndexOf('=');
			if (separator == -1)
			{
				simpleName = part.Trim();
			}
			else
			{
				// Keys are compared case-insensitively, and any key other than version, culture or
				// publickeytoken throws NotSupportedException.
				key = part.Substring(0, separator).ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
				switch (key)
				{
					case "version":
						version = new Version(part.Substring(separator + 1).Trim());
						break;
					case "culture":
						culture = part.Substring(separator + 1).Trim();
						break;
					case "publickeytoken":
						publicKey = part.Substring(separator + 1).Trim();
						break;
					default:
						throw new System.NotSupportedException();
				}
			}
		}
	}

	public string GetSimpleName()
	{
		return simpleName;
	}

	public void SetSimpleName(string a)
	{
		simpleName = a;
	}

	public Version GetVersion()
	{
		return version;
	}

	public void SetVersion(Version a)
	{
		version = a;
	}

	public string GetCulture()
	{
		return culture;
	}

	public void SetCulture(string a)
	{
		culture = a;
	}

	public string GetPublicKey()
	{
		return publicKey;
	}

	public void SetPublicKey(string a)
	{
		publicKey = a;
	}

	public System.Reflection.AssemblyName ToAssemblyName()
	{
		System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName();
		assemblyName.Name = GetSimpleName();
		assemblyName.Version = GetVersion();
		// A culture of "neutral" is left unset, so the name stays culture-invariant.
		if (GetCulture() != null && GetCulture() != "neutral")
		{
			assemblyName.CultureInfo = new System.Globalization.CultureInfo(GetCulture());
		}
		if (GetPublicKey() != null)
		{
			// The token buffer is fixed at 8 bytes, which means 16 hex characters. A longer string
			// overruns the buffer, and an odd length fails in Substring.
			byte[] token = new byte[8];
			for (int i = 0; i < GetPublicKey().Length; i += 2)
			{
				byte value = (byte) System.Convert.ToInt32(GetPublicKey().Substring(i, 2), 16);
				token[i >> 1] = value;
			}
			assemblyName.SetPublicKeyToken(token);
		}
		return assemblyName;
	}

	public string Format()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		if (simpleName != null)
		{
			builder.Append(simpleName);
			// The qualifiers are written only when all three are present. In any other case the
			// result is just the simple name.
			if (version != (Version) null && culture != null && publicKey != null)
			{
				builder.Append(", ");
				if (version != (Version) null)
				{
					builder.Append("Version=");
					builder.Append(version.ToString());
				}
				builder.Append(", ");
				if (culture != null)
				{
					builder.Append("Culture=");
					builder.Append(culture);
				}
				builder.Append(", ");
				if (publicKey != null)
				{
					builder.Append("PublicKeyToken=");
					builder.Append(publicKey);
				}
			}
		}
		return builder.ToString();
	}
}

internal sealed class SampleNode : Element2
{
	private List<int> entryIds;
	private int linkId;
	internal Element2 Link;
	private bool isPlane;
	internal List<DimensionEntity> Entries;
	internal double[] weights;
	internal bool HasValues;
	internal string Label = string.Empty;

	internal SampleNode(int a, string b, string c, Hashtable d) : base(a, b, c, d)
	{
		entryIds = null;
		Entries = null;
		Link = null;
		linkId = -1;
		isPlane = false;
		weights = new double[] {-1, -1, -1};
		ResolveState();
	}

	public bool CheckResolved()
	{
		return isPlane;
	}

	internal override void ResolveState()
	{
		IsResolved = false;
		string a, b;
		int c, d, e, f, g;
		switch (State)
		{
			case ParseState.Pending:
				a = Definition;
				b = string.Empty;
				c = -1;
				ValueTextHelper.SplitTopLevelComma(ref a, ref b);
				b = b.Trim();
				// The first comma-separated field is the link reference. The entry list follows
				// it, and then ",Plane" or another type token.
				b = b.Remove(0, 1);
				if (int.TryParse(b, out c))
				{
					linkId = c;
				}
				else
				{
					linkId = -1;
				}
				e = a.IndexOf("(");
				f = a.IndexOf(");");
				entryIds = new List<int>();
				string list = a.Substring(e + 1, f - e - 1);
				while (list.Length > 0)
				{
					ValueTextHelper.SplitTopLevelComma(ref list, ref b);
					b = b.Trim();
					b = b.Remove(0, 1);
					if (int.TryParse(b, out c))
					{
						g = c;
					}
					else
					{
						g = -1;
					}
					entryIds.Add(g);
				}
				a = a.Remove(0, f + 1);
				// This drops the ',' that separates the list from the type token.
				a = a.Remove(0, 1);
				a = a.Trim();
				if (a == "Plane")
				{
					isPlane = true;
				}
				else
				{
					isPlane = false;
				}
				IsResolved = false;
				State = ParseState.Parsed;
				break;
			case ParseState.Parsed:
				Entries = new List<DimensionEntity>();
				for (d = 0; d < entryIds.Count; d++)
				{
					c = entryIds[d];
					DimensionEntity entry = FindEntity(c, EntityTable) as DimensionEntity;
					Entries.Add(entry);
				}
				Link = FindEntity(linkId, EntityTable);
				// Entries that are not found or have the wrong type stay as null in Entries and do
				// not block resolution.
				if (entryIds.Count > 0 && Link != null)
				{
					IsResolved = true;
					State = ParseState.Resolved;
				}
				break;
			case ParseState.Resolved:
				IsResolved = true;
				break;
		}
	}

	internal void SetValues(double[] a, string b)
	{
		HasValues = true;
		// The source array needs at least 3 elements. Values are copied into the existing weights
		// array rather than by keeping a reference to it.
		weights[0] = a[0];
		weights[1] = a[1];
		weights[2] = a[2];
		Label = b;
	}

	public void GetValues(ref double[] a, ref string b)
	{
		// The caller supplies an array of at least 3 elements, and it is filled in place.
		a[0] = weights[0];
		a[1] = weights[1];
		a[2] = weights[2];
		b = Label;
	}
}

internal sealed class DeactivationForm : ThemedUserControl
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private System.Windows.Forms.Timer progressTimer;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private DropShadowLabel processingLabel;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ProgressBar progressBar;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private SkinnedPanel errorPanel;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private DropShadowLabel errorLabel;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private IconBox errorIcon;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ActionButton reportButton;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ZaltaVex.Licensing.v5.DeactivationPhase deactivationPhase;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private BackgroundTask deactivationTask;

	public DeactivationForm(ProductLicense2 a) : base((LicenseItem) a)
	{
		if (a == null)
		{
			throw new System.ArgumentNullException("info");
		}
		InitializeComponent();
		// Marquee style can throw on systems that lack visual styles. When it does, a 500 ms timer
		// steps the bar manually in its place.
		try
		{
			progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
		}
		catch
		{
			progressTimer = new System.Windows.Forms.Timer();
			progressTimer.Interval = 500;
			progressTimer.Tick += new System.EventHandler(OnTimerTick);
		}
	}

	private void InitializeComponent()
	{
		this.processingLabel = new DropShadowLabel();
		this.progressBar = new System.Windows.Forms.ProgressBar();
		this.errorPanel = new SkinnedPanel();
		this.reportButton = new ActionButton();
		this.errorLabel = new DropShadowLabel();
		this.errorIcon = new IconBox();
		this.errorPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize) (this.errorIcon)).BeginInit();
		this.SuspendLayout();
		this.processingLabel.AutoSize = true;
		this.processingLabel.Location = new System.Drawing.Point(115, 133);
		this.processingLabel.Name = "label1";
		this.processingLabel.Size = new System.Drawing.Size(131, 15);
		this.processingLabel.TabIndex = 6;
		this.processingLabel.Text = "Processing, please wait...";
		this.processingLabel.ShadowStyle = TextShadowStyle.Soft;
		this.progressBar.Location = new System.Drawing.Point(113, 159);
		this.progressBar.Maximum = 10;
		this.progressBar.Name = "progressBar1";
		this.progressBar.Size = new System.Drawing.Size(465, 23);
		this.progressBar.TabIndex = 5;
		this.errorPanel.BackColor = System.Drawing.Color.Transparent;
		this.errorPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		this.errorPanel.Controls.Add(this.reportButton);
		this.errorPanel.Controls.Add(this.errorLabel);
		this.errorPanel.Controls.Add(this.errorIcon);
		this.errorPanel.Location = new System.Drawing.Point(98, 120);
		this.errorPanel.Name = "shapedPanel3";
		this.errorPanel.DrawBorder = true;
		this.errorPanel.Size = new System.Drawing.Size(488, 165);
		this.errorPanel.TabIndex = 9;
		this.errorPanel.Visible = false;
		this.reportButton.Location = new System.Drawing.Point(375, 122);
		this.reportButton.Name = "shapedButton2";
		this.reportButton.IsPrimary = false;
		this.reportButton.Size = new System.Drawing.Size(95, 26);
		this.reportButton.TabIndex = 5;
		this.reportButton.Text = "Copy to clipboard";
		this.reportButton.UseVisualStyleBackColor = false;
		this.reportButton.Visible = false;
		this.reportButton.Click += new System.EventHandler(this.OnReportClick);
		this.errorLabel.Location = new System.Drawing.Point(70, 15);
		this.errorLabel.Name = "shapedLabel1";
		this.errorLabel.Size = new System.Drawing.Size((int) (400f / ScaleHelper.ScalingLevel.Width), 78);
		this.errorLabel.TabIndex = 1;
		this.errorLabel.Text = "{error}";
		this.errorLabel.ColorKeys = new string[] {""};
		this.errorLabel.ShadowStyle = TextShadowStyle.Soft;
		this.errorIcon.BackColor = System.Drawing.Color.Transparent;
		this.errorIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		this.errorIcon.Location = new System.Drawing.Point(15, 15);
		this.errorIcon.Name = "error";
		this.errorIcon.ShowShadow = false;
		this.errorIcon.Size = new System.Drawing.Size(48, 48);
		this.errorIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
		this.errorIcon.TabIndex = 0;
		this.errorIcon.TabStop = false;
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.Controls.Add(this.errorPanel);
		this.Controls.Add(this.processingLabel);
		this.Controls.Add(this.progressBar);
		this.Name = "Status";
		this.errorPanel.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize) (this.errorIcon)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	protected internal override void OnLoadRequested(LicenseValidator2 a)
	{
		base.OnLoadRequested(a);
		this.errorIcon.Image = ImageResources.LoadImage04();
	}

	protected internal override void OnNotSupported()
	{
		if (!this.FooterShown)
		{
			return;
		}
		if (progressTimer != null)
		{
			progressTimer.Enabled = true;
		}
	}

	protected internal override void FocusDefaultButton(bool a)
	{
		base.FocusDefaultButton(a);
		if (!this.FooterShown || !a)
		{
			return;
		}
		// The model is expected to be a ProductLicense2. If it is not, the cast yields null and
		// the next line throws.
		ProductLicense2 license = GetModel() as ProductLicense2;
		if (!license.HasAnyLimit() || !license.GetIsActivated())
		{
			SetAction(ResultCode.Failure);
			return;
		}
		// Deactivation runs in two passes, a permission check and then a commit.
		// OnDeactivationCompleted chains the second pass from the first one's callback.
		lock (this)
		{
			deactivationPhase = ZaltaVex.Licensing.v5.DeactivationPhase.CheckPermission;
			deactivationTask = license.BeginDeactivate(Session.GetValidator(), true, ZaltaVex.Licensing.v5.DeactivationPhase.CheckPermission, new System.EventHandler(OnDeactivationCompleted));
		}
	}

	private void AddActivationCode(ProductLicense2 a)
	{
		System.Windows.Forms.Label label = null;
		foreach (object control in this.errorPanel.Controls)
		{
			// A label tagged with this license means the code is already shown, which keeps the
			// code from being added twice.
			if ((object) ((control as System.Windows.Forms.Control).Tag as LicenseItem) == (object) a)
			{
				return;
			}
		}
		int top = this.errorLabel.Bottom + 8;
		string code = Session.GetValidator().GenerateActivationCode(a);
		label = new System.Windows.Forms.Label();
		label.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular);
		label.ForeColor = GetThemeColor(System.Drawing.Color.Black, "ForeColor", new string[] {""});
		label.SetBounds(16, top, (int) (433f * ScaleHelper.ScalingLevel.Width), (int) (33f * ScaleHelper.ScalingLevel.Height));
		label.BackColor = System.Drawing.Color.Transparent;
		label.Text = code;
		label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		label.Tag = a;
		top = label.Bottom + 8;
		this.errorPanel.Controls.Add(label);
		// The panel grows to make room for the new code label.
		this.errorPanel.Height += 29;
	}

	private void OnDeactivationCompleted(object sender, System.EventArgs e)
	{
		BackgroundTask task = sender as BackgroundTask;
		// This callback runs on a background thread, so UI updates are marshalled through Invoke.
		if (task.WaitForResult() != ZaltaVex.Licensing.v5.ValidationResult.Valid)
		{
			this.Invoke(new System.Windows.Forms.MethodInvoker(this.ShowFailure));
			return;
		}
		// Only a successful permission check starts the commit. A successful commit falls through
		// to the success page.
		if (deactivationPhase == ZaltaVex.Licensing.v5.DeactivationPhase.CheckPermission)
		{
			deactivationPhase = ZaltaVex.Licensing.v5.DeactivationPhase.Commit;
			deactivationTask = ((ProductLicense2) GetModel()).BeginDeactivate(Session.GetValidator(), true, deactivationPhase, new System.EventHandler(OnDeactivationCompleted));
			return;
		}
		this.Invoke(new System.Windows.Forms.MethodInvoker(this.ShowSuccess));
	}

	private void OnTimerTick(object sender, System.EventArgs e)
	{
		this.progressBar.Increment(1);
		// This wraps to Minimum at Maximum (10) so the fallback progress keeps cycling.
		if (this.progressBar.Value >= this.progressBar.Maximum)
		{
			this.progressBar.Value = this.progressBar.Minimum;
		}
	}

	private void ShowFailure()
	{
		this.errorLabel.Text = Translator.Translate("licenseValidationFailedTx", new object[0]);
		this.errorIcon.Image = ImageResources.LoadImage03();
		// This centres the panel vertically, using its height scaled to the current DPI.
		this.errorPanel.Top = (this.Parent.Height - (int) (this.errorPanel.Height * ScaleHelper.ScalingLevel.Height)) / 2;
		this.reportButton.Top = this.errorPanel.Height - (int) (this.reportButton.Height * ScaleHelper.ScalingLevel.Height) - (int) (24f * ScaleHelper.ScalingLevel.Height);
		this.AddItems(ControlState.Default, new System.Windows.Forms.Control[] {this.errorPanel, this.progressBar, this.processingLabel, this.reportButton});
		this.ResetPage();
		this.CreateButton("okButton").Click += new System.EventHandler(this.OnFailureOkClick);
	}

	private void OnFailureOkClick(object sender, System.EventArgs e)
	{
		SetAction(ResultCode.Canceled);
	}

	private void ShowSuccess()
	{
		// The panel height is scaled once, before the code label is added, so the extra 29 pixels
		// stay unscaled.
		this.errorPanel.Height = (int) (this.errorPanel.Height * ScaleHelper.ScalingLevel.Height);
		this.errorPanel.Top = (this.Parent.Height - this.errorPanel.Height) / 2;
		this.AddActivationCode(GetModel() as ProductLicense2);
		this.AddItems(ControlState.Default, new System.Windows.Forms.Control[] {this.errorPanel, this.progressBar, this.processingLabel});
		this.ResetPage();
		System.Windows.Forms.Button okButton = this.CreateButton("okButton");
		okButton.Click += new System.EventHandler(this.OnOkClick);
		this.GetSession().AcceptButton = okButton;
		okButton.Select();
		this.CreateButton("copy").Click += new System.EventHandler(this.OnCopyClick);
	}

	private void OnCopyClick(object sender, System.EventArgs e)
	{
		try
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.AppendLine(Session.GetValidator().GenerateActivationCode(GetModel() as ProductLicense2));
			ClipboardHelper.SetData(System.Windows.Forms.DataFormats.Text, builder.ToString());
			this.ShowMessage("licenseInfoCopiedToClipboard", "copy", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
		}
		catch (System.Exception ex)
		{
			MessageDialog.ShowError(ex);
		}
	}

	private void OnOkClick(object sender, System.EventArgs e)
	{
		SetAction(ResultCode.Success);
	}

	private void OnReportClick(object sender, System.EventArgs e)
	{
		ResultArgs args = new ResultArgs(Session.GetValidator().GetActiveComponent(), Session.GetValidator(), Session.GetValidator().GetLastValidation());
		ContextRegistry.Notify(args);
		// The error report dialog opens only when no registered handler claimed the result.
		if (!args.IsHandled())
		{
			SwitchTo(new ErrorReportDialog(null, null, this.errorLabel.Text, new ActivationRequest(new ValidationRecord[] {Session.GetValidator().GetLastValidation()}), true), new ResultCallback(this.OnReportClosed));
			return;
		}
	}

	private void OnReportClosed(ResultCode a)
	{
		this.SetAction(ResultCode.Canceled);
	}
}

internal sealed class VersionedRecordHeader : RecordBase
{
	private VersionedHeader header;

	public VersionedRecordHeader(VersionedHeader a, short b, short c, short d, short e, short f, short g)
	{
		header = a;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int Key()
	{
		return header.GetVersion();
	}

	public static VersionedRecordHeader Read(EntitySnapshot a)
	{
		ByteBuffer buffer = a.GetSource();
		// Six 16-bit counts follow the header and are each cast to short. Values above 32767
		// become negative.
		return new VersionedRecordHeader(VersionedHeader.ReadHeader(a), (short) buffer.ReadUShortCount(), (short) buffer.ReadUShortCount(), (short) buffer.ReadUShortCount(), (short) buffer.ReadUShortCount(), (short) buffer.ReadUShortCount(), (short) buffer.ReadUShortCount());
	}
}
