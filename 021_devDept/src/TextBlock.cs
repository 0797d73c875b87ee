using System.Drawing;

/// <summary> 
/// Represents a node on the tree control. 
/// </summary> 

internal sealed class TextBlock {
 private string text;
 private EntityList2 children;
 private bool visible;

 internal ReportTreeView style;

 internal TextBlock parent;
 private Bitmap icon;

 internal Rectangle Bounds = Rectangle.Empty;

 public TextBlock() {
  children = new EntityList2();
  children.AddChangeHandler(OnChildAdded);
 }

 public TextBlock(string text) : this() {
  this.text = text;
 }

 /// <summary>
 /// Adopts any TextBlock added as a child by setting its parent and copying this node's style.
 /// </summary>
 private void OnChildAdded(object sender, CollectionChangeEventArgs e) {
  TextBlock child = e.GetElement() as TextBlock;
  if(child != null) {
   child.parent = this;
   child.style = GetStyle();
  }
 }

 public string GetText() {
  return text;
 }

 public void SetText(string value) {
  text = value;
 }

 public EntityList2 GetChildren() {
  return children;
 }

 public bool GetVisible() {
  return visible;
 }

 public void SetVisible(bool value) {
  visible = value;
 }

 /// <summary>
 /// The style is inherited lazily from the nearest ancestor that has one and is cached on first
 /// use. A style set on an ancestor later will not reach a node that already cached one.
 /// </summary>
 public ReportTreeView GetStyle() {
  if(style == null && parent != null) {
   style = parent.GetStyle();
  }
  return style;
 }

 public TextBlock GetParent() {
  return parent;
 }

 public System.Drawing.Bitmap GetIcon() {
  return icon;
 }

 public void SetIcon(System.Drawing.Bitmap value) {
  icon = value;
 }

 /// <summary> 
 /// Returns the actual size of the text and image of this node. The font specfied as 
 /// part of the style will be used to determine the String's size if the <code>Style 
 /// </code>property is set. 
 /// </summary> 
 /// <param name="graphics">reference to the Graphics context.</param> 
 /// <param name="width">the maximum width to support word wrapping. Specify 0 if the 
 /// node's Text should not be word wrapped.</param> 
 /// <returns>The SizeF that bounds the string.</returns> 
 public System.Drawing.SizeF MeasureText(System.Drawing.Graphics graphics, float width) {
  // Without a style there is no font to measure with, so the result is an empty size.
  if(GetStyle() == null) {
   return System.Drawing.SizeF.Empty;
  }
  if(icon != null) {
   // The icon and a 2 pixel gap reduce the width available for wrapping text. The same 2 pixels
   // are used as the offset in DrawText.
   width -= icon.Width + 2;
  }
  StringFormat format = new StringFormat(StringFormat.GenericTypographic);
  try {
   // Wrapping is turned on explicitly so that long labels break within the given width.
   format.FormatFlags &= ~StringFormatFlags.NoWrap;
   // Measure the size of the string, if its null or empty just use Empty 
   System.Drawing.SizeF size = graphics.MeasureString(text == null ? string.Empty : text, GetStyle().Font, new System.Drawing.SizeF(width, float.MaxValue), format);
   if(icon != null && size.Height < icon.Height) {
    // The height of the image takes precedence if its greater than the 
    // height of the text 
    size.Height = icon.Height;
   }
   return size;
  } finally {
   format.Dispose();
  }
 }

 /// <summary> 
 /// Paints this item to the physical display. If Bounds are set for this node then this method 
 /// will paint using the parent's Style's font. 
 /// </summary> 
 /// <param name="graphics">reference to the Graphics context Painting this node to.</param> 
 /// <param name="bounds">bounds that specify the drawing location for this node.</param> 
 /// <returns>The actual width and height of the rendered text</returns> 
 public System.Drawing.SizeF DrawText(System.Drawing.Graphics graphics, System.Drawing.RectangleF bounds) {
  if(GetStyle() == null) {
   return System.Drawing.SizeF.Empty;
  }
  string value = text;
  if(value == null) {
   value = string.Empty;
  }
  // The text is measured using the full bounds width, and MeasureText itself subtracts the icon
  // width.
  System.Drawing.SizeF size = MeasureText(graphics, bounds.Width);
  int offset = 0;
  if(icon != null) {
   // The icon is drawn 1 pixel above the text's top edge.
   graphics.DrawImage(icon, bounds.X + offset, bounds.Y - 1);
   offset += icon.Width + 2;
  }
  StringFormat format = new StringFormat(StringFormat.GenericTypographic);
  try {
   format.FormatFlags &= ~StringFormatFlags.NoWrap;
   // The height is effectively unbounded, so wrapped text is never clipped vertically.
   graphics.DrawString(value, GetStyle().Font, System.Drawing.SystemBrushes.WindowText, new System.Drawing.RectangleF(bounds.X + offset, bounds.Y, size.Width, int.MaxValue), format);
   return size;
  } finally {
   format.Dispose();
  }
 }
}
