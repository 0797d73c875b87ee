/*
 * Collects internal contracts and value types: a host interface for the rendering control, a
 * settings store, bounding-box and string-list providers, delegates for item changes and
 * validation filtering, and enums for result codes, dialog options, server roles and Windows
 * versions.
 */
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

internal interface IRenderHost
{
	bool ParentExists();

	System.Drawing.Color GetForeColor();

	System.Drawing.Color ParentBackColor();

	void DoubleBuffered(bool value);

	void ManageToolTip(string text);

	void EnableToolTip(bool value);

	void AddMessageFilter();

	void RemoveMessageFilter();

	bool IsDesignMode();

	System.Drawing.Point PointToScreenControl(System.Drawing.Point point);

	void ClipCursor(System.Drawing.Rectangle bounds);

	void HideCursor(bool value);

	bool PreFilterMessage(int message, IntPtr wParam);

	System.IO.Stream LoadPickCursor();

	bool IsErrorInPaint();

	void SetParentHandle(IntPtr handle);

	IntPtr WndProcMouse3D(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled);

	/// <summary>
	/// Hidden from designer serialization and the property grid, so the render context is never
	/// written into designer code or shown as an editable property.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	devDept.Graphics.RenderContextBase renderContext
	{
		get;
		set;
	}

	void LoadCursors();

	void InitializeViewports();

	void Dispose();
}

internal enum ResultCode
{
	Unknown,
	Success,
	Failure,
	Incomplete,
	NotShown,
	Retry,
	Closed,
	DontReshowPanel = 524288
}

internal delegate void ItemChangedHandler(object sender, ItemData item);

internal interface ISettingsStore : System.ComponentModel.IComponent, IDisposable
{
	bool HasSetting(string name);

	void SetSetting(string name, SettingValue value);

	void RegisterSetting(string name, SettingValue value);
}

internal interface IBoundingBoxProvider
{
	void GetBb(out Point3D min, out Point3D max);

	Point3D[] GetPointsForBb();
}

[Flags]
internal enum DialogOptions
{
	None = 0,
	AllowRememberChoice = 1,
	CopyButton = 2,
	PrintButton = 4,
	EmailButton = 8,
	DontUseHistory = 32,
	NonCritical = 64,
	/// <summary>
	/// Equals CopyButton | PrintButton | EmailButton (2 + 4 + 8); Default has the same value.
	/// </summary>
	SupportButtons = 14,
	ScrollableMessage = 256,
	Default = 14
}

internal interface IStringListHolder
{
	DelimitedStringList GetItems();

	int GetIndexCount();

	void SetIndex(int index);
}

internal delegate void MessageHandler(ValidationContext context, string message);

internal struct SilhouetteInfo
{
	public IList<int> Indices;

	public SilhoPolygonData Polygon;
}

internal delegate bool SourceFilterPredicate(DataSource source, ValidationContext context, bool value);

internal interface IFilterSource : DataSource
{
	SettingValue GetFilterContext();
}

[Flags]
internal enum ServerRoles
{
	NotSet = 0,
	NotService = 1,
	WebServer = 2,
	XmlWebService = 4,
	NTService = 8,
	/// <summary>
	/// WindowsService shares the value 8 with NTService, so the two are aliases and ToString may
	/// print either name.
	/// </summary>
	WindowsService = 0x8,
	Custom = 0x10,
	WebServerOrXmlService = WebServer | XmlWebService,
	/// <summary>
	/// Combines 2, 4 and 8 into 14; NotService and Custom are not included.
	/// </summary>
	AnyServerOrService = WebServerOrXmlService | NTService
}

internal delegate bool MessageFilterPredicate(ItemContainer container, ValidationContext context);

/// <summary>
/// Values are not in declaration order, for instance WindowsCE is 16 but listed after 129, so
/// comparisons must use the numbers rather than member position.
/// </summary>
internal enum WindowsVersion
{
	NotSet = 0,
	Windows32s = 48,
	Windows9x = 64,
	WindowsNT = 65,
	Windows2000 = 80,
	WindowsXP = 81,
	Windows2003 = 82,
	WindowsVista = 96,
	Windows2008 = 97,
	Windows7 = 112,
	Windows8 = 128,
	Windows2012 = 129,
	WindowsCE = 16,
	Windows10 = 256,
	Windows2016 = 257,
	Unknown = 4096
}
