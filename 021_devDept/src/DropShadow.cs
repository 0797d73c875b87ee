/*
 * Holds drop-shadow settings (X/Y offset, color, opacity, blur size, visibility) that a property
 * grid edits as an expandable object. Each property setter raises a change notification to
 * handlers registered through AddChangedHandler. Reset, IsNonDefault, WriteXml and ReadXml all
 * share one set of defaults: offset 1,1, black, opacity 64, blur 3, visible. Changing a default
 * therefore means updating all four. WriteXml emits nothing for an all-default shadow, and ReadXml
 * falls back to the defaults for any missing attribute, assigning fields directly so that loading
 * raises no notification.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Threading;
#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 162
#pragma warning disable 414
#pragma warning disable 1591
#pragma warning disable 1587
#pragma warning disable 1570
[Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
internal sealed class DropShadow: IXmlPersistable {
	/// <summary>
	/// Invoked by OnChanged with this instance as sender. It is changed only through the add and
	/// remove methods below.
	/// </summary>
	private EventHandler changed;
	[NotifyParentProperty(true)]
	[Description("Indicates if the drop shadow is visible.")]
	[DefaultValue(true)]
	public bool Visible{
		get {
			return visible;
		}
		// Like the other setters, this raises the notification even when the new value equals the
		// old one.
		set {
			visible=value;
			OnChanged(EventArgs.Empty);
		}
	}
	[NotifyParentProperty(true), DefaultValue(1), Category("Appearance")]
	[Description("Offset in the Y direction to move the shadow from the original object.")]
	public int OffsetY{
		get {
			return offsetY;
		}
		set {
			offsetY=value;
			OnChanged(EventArgs.Empty);
		}
	}
	[Description("Offset in the X direction to move the shadow from the original object."), DefaultValue(1), Category("Appearance")]
	[NotifyParentProperty(true)]
	public int OffsetX{
		get {
			return offsetX;
		}
		set {
			offsetX=value;
			OnChanged(EventArgs.Empty);
		}
	}
	[Category("Appearance"), NotifyParentProperty(true)]
	[Description("Color of the shadow."), DefaultValue(typeof(Color), "Black")]
	public Color Color{
		get {
			return color;
		}
		set {
			color=value;
			OnChanged(EventArgs.Empty);
		}
	}
	[Category("Appearance"), Description("The opacity of the shadow from 0 - 255."), DefaultValue(64)]
	[NotifyParentProperty(true)]
	public int Opacity{
		get {
			return opacity;
		}
		set {
			// Accepts 0 through 255 inclusive. For example, 256 throws, and the field and
			// listeners stay untouched.
			if(value<0||value>255){
				throw new ArgumentOutOfRangeException(StringResolver.Lookup(966151245));
			}
			opacity=value;
			OnChanged(EventArgs.Empty);
		}
	}
	[DefaultValue(3), NotifyParentProperty(true), Category("Appearance")]
	[Description("The size of the blur applied to the shadow.")]
	public int BlurSize{
		get {
			return blurSize;
		}
		set {
			blurSize=value;
			OnChanged(EventArgs.Empty);
		}
	}
	private int offsetY;
	private int offsetX;
	private Color color;
	private int opacity;
	private int blurSize;
	private bool visible;
	/// <summary>
	/// Reset writes the fields directly, so constructing raises no change notification.
	/// </summary>
	public DropShadow() {
		Reset();
	}
	/// <summary>
	/// Copies through the public setters, so Opacity is range-checked again.
	/// </summary>
	public DropShadow(DropShadow other) {
		OffsetX=other.OffsetX;
		Color=other.Color;
		OffsetY=other.OffsetY;
		Opacity=other.Opacity;
		BlurSize=other.BlurSize;
		Visible=other.Visible;
	}
	public void AddChangedHandler(EventHandler handler) {
		EventHandler eventHandler=changed;
		EventHandler eventHandler2;
		// Lock-free update: the loop combines the handler into the current delegate and publishes
		// it only if no other thread swapped the delegate in the meantime, retrying otherwise.
		do {
			eventHandler2=eventHandler;
			EventHandler value=(EventHandler)Delegate.Combine(eventHandler2,handler);
			eventHandler=Interlocked.CompareExchange<EventHandler>(ref changed,value,eventHandler2);
		}
		while ((object)eventHandler!=eventHandler2);
	}
	public void RemoveChangedHandler(EventHandler handler) {
		EventHandler eventHandler=changed;
		EventHandler eventHandler2;
		do {
			eventHandler2=eventHandler;
			EventHandler value=(EventHandler)Delegate.Remove(eventHandler2,handler);
			eventHandler=Interlocked.CompareExchange<EventHandler>(ref changed,value,eventHandler2);
		}
		while ((object)eventHandler!=eventHandler2);
	}
	private void OnChanged(EventArgs e) {
		if(changed!=null){
			changed(this,e);
		}
	}
	/// <summary>
	/// An empty string leaves the collapsed row of the expandable property without summary text.
	/// </summary>
	public override string ToString() {
		return string.Empty;
	}
	public bool WriteXml(XmlWriter writer,IXmlContext context) {
		CallerGuard.ThrowIfNull(writer,StringResolver.Lookup(966147586));
		// The element is written only when some value differs from its default, and then each
		// attribute only when its own value differs. True is returned either way.
		if(IsNonDefault()){
			writer.WriteStartElement(StringResolver.Lookup(966151256));
			if(offsetX!=1){
				writer.WriteAttributeString(StringResolver.Lookup(966151253),XmlConvert.ToString(offsetX));
			}
			if(offsetY!=1){
				writer.WriteAttributeString(StringResolver.Lookup(966151214),XmlConvert.ToString(offsetY));
			}
			if(color!=Color.Black){
				writer.WriteAttributeString(StringResolver.Lookup(966151207),ImageEffects.ColorToString(color));
			}
			if(opacity!=64){
				writer.WriteAttributeString(StringResolver.Lookup(966151231),XmlConvert.ToString(opacity));
			}
			if(blurSize!=3){
				writer.WriteAttributeString(StringResolver.Lookup(966151223),XmlConvert.ToString(blurSize));
			}
			if(!visible){
				writer.WriteAttributeString(StringResolver.Lookup(966151183),XmlConvert.ToString(visible));
			}
			writer.WriteEndElement();
		}
		return true;
	}
	public bool ReadXml(XmlReader reader) {
		CallerGuard.ThrowIfNull(reader,StringResolver.Lookup(966147886));
		// Returns false without touching any field when the reader is not positioned on the shadow
		// element.
		if(reader.Name!=StringResolver.Lookup(966151256)){
			return false;
		}
		string attribute=reader.GetAttribute(StringResolver.Lookup(966151253));
		if(attribute!=null){
			offsetX=SecurityConfig.ParseInt(attribute);
		}else {
			offsetX=1;
		}
		attribute=reader.GetAttribute(StringResolver.Lookup(966151214));
		if(attribute!=null){
			offsetY=SecurityConfig.ParseInt(attribute);
		}else {
			offsetY=1;
		}
		attribute=reader.GetAttribute(StringResolver.Lookup(966151207));
		if(attribute!=null){
			color=ImageEffects.ParseColor(attribute);
		}else {
			color=Color.Black;
		}
		attribute=reader.GetAttribute(StringResolver.Lookup(966151231));
		if(attribute!=null){
			opacity=SecurityConfig.ParseInt(attribute);
		}else {
			opacity=64;
		}
		attribute=reader.GetAttribute(StringResolver.Lookup(966151223));
		if(attribute!=null){
			blurSize=SecurityConfig.ParseInt(attribute);
		}else {
			blurSize=3;
		}
		// Visibility stays true unless the attribute holds one particular string. A missing
		// attribute therefore means visible.
		visible=reader.GetAttribute(StringResolver.Lookup(966151183))!=StringResolver.Lookup(966142677);
		return true;
	}
	public bool IsNonDefault() {
		// For example, a shadow whose settings differ from the defaults only in opacity 80 reports
		// true here and is written with a single opacity attribute.
		if(offsetY==1&&offsetX==1&&color==Color.Black&&opacity==64&&blurSize==3&&visible){
			return false;
		}
		return true;
	}
	public void Reset() {
		opacity=64;
		offsetX=1;
		offsetY=1;
		color=Color.Black;
		blurSize=3;
		visible=true;
	}
}
#pragma warning restore 168
#pragma warning restore 219
#pragma warning restore 162
#pragma warning restore 414
#pragma warning restore 1591
#pragma warning restore 1587
#pragma warning restore 1570
