/*
 * Contract for the control that hosts the render context, covering colors, tool tips, cursor
 * clipping, hiding and loading, design-mode checks, message filtering, parent handle and viewport
 * setup. Window messages come in through PreFilterMessage and WndProcMouse3D, and the latter
 * reports through its ref flag whether it handled the message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;

internal interface IHostControl
{
    bool ParentExists();
    Color GetForeColor();
    Color ParentBackColor();
    void DoubleBuffered(bool value);
    void ManageToolTip(string text);
    void EnableToolTip(bool enable);
    void AddMessageFilter();
    void RemoveMessageFilter();
    bool IsDesignMode();
    Point PointToScreenControl(Point point);
    void ClipCursor(Rectangle rectangle);
    void HideCursor(bool hide);
    bool PreFilterMessage(int message, IntPtr wParam);
    Stream LoadPickCursor();
    bool IsErrorInPaint();
    void SetParentHandle(IntPtr handle);
    IntPtr WndProcMouse3D(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled);

    /// <summary>
    /// Kept out of property grids and out of designer serialization.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    devDept.Graphics.RenderContextBase RenderContext { get; set; }

    void LoadCursors();
    void InitializeViewports();
    void Dispose();
}
