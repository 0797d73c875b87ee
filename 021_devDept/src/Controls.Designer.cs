using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
[System.Serializable]
internal sealed class EntryCollection:EntryListBase
{public EntryCollection():base(){}
/// <summary>
/// Gets or sets the item at the specified index.
/// </summary>
[System.Runtime.CompilerServices.IndexerNameAttribute("Item")]
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
public Entry this[int a]{get{return ( GetInnerList()[a] as Entry);}set{ GetInnerList()[a]=value;}}
/// <summary>
/// Gets the byte array with the given name, or null if not found.
/// </summary>
/// <param name="name">The name of the item to get.</param>
/// <returns>A byte array or null if not found.</returns>
public byte[]GetValue(string a){int b=IndexOfName(a);if(b==-1){return null;}return((Entry)GetInnerList()[b]).GetData();}
/// <summary>
/// Sets the value of the named item to the specified byte array.
/// </summary>
/// <param name="name">The name of the item to update.</param>
/// <param name="data">The byte array to assign to the item</param>
public void SetValue(string a,byte[]b){int c=IndexOfName(a);if(c==-1){CreateAndAdd(a,b);return;}((Entry)GetInnerList()[c]).SetData(b);}
/// <summary>
/// Adds a <see cref="Entry"/> to the end of 
///	the collection.
/// </summary>
/// <param name="item">The item to add.</param>
/// <returns>The zero-based index of the item added.</returns>
public int Add3(Entry a){return GetInnerList().Add(a);}
/// <summary>
/// Adds a <see cref="Entry"/> to the collection.
/// </summary>
/// <remarks>If an item with the same name exists in the collection, its 
/// value will be replaced.</remarks>
/// <param name="item">A <see cref="Entry"/> to add or assign.</param>
public void AddOrReplace(Entry a)
{if(a==null){return;}
int b=IndexOfName(a.GetName());if(b==-1){Add3(a);return;}this[b]=a;}
/// <summary>
/// Creates a new <see cref="Entry"/> object and adds it to the collection.
/// </summary>
/// <param name="name">The name of the item to create.</param>
/// <param name="data">The byte array value of the item to create.</param>
/// <returns>The newly-created item.</returns>
public Entry CreateAndAdd(string a,byte[]b){Entry c=new Entry(a,b);GetInnerList().Add(c);return c;}
/// <summary>
/// Copies the items to the end of the collection.
/// </summary>
/// <param name="fields">The items to add.</param>
public void AddRange(Entry[]a)
{if(a==null){return;}	
foreach(Entry c in a)
{Add3(c);}}
/// <summary>
/// Copies the items to the end of the collection.
/// </summary>
/// <param name="fields">The <see cref="EntryCollection"/> containing the items to add.</param>
public void AddRange(EntryCollection a)
{if(a==null){return;}
foreach	(	Entry c	in	a	)
{Add3(c);}}
/// <summary>
/// Inserts a <see cref="Entry"/> into the collection at the specified index.
/// </summary>
/// <param name="index">The zero-based index where the item should be inserted.</param>
/// <param name="item">The item to insert.</param>
public void Insert3(int a,Entry b){GetInnerList().Insert(a,b);}
/// <summary>
/// Removes the specified <see cref="Entry"/> from the collection.
/// </summary>
/// <param name="item">The <see cref="Entry"/> to remove.</param>
public void Remove4(Entry a){GetInnerList().Remove(a);}
/// <summary>
/// Copies the entire collection to a compatible one-dimensional <see cref="T:System.Array"/>, starting at the specified index of the target array.
/// </summary>
/// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from the collection. The <see cref= "T:System.Array"/> must
/// have zero-based indexing.</param>
/// <param name="index">The zero-based index in array at which copying begins.</param>
public void CopyTo3(Entry[]a,int b){GetInnerList().CopyTo(a,b);}
/// <summary>
/// Returns the zero-based index of the specified <see cref="Entry"/>, or -1 if
///	the <see cref="Entry"/> could not be found in the collection.
/// </summary>
/// <param name="item">The <see cref="Entry"/> to locate in the collection.</param>
/// <returns>The zero-based index of the <see cref="Entry"/> in the collection.</returns>
public int IndexOf4(Entry a){return GetInnerList().IndexOf(a);}
/// <summary>
/// Returns the zero-based index of the item with the given name, or 
/// -1 if not found.
/// </summary>
/// <param name="name">The name of the item to find.</param>
/// <returns>The zero-based index of the item, or -1 if not found.</returns>
public int IndexOfName(string a)
{for(int b=0;b<Count;b++)
{if(string.Compare(a,this[b].GetName(),true)==0)
{return b;}}
return-1;}
/// <summary>
/// Determines whether the collection contains a specific <see cref="Entry"/> item.
/// </summary>
/// <param name="item">The <see cref="Entry"/> to locate.</param>
/// <returns>true if the <see cref="Entry"/> is found in the collection; otherwise, false.</returns>
public bool Contains3(Entry a){return GetInnerList().Contains(a);}
/// <summary>
/// Determines whether the collection contains an item with a specific name.
/// </summary>
/// <param name="name">The name of the item to locate.</param>
/// <returns>True if the item with the given name is found in the collection; otherwise, false.</returns>
public bool ContainsName(string a)
{return!(IndexOfName(a)==-1);}
/// <summary>
/// Reads a collection from a stream.
/// </summary>
/// <param name="reader">The xml stream that contains the collection.</param>
public void ReadXml(System.Xml.XmlReader a)
{CallerGuard.ThrowIfNull(a,StringResolver.Lookup(966147886));
if(Count>0)
{Clear();}
a.MoveToContent();
if(a.Name!=StringResolver.Lookup(966156272))
{return;}
a.Read();
while(!a.EOF)
{if(a.IsStartElement())
{if(a.Name==StringResolver.Lookup(966155252))
{Entry c=new Entry();c.ReadXml(a);Add3(c);}
else
{a.Skip();}}
else
{a.Read();return;}}}
/// <summary>
/// Writes a collection to a stream.
/// </summary>
/// <param name="writer">The xml stream to write to.</param>
/// <param name="metaData">MetaData associated with all items in collection.</param>
public void WriteXml(System.Xml.XmlWriter a,SerializationContext b)
{CallerGuard.ThrowIfNull(a,StringResolver.Lookup(966147586));
if(Count==0)
{return;}
a.WriteStartElement(StringResolver.Lookup(966156272));
foreach	(object e	 in	this)
{((Entry)e).WriteXml(a,b);}
a.WriteEndElement();}}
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
