using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Security.Permissions;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Versioning;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Forms.Design;
using devDept.Geometry;
using devDept.Graphics;
using System.Xml.Linq;
using devDept.Graphics.Shaders;

[Serializable()]
internal class BackgroundPanel : Panel
{
#region Private

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private bool useFormBackground = false;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private bool transparent = false;


#endregion

	public BackgroundPanel()
			: base()
	{
		// Double buffering with all painting in WM_PAINT stops flicker when the parent's
		// background is redrawn here.
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		// Layout None keeps the image unscaled at the origin, which the pixel offsets in
		// OnPaintBackground rely on.
		this.BackgroundImageLayout = ImageLayout.None;
	}

	[DefaultValue(false)]
	[Category("Appearance")]
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public bool UseFormBackground {
		get {
			return useFormBackground;
		}
		set {
			useFormBackground = value;
			Invalidate();
		}
	}

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	[DefaultValue(false)]
	public bool Transparent {
		get {
			return transparent;
		}
		set {
			transparent = value;
			// Invalidate(true) also repaints child controls, since they may draw through this
			// panel.
			Invalidate(true);
		}
	}

	protected override void OnCreateControl()
	{
		base.OnCreateControl();
		// Environment.Version.Major is below 2 only on .NET 1.x runtimes, so on current runtimes
		// this branch never runs and transparency is handled in OnPaintBackground.
		if (transparent && Environment.Version.Major < 2) {
			// Avoid drawing background twice (as it happens in .NET 1.x)
			this.BackColor = Color.Transparent;
			// Cleared so OnPaintBackground does not repaint the parent on top of the transparent
			// BackColor.
			transparent = false;
		}
	}

	protected override void OnPaintBackground(PaintEventArgs a)
	{
		// Form background mode wins over Transparent when both are set and an image exists; with
		// no image it falls through to the transparency path.
		if ((this.BackgroundImage != null) && useFormBackground) {
			int x = this.Left;
			int y = this.Top;
			var container = this.Parent;
			// Find parent Form.
			while ((container != null) && !(container is Form)) {
				// Each intermediate container adds its offset relative to its own parent, e.g.
				// panel at (10,5) inside a group at (20,30) reads from (30,35) of the image.
				x += container.Left;
				y += container.Top;
				container = container.Parent;
			}

			// Source rectangle is this panel's offset within the form, so the shared form image
			// lines up across nested panels. The offset sums Left/Top of each container up to the
			// form; the form's own position is not added.
			a.Graphics.DrawImage(this.BackgroundImage, 0, 0, new Rectangle(x, y, this.Width, this.Height), GraphicsUnit.Pixel);
		}
		else if (transparent) {
			if (this.Parent is BackgroundPanel) {
				((BackgroundPanel)this.Parent).PaintBackgroundFor(a, this);
			}
			else if (this.Parent is ThemedUserControl) {
				var gs = a.Graphics.Save();
				// Shift by this panel's position so the parent's content, drawn in parent
				// coordinates, lands under this panel's client origin.
				a.Graphics.TranslateTransform(-this.Left, -this.Top);
				((ThemedUserControl)this.Parent).PaintContent(a);
				// Restore the saved state so the translation does not leak into this panel's own
				// OnPaint.
				a.Graphics.Restore(gs);
			}
			else {
				base.OnPaintBackground(a);
			}
		}
		else {
			base.OnPaintBackground(a);
		}
	}

	/// <summary>
	/// Draws this panel's background and content into another child's graphics, offset by that
	/// child's position, so a transparent child shows what lies beneath it. Callers pass a direct
	/// child; the offset uses only b.Left/b.Top.
	/// </summary>
	public void PaintBackgroundFor(PaintEventArgs a, Control b)
	{
		var gs = a.Graphics.Save();
		a.Graphics.TranslateTransform(-b.Left, -b.Top);
		// Background first, then content, matching normal paint order; swapping them would cover
		// the content.
		OnPaintBackground(a);
		OnPaint(a);
		a.Graphics.Restore(gs);
	}
}

[Serializable()]
internal sealed class FeatureList : EntryListBase
{

#region Private

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private bool checkNames;


#endregion

	public FeatureList(): base()
	{
		SetCheckNames(true);
	}

	public static readonly string[] DefaultNames = new string[] {
		StringResolver.Lookup(966178279),
		StringResolver.Lookup(966178290)
	};

	/// <summary>
	/// DefaultNames is a subset of this list, sharing the same lookups.
	/// </summary>
	public static readonly string[] AllNames = new string[] {
		StringResolver.Lookup(966178279),
		StringResolver.Lookup(966145041),
		StringResolver.Lookup(966155273),
		StringResolver.Lookup(966178290),
		StringResolver.Lookup(966173061),
		StringResolver.Lookup(966178254)
	};


	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public new string this[int a] {
		get {
			return GetInnerList()[a] as string;
		}
		set {
			GetInnerList()[a] = value;
		}
	}

	public bool GetCheckNames()
	{
		return checkNames;
	}

	public void SetCheckNames(bool a)
	{
		checkNames = a;
	}

	/// <summary>
	/// Every add goes through here, so name checking applies to Add, Insert and the AddRange paths
	/// alike while GetCheckNames is true.
	/// </summary>
	protected override void OnItemAdding(CollectionChangeEventArgs a)
	{
		var v = a.GetElement() as string;
		if (GetCheckNames()) {
			ClipboardHelper.Check(v, true);
		}
		base.OnItemAdding(a);
	}

	public int Add(string a)
	{
		return GetInnerList().Add(a);
	}

	public void AddRange(string[] a)
	{
		if (a == null) {
			return;
		}
		foreach (var v in a) {
			Add(v);
		}
	}

	/// <summary>
	/// Empty or whitespace-only segments are skipped, but kept segments are added untrimmed; "a| b"
	/// adds "a" and " b". Parse trims instead.
	/// </summary>
	public void AddDelimited(string a)
	{
		if (a == null || a.Length == 0) {
			return;
		}
		var vs = a.Split('|');
		foreach (var v in vs) {
			if (v.Trim().Length > 0) {
				Add(v);
			}
		}
	}

	public void AddRange(FeatureList a)
	{
		if (a == null) {
			return;
		}
		foreach (string v in a) {
			Add(v);
		}
	}

	public void Insert(int a, string b)
	{
		GetInnerList().Insert(a, b);
	}

	public void Remove(string a)
	{
		GetInnerList().Remove(a);
	}

	public void CopyTo(string[] a, int b)
	{
		GetInnerList().CopyTo(a, b);
	}

	public int IndexOf(string a)
	{
		return GetInnerList().IndexOf(a);
	}

	public bool Contains(string a)
	{
		return GetInnerList().Contains(a);
	}

	/// <summary>
	/// Returns null, not an empty string, for an empty list; Parse likewise returns null for null,
	/// empty or all-blank input, so the round trip is null-to-null.
	/// </summary>
	public string ToDelimitedString()
	{
		if (this.Count == 0) {
			return null;
		}
		StringBuilder a = new StringBuilder();
		foreach (string v in this) {
			if (a.Length > 0) {
				a.Append('|');
			}
			a.Append(v);
		}
		return a.ToString();
	}

	public static FeatureList Parse(string a)
	{
		if (a == null || a.Length == 0) {
			return null;
		}
		var vs = a.Split('|');
		FeatureList vc = new FeatureList();
		foreach (var v in vs) {
			var xs = v.Trim();
			// The check runs on every trimmed segment, including blank ones, before the blank ones
			// are dropped, and regardless of the new list's GetCheckNames setting.
			ClipboardHelper.Check(xs, true);
			if (xs.Length > 0) {
				vc.Add(xs);
			}
		}
		// A string such as "| |" yields no entries and so gives null rather than an empty list.
		if (vc.Count == 0) {
			return null;
		}
		else {
			return vc;
		}
	}

	/// <summary>
	/// May return null for an empty list, unlike the usual ToString contract.
	/// </summary>
	public override string ToString()
	{
		return ToDelimitedString();
	}
}

[Serializable()]
internal sealed class EntryList : EntryListBase
{

	public EntryList(): base()
	{
	}

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public new EntryItem this[int a] {
		get {
			return GetInnerList()[a] as EntryItem;
		}
		set {
			GetInnerList()[a] = value;
		}
	}

	/// <summary>
	/// Lookup parses the key to a number and returns the first entry with that number, or null if
	/// none; a linear scan, so duplicates after the first are unreachable this way.
	/// </summary>
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public EntryItem this[string a] {
		get {
			var vi = CompatibilityHelper.ParseDigits(a);
			foreach (EntryItem p in this) {
				if (p.GetNumber() == vi) {
					return p;
				}
			}
			return null;
		}
	}

	public int Add(EntryItem a)
	{
		return GetInnerList().Add(a);
	}

	public void AddRange(EntryItem[] a)
	{
		if (a == null) {
			return;
		}
		foreach (var p in a) {
			Add(p);
		}
	}

	public void AddRange(EntryList a)
	{
		if (a == null) {
			return;
		}
		foreach (EntryItem p in a) {
			Add(p);
		}
	}

	public void Insert(int a, EntryItem b)
	{
		GetInnerList().Insert(a, b);
	}

	public void Remove(EntryItem a)
	{
		GetInnerList().Remove(a);
	}

	public void CopyTo(EntryItem[] a, int b)
	{
		GetInnerList().CopyTo(a, b);
	}

	public int IndexOf(EntryItem a)
	{
		return GetInnerList().IndexOf(a);
	}

	public bool Contains(EntryItem a)
	{
		return GetInnerList().Contains(a);
	}
}

internal interface IBlockCipher
{
	string GetAlgorithmName();
	void Init(bool p0, ICipherParameters p1);
	int GetBlockSize();
	bool IsPartialBlockOkay();
	int ProcessBlock(byte[] p0, int p1, byte[] p2, int p3);
	void Reset();
}

internal interface ResultEnumerator<T0>: ICloseable, IEnumeratorBase
{
	[System.Runtime.CompilerServices.SpecialName]
	T0 GetCurrent();
}

internal interface ByteCollection: IDisposable
{
	int Count();
	void Get(int p0, out byte p1);
	void Set(int p0, ref byte p1);
	void Clear();
	ByteCollection CreateEmpty();
}


internal struct Handle
{
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public int Value1;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public int Value2;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public int Value3;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public int Value4;
}

internal interface IBufferedCipher
{
	string GetAlgorithmName();
	void Init(bool p0, ICipherParameters p1);
	int GetBlockSize();
	int GetOutputSize(int p0);
	int GetUpdateOutputSize(int p0);
	byte[] ProcessBytes(byte[] p0);
	byte[] ProcessBytes(byte[] p0, int p1, int p2);
	int ProcessBytes(byte[] p0, byte[] p1, int p2);
	int ProcessBytes(byte[] p0, int p1, int p2, byte[] p3, int p4);
	byte[] DoFinal();
	byte[] DoFinal(byte[] p0);
	byte[] DoFinal(byte[] p0, int p1, int p2);
	int DoFinal(byte[] p0, int p1);
	int DoFinal(byte[] p0, byte[] p1, int p2);
	int DoFinal(byte[] p0, int p1, int p2, byte[] p3, int p4);
	void Reset();
}

internal interface IEnumerableSource
{
	IEnumeratorBase GetEnumeratorSource();
}

internal interface ICloseable
{
	void Close();
}

internal interface SerialNode
{
	int GetRecordCount();
	byte[] GetPayload();
	long GetTimestamp();
}

internal interface IBlockDecoder
{
	int GetInputSize();
	int GetOutputSize();
	int DecodeBlock(byte[] p0, int p1, int p2, byte[] p3, int p4, RandomNumberGenerator p5);
}

internal interface IEnumeratorBase
{
	bool MoveNext();
	object GetCurrent();
	void Reset();
}

internal interface IPadding
{
	void Reset();
	string GetAlgorithmName();
	int Pad(byte[] p0, int p1);
	int Unpad(byte[] p0);
}

internal interface ILicenseHost
{
	string Name();
	void SetName(string p0);
	bool IsEnabled();
	void SetEnabled(bool p0);
	ThemedUserControl CreateAction(string p0, LicenseValidator2 p1);
}

internal interface ILicenseAttributeHost: ILicenseHost
{
	LicenseRequest Attributes();
}

#region delegate

internal delegate bool LicenseHostCheck(ILicenseHost p0, LicenseValidator2 p1, bool p2);

#endregion

internal struct PolygonHits
{
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public IList<int> Indices;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public devDept.Eyeshot.SilhoPolygonData Polygon;
}

#region delegate

internal delegate bool DocumentItemCheck(DocumentItem p0, LicenseValidator2 p1);

#endregion

internal interface FlagHolder: ILicensable, ILicense
{
	bool get_IsReady();
	DocumentItem get_Document();
	bool get_IsEnabled();
	void set_IsEnabled(bool p0);
	bool get_IsExpiring();
	void set_IsExpiring(bool p0);
	string get_LicenseKey();
	void set_LicenseKey(string p0);
	ZaltaVex.Licensing.v5.CodeAlgorithm get_Algorithm();
	void set_Algorithm(ZaltaVex.Licensing.v5.CodeAlgorithm p0);
	bool get_IsOffline();
	void set_IsOffline(bool p0);
	bool get_IsTrial();
	void set_IsTrial(bool p0);
	int get_Step();
	void set_Step(int p0);
	int get_Counter();
	void set_Counter(int p0);
	int get_Remaining();
	int get_Limit();
	bool TryLoadCounter(LicenseValidator2 p0, string p1, int p2);
	bool TryActivate(LicenseValidator2 p0, string p1);
	ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator2 p0, bool p1);
	BackgroundTask BeginValidate(LicenseValidator2 p0, bool p1, System.EventHandler p2);
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	void LoadState(LicenseRequest p0, int p1);
	string GetMessage(LicenseValidator2 p0);
	void GetCounts(LicenseValidator2 p0, out int p1, out int p2, out int p3);
	int ComputeFallback();
}

internal interface ResourceResolverBase
{
	bool IsCacheable();
	string GetName();
	bool CanResolve(Uri p0);
}

internal interface IFieldControl: IDisposable, IComponent
{
	bool CanHandle(string p0);
	void Read(string p0, LicenseRequest p1);
	void Write(string p0, LicenseRequest p1);
}

internal interface IBoundedCurve
{
	void GetBb(out Point3D p0, out Point3D p1);
	Point3D[] GetPointsForBb();
}

internal enum ResultCode
{
	Unknown = 0,
	Success = 1,
	Failure = 2,
	Incomplete = 3,
	NotShown = 4,
	Retry = 5,
	Closed = 6,
	/// <summary>
	/// A flag value kept far above the plain codes so it can be OR-ed onto one of them.
	/// </summary>
	DontReshowPanel = 0x80000,
}

#region delegate

internal delegate void ChangeHandler2(object p0, ChangeArgs p1);

#endregion

internal interface IFreezable
{
	void AddChangeHandler(ChangeHandler2 p0);
	void RemoveChangeHandler(ChangeHandler2 p0);
	void Lock();
}

internal enum OsFamily
{
	NotSet = 0,
	Windows32s = 0x30,
	Windows9x = 0x40,
	WindowsNT = 0x41,
	Windows2000 = 0x50,
	WindowsXP = 0x51,
	Windows2003 = 0x52,
	WindowsVista = 0x60,
	Windows2008 = 0x61,
	Windows7 = 0x70,
	Windows8 = 0x80,
	Windows2012 = 0x81,
	/// <summary>
	/// Numbers group by family in the high digits; WindowsCE sits below the desktop versions, so
	/// ordering comparisons on these values need care.
	/// </summary>
	WindowsCE = 0x10,
	Windows10 = 0x100,
	Windows2016 = 0x101,
	Unknown = 0x1000,
}

#region COM

[ComImport()]
[Guid("4f62c8da-9c53-4b22-93df-927a862bbb03")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IPointerEvents: IDisposable
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	void PointerMoved([In] float p0, [In] float p1);

	[MethodImpl(MethodImplOptions.InternalCall)]
	void CubicCurveTo([In] float p0, [In] float p1, [In] float p2, [In] float p3, [In] float p4, [In] float p5, [In] float p6, [In] float p7, [In] float p8, [In] float p9, [In] float p10, [In] float p11);

	[MethodImpl(MethodImplOptions.InternalCall)]
	void ArcTo([In] float p0, [In] float p1, [In] float p2, [In] float p3, [In] float p4, [In] float p5, [In] float p6);
}
#endregion

#region delegate

internal delegate ZaltaVex.Licensing.v5.ValidationResult InvocationTarget(LicenseValidator2 p0, bool p1, object[] p2);

#endregion

internal interface IEditableSource<T0>: IItemSource<T0>
{
	void Add(T0 p0);
	void Remove(T0 p0);
	void Clear();
	void AddRange(IEnumerable<T0> p0);
}

internal interface IStepListener
{
	void OnStep(LicenseValidator2 p0, int p1);
}

[Flags]
internal enum ServiceKind
{
	NotSet = 0,
	NotService = 1,
	WebServer = 2,
	XmlWebService = 4,
	NTService = 8,
	/// <summary>
	/// Same bit as NTService; the two names are aliases, so a value never tells them apart.
	/// </summary>
	WindowsService = 8,
	Custom = 0x10,
	WebServerOrXmlService = WebServer | XmlWebService,
	/// <summary>
	/// Covers WebServer, XmlWebService and NTService (value 14); NotService and Custom are
	/// excluded.
	/// </summary>
	AnyServerOrService = WebServerOrXmlService | NTService,
}

internal interface ILicense
{
	string GetProductName();
	void SetProductName(string p0);
}

internal interface IMeshGeometry
{
	devDept.Eyeshot.selectionFilterType SelectionMode {
		get;
		set;
	}

	void ResetSelectionMode();
}

[Flags]
internal enum DialogOptions
{
	None = 0,
	AllowRememberChoice = 1,
	CopyButton = 2,
	PrintButton = 4,
	EmailButton = 8,
	/// <summary>
	/// Bit 16 is unused between EmailButton and DontUseHistory, as is 128 before ScrollableMessage.
	/// </summary>
	DontUseHistory = 32,
	NonCritical = 64,
	SupportButtons = CopyButton | PrintButton | EmailButton,
	ScrollableMessage = 256,
	/// <summary>
	/// Default turns on the copy, print and email buttons only (value 14).
	/// </summary>
	Default = SupportButtons,
}

internal interface BaseVisitor
{
	BoundingBox2 CreateBounds();
}

internal interface INameProvider
{
	string[] GetNames(SourceItem p0);
}

#region delegate

internal delegate void ResultEventHandler(object p0, ResultArgs p1);

#endregion
