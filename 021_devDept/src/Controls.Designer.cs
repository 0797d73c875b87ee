using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
/// <summary>
/// The <see cref="GradientPanel"/> is a customized 
/// <see cref="T:System.Windows.Forms.Panel"/>  that supports displaying 
/// background gradients and images.
/// </summary>
[System.Serializable]
internal sealed class GradientPanel:BasePanel
{[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private System.Drawing.Color gradientColor;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private float gradientAngle;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private GradientPanelStyle gradientStyle;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private System.Drawing.Point gradientOffset;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private System.Drawing.Image panelImage;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private System.Drawing.Point imageOffset;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private System.Drawing.Point gradientScale=new System.Drawing.Point(100,100);
/// <summary>
/// Constructs a new <see cref="GradientPanel"/>.
/// </summary>
public GradientPanel():base(){SetStyle(ControlStyles.ResizeRedraw|ControlStyles.SupportsTransparentBackColor,true);}
/// <summary>
/// Gets or sets the secondary background color of the panel.
/// </summary>
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
[System.ComponentModel.Category("Appearance")]
public Color GradientColor{get{if(gradientColor==Color.Empty){return BackColor;}return gradientColor;}set{gradientColor=value;Invalidate();}}
private void ResetBackColor2()
{gradientColor=System.Drawing.Color.Empty;}
private bool ShouldSerializeBackColor2()
{return((gradientColor!=System.Drawing.Color.Empty)&&(gradientColor!=BackColor));}
/// <summary>
/// Gets or sets the angle of the background gradient.
/// </summary>
[System.ComponentModel.DefaultValue(0f)]
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
[System.ComponentModel.NotifyParentProperty(true)]
[System.ComponentModel.Description("The angle of the gradient.")]
[System.ComponentModel.Category("Appearance")]
public float GradientAngle{get{return gradientAngle;}set{gradientAngle=value;Invalidate();}}
/// <summary>
/// Gets or sets the background style. 
/// </summary>
[System.ComponentModel.DefaultValue(GradientPanelStyle.Linear)]
[System.ComponentModel.NotifyParentProperty(true)]
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
[System.ComponentModel.Category("Appearance")]
[System.ComponentModel.Description("Style of gradient to use.")]
public GradientPanelStyle GradientStyle{get{return gradientStyle;}set{gradientStyle=value;Invalidate();}}
/// <summary>
/// Gets or sets the amount the center of the gradient is moved from the
/// top left corner, as measured on the unscaled gradient.
/// </summary>
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
[System.ComponentModel.NotifyParentProperty(true)]
[System.ComponentModel.Description("Offset of the starting point of the gradient.")]
[System.ComponentModel.Category("Appearance")]
public System.Drawing.Point GradientOffset{get{return gradientOffset;}set{gradientOffset=value;Invalidate();}}
private bool ShouldSerializeGradientOffset()
{return!gradientOffset.IsEmpty;}
private void ResetGradientOffset()
{gradientOffset=System.Drawing.Point.Empty;}
/// <summary>
/// Gets or sets the amount to scale the gradient.
/// </summary>
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
[System.ComponentModel.NotifyParentProperty(true)]
[System.ComponentModel.Category("Appearance")]
[System.ComponentModel.Description("Amount to scale the gradient.")]
public System.Drawing.Point GradientScale{get{return gradientScale;}set{gradientScale=value;Invalidate();}}
private bool ShouldSerializeGradientScale()
{return(((gradientScale.X!=100)||(gradientScale.Y!=100)));}
private void ResetGradientScale()
{gradientScale=new System.Drawing.Point(100,100);}
/// <summary>
/// Gets or sets the secondary background image of the panel.
/// </summary>
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
[System.ComponentModel.NotifyParentProperty(true)]
[System.ComponentModel.DefaultValue((string)null)]
[System.ComponentModel.Category("Appearance")]
[System.ComponentModel.Description("An image to display on the panel.")]
public System.Drawing.Image PanelImage{get{return panelImage;}set{panelImage=value;Invalidate();}}
/// <summary>
/// Gets or sets an offset to use when drawing the secondary background image
/// of the panel.
/// </summary>
[System.ComponentModel.Description("Offset of the image.")]
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
[System.ComponentModel.NotifyParentProperty(true)]
[System.ComponentModel.Category("Appearance")]
public System.Drawing.Point ImageOffset{get{return imageOffset;}set{imageOffset=value;Invalidate();}}
private bool ShouldSerializeImageOffset()
{return!imageOffset.IsEmpty;}
private void ResetImageOffset()
{imageOffset=System.Drawing.Point.Empty;}
/// <summary>
/// Overrides the OnPaint method to handle painting the custom background.
/// </summary>
protected override void OnPaint(PaintEventArgs a)
{if(BackgroundImage==null&&ShouldSerializeBackColor2()&&Width>0&&Height>0)
{System.Drawing.Rectangle b=ClientRectangle;
a.Graphics.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
if(!gradientScale.IsEmpty||!gradientOffset.IsEmpty||gradientStyle==GradientPanelStyle.Radial)
{base.OnPaint(a);}
if(!gradientScale.IsEmpty)
{if(gradientScale.X!=0)
{b.Width=(b.Width*gradientScale.X)/100;}
if(gradientScale.Y!=0)
{b.Height=(b.Height*gradientScale.Y)/100;}}
if(!gradientOffset.IsEmpty)
{b.X+=gradientOffset.X;
b.Y+=gradientOffset.Y;}
switch(gradientStyle)
{case GradientPanelStyle.Linear:
System.Drawing.Drawing2D.LinearGradientBrush c=new System.Drawing.Drawing2D.LinearGradientBrush(b,BackColor,GradientColor,gradientAngle,false);
try{c.WrapMode=System.Drawing.Drawing2D.WrapMode.TileFlipXY;
a.Graphics.FillRectangle(c,b);}finally{if(c!=null){((IDisposable)c).Dispose();}}break;

case GradientPanelStyle.Reflected:
base.OnPaint(a);
System.Drawing.Drawing2D.LinearGradientBrush g=new System.Drawing.Drawing2D.LinearGradientBrush(b,BackColor,GradientColor,gradientAngle,false);
try{g.WrapMode=System.Drawing.Drawing2D.WrapMode.TileFlipXY;
System.Drawing.Drawing2D.ColorBlend d=new System.Drawing.Drawing2D.ColorBlend(3);
d.Colors=new Color[]{BackColor,GradientColor,BackColor};
d.Positions=new float[]{0f,0.5f,1f};
g.InterpolationColors=d;
a.Graphics.FillRectangle(g,b);}finally{if(g!=null){((IDisposable)g).Dispose();}}break;

case GradientPanelStyle.Radial:
using(System.Drawing.Drawing2D.GraphicsPath e=new System.Drawing.Drawing2D.GraphicsPath())
{e.AddEllipse(b);
using(System.Drawing.Drawing2D.PathGradientBrush f=new System.Drawing.Drawing2D.PathGradientBrush(e))
{f.CenterColor=GradientColor;
f.SurroundColors=new Color[]{BackColor};
a.Graphics.FillPath(f,e);}}break;}}
else
{base.OnPaint(a);}
if(panelImage!=null)
{a.Graphics.DrawImage(panelImage,imageOffset);}}}
