/*
 * Host contract for a Windows Forms control that renders through a RenderContextBase. It exposes
 * parent colors, tooltip and cursor handling, message filtering, design-mode checks and viewport
 * setup.
 */
using System;
using System.ComponentModel;
using System.Drawing;

internal interface IControlHost
{
	bool ParentExists();
	Color GetForeColor();
	Color ParentBackColor();
	void DoubleBuffered(bool value);
	void ManageToolTip(string text);
	void EnableToolTip(bool value);
	void AddMessageFilter();
	void RemoveMessageFilter();
	bool IsDesignMode();
	Point PointToScreenControl(Point p);
	void ClipCursor(Rectangle cursor);
	void HideCursor(bool value);
	bool PreFilterMessage(int msg, IntPtr hwnd);
	System.IO.Stream LoadPickCursor();
	bool IsErrorInPaint();
	void SetParentHandle(IntPtr value);
	IntPtr WndProcMouse3D(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool value);
	/// <summary>
	/// Hidden from the property grid and from designer serialization, so the designer does not
	/// write the render context into form code.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
	devDept.Graphics.RenderContextBase RenderContext
	{
		get;
		set;
	}
	void LoadCursors();
	void InitializeViewports();
	void Dispose();
}
