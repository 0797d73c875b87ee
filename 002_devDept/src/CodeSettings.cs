/*
 * Holds the settings for generating and checking license codes: public key, disable code, option
 * flags and mask, checksum length, algorithm, base digit set and up to eight extra strings. Each
 * setter calls EnsureEditable and raises the changed event only when the value actually changes.
 * EnsureEditable defers to the owning ProductLicense when the context is one, and otherwise to the
 * read-only flag set by IChangeNotifier.Reset. WriteXml stores the values as attributes of one
 * element and leaves defaults out; ReadXml clears the values and reloads them.
 */
using System;
using System.Xml;
using ZaltaVex.Licensing.v5;
#region CodeSettings
[Serializable()]
internal sealed class CodeSettings:IChangeNotifier
{
#region Fields
private bool isReadOnly;
private ItemChangedHandler changed;
private object owner;
private ProductLicense license;
private string publicKey;
private string disableCode;
private bool disableAutoCode;
internal int Version;
private int optionFlags;
private string baseSerialDigits;
/// <summary>
/// 16777215 is the largest 24-bit value; SetOptionMask and ReadXml refuse anything above it.
/// </summary>
private int optionMask=16777215;
private int checksumLength=1;
private CodeAlgorithm codeAlgorithm=CodeAlgorithm.SerialNumber;
private StringList items=new StringList();
#endregion
#region Constructor
public CodeSettings(object context)
{
owner=context;
license=context as ProductLicense;
// The count check runs after the list has already changed, so adding a ninth item throws from
// inside this notification; other changes are forwarded to subscribers as a property change.
items.AddChangedHandler(delegate (object source, CollectionChangedArgs e){
if(items.Count>8)
{
throw new LicensingException(StringTable.GetString(-908971612));
}
OnItemChanged(new ChangedEventArgs(StringTable.GetString(-908971634), this, e.GetValue(), e.GetAction()));
});
}
#endregion
#region Events
void IChangeNotifier.Subscribe(ItemChangedHandler handler)
{
// Handler adds and removes are locked on this instance so that concurrent updates do not lose each
// other.
lock(this)
changed+=handler;
}
void IChangeNotifier.Unsubscribe(ItemChangedHandler handler)
{
lock(this)
changed-=handler;
}
private void OnItemChanged(string propertyName)
{
if(changed!=null)
{
ChangedEventArgs e=new ChangedEventArgs(propertyName, this);
changed(this, e);
}
}
private void OnItemChanged(ChangedEventArgs e)
{
if(changed!=null)
{
changed(this, e);
}
}
#endregion
#region Operational properties
public object GetContext()
{
return owner;
}
public ProductLicense GetLicense()
{
return license;
}
public string GetPublicKey()
{
return publicKey;
}
public void SetPublicKey(string value)
{
EnsureEditable();
#pragma warning disable 612, 618
if(publicKey!=value)
#pragma warning restore 612, 618
{
publicKey=value;
OnItemChanged(StringTable.GetString(-908971522));
}
}
public string GetDisableCode()
{
return disableCode;
}
public void SetDisableCode(string value)
{
// Before activation the value is stored as given. Otherwise, an empty value or one equal to the
// public key clears the code. Any other value must start with the public key, compared ignoring
// case after the same text is removed from both, or it throws. This path skips EnsureEditable and
// also clears disableAutoCode.
if(license!=null&&!license.GetIsActivated())
{
EnsureEditable();
if(disableCode!=value)
{
disableCode=value;
OnItemChanged(StringTable.GetString(-908937176));
}
}
else
{
LicenseValidator.WriteTrace(StringTable.GetString(-908971533), ProductLicense.FormatCode(value), publicKey);
#pragma warning disable 612, 618
if(value!=disableCode)
#pragma warning restore 612, 618
{
#pragma warning disable 612, 618
if(value==publicKey||value==null||value.Length==0)
#pragma warning restore 612, 618
disableCode=null;
#pragma warning disable 612, 618
else if(publicKey==null||
value.Replace(StringTable.GetString(-908932717), string.Empty).StartsWith(publicKey.Replace(StringTable.GetString(-908932717), string.Empty), StringComparison.InvariantCultureIgnoreCase))
#pragma warning restore 612, 618
disableCode=value;
else
throw new LicensingException(StringTable.GetString(-908971982), publicKey);
OnItemChanged(StringTable.GetString(-908937176));
disableAutoCode=false;
}
}
}
public bool GetDisableAutoCode()
{
return disableAutoCode;
}
public void SetDisableAutoCode(bool value)
{
// Edit checking applies only to an unactivated license; with no license, or after activation, the
// flag changes freely.
if(license!=null&&!license.GetIsActivated())
EnsureEditable();
if(disableAutoCode!=value)
{
disableAutoCode=value;
OnItemChanged(StringTable.GetString(-908972009));
}
}
#endregion
#region Data properties
public int GetVersion()
{
return Version;
}
public int GetOptionFlags()
{
return optionFlags;
}
public void SetOptionFlags(int value)
{
EnsureEditable();
if(optionFlags!=value)
{
optionFlags=value;
OnItemChanged(StringTable.GetString(-908971908));
}
}
public int GetOptionMask()
{
return optionMask;
}
public void SetOptionMask(int value)
{
EnsureEditable();
ArgumentGuard.AtMost(value, 16777215, StringTable.GetString(-908971918));
if(optionMask!=value)
{
optionMask=value;
OnItemChanged(StringTable.GetString(-908971918));
}
}
public int GetChecksumLength()
{
return checksumLength;
}
public void SetChecksumLength(int value)
{
EnsureEditable();
if(checksumLength!=value)
{
checksumLength=value;
OnItemChanged(StringTable.GetString(-908971936));
}
}
public CodeAlgorithm GetCodeAlgorithm()
{
// NotSet is reported as SerialNumber.
if(codeAlgorithm!=CodeAlgorithm.NotSet)
return codeAlgorithm;
else
return CodeAlgorithm.SerialNumber;
}
public void SetCodeAlgorithm(CodeAlgorithm value)
{
EnsureEditable();
if(codeAlgorithm!=value)
{
codeAlgorithm=value;
OnItemChanged(StringTable.GetString(-908971941));
}
}
public string GetBaseSerialDigits()
{
if(baseSerialDigits!=null)
return baseSerialDigits;
else
return StringTable.GetString(-908932606);
}
public void SetBaseSerialDigits(string value)
{
EnsureEditable();
#pragma warning disable 612, 618
// Empty text and the default digit set are both stored as null, which the getter turns back into
// the default.
if(value!=null&&value.Length==0)
#pragma warning restore 612, 618
value=null;
#pragma warning disable 612, 618
if(baseSerialDigits!=value)
#pragma warning restore 612, 618
{
#pragma warning disable 612, 618
if(value==StringTable.GetString(-908932606))
#pragma warning restore 612, 618
value=null;
#pragma warning disable 612, 618
if(value!=null)
#pragma warning restore 612, 618
{
#pragma warning disable 612, 618
for(int i=0;
i<value.Length;
i++)
#pragma warning restore 612, 618
{
// Each character must be a digit or an uppercase letter and must occur once; "0123456789ABCDEF"
// passes, while "ABCA" or "abc" throws.
char c=value[i];
if(!char.IsDigit(c)&&!char.IsLetter(c))
throw new LicensingException(StringTable.GetString(-908971957));
#pragma warning disable 612, 618
if(char.IsLetter(c)&&!char.IsUpper(c))
#pragma warning restore 612, 618
throw new LicensingException(StringTable.GetString(-908971957));
#pragma warning disable 612, 618
for(int j=0;
j<value.Length;
j++)
#pragma warning restore 612, 618
if(j!=i&&value[j]==c)
throw new LicensingException(StringTable.GetString(-908971957));
}
}
baseSerialDigits=value;
OnItemChanged(StringTable.GetString(-908971857));
}
}
public StringList GetItems()
{
return items;
}
#endregion
#region Mostly internal
void IChangeNotifier.Reset()
{
isReadOnly=true;
}
private void EnsureEditable()
{
if(license!=null)
license.EnsureEditable();
else
{
if(isReadOnly)
throw new LicensingException(StringTable.GetString(-908945435));
}
}
internal bool WriteXml(XmlWriter writer, IXmlContext flags)
{
writer.WriteStartElement(StringTable.GetString(-908937176));
// The disable code is written for an unactivated license, or when flags is 0; with no license,
// flags must be 0.
if(!((license!=null)?license.GetIsActivated():true)||flags==0)
{
if(disableCode!=null&&disableCode.Length>0)
writer.WriteAttributeString(StringTable.GetString(-908922196), disableCode);
}
if(flags==0&&disableAutoCode)
writer.WriteAttributeString(StringTable.GetString(-908971878), StringTable.GetString(-908947495));
if(publicKey!=null&&publicKey.Length>0)
writer.WriteAttributeString(StringTable.GetString(-908922282), publicKey);
if(baseSerialDigits!=null)
writer.WriteAttributeString(StringTable.GetString(-908971897), baseSerialDigits);
// Values at their defaults are left out, and ReadXml restores those defaults when an attribute is
// missing.
if(checksumLength!=1)
writer.WriteAttributeString(StringTable.GetString(-908971790), checksumLength.ToString());
if(optionFlags!=0)
writer.WriteAttributeString(StringTable.GetString(-908971803), optionFlags.ToString());
if(optionMask!=16777215)
writer.WriteAttributeString(StringTable.GetString(-908971809), optionMask.ToString());
if(codeAlgorithm!=CodeAlgorithm.NotSet&&codeAlgorithm!=CodeAlgorithm.SerialNumber)
writer.WriteAttributeString(StringTable.GetString(-908950721), ((int) codeAlgorithm).ToString());
for(int i=0;
i<items.Count;
i++)
writer.WriteAttributeString(StringTable.GetString(-908971823)+i.ToString(), items[i]);
writer.WriteEndElement();
return true;
}
internal bool ReadXml(XmlReader reader)
{
ClearValues();
disableCode=reader.GetAttribute(StringTable.GetString(-908922196));
disableAutoCode=(reader.GetAttribute(StringTable.GetString(-908971878))==StringTable.GetString(-908947495));
publicKey=reader.GetAttribute(StringTable.GetString(-908922282));
baseSerialDigits=reader.GetAttribute(StringTable.GetString(-908971897));
// Items are read back from numbered attributes until the first missing index, with at most eight
// read.
for(int i=0;
i<8;
i++)
{
string value=reader.GetAttribute(StringTable.GetString(-908971823)+i.ToString());
if(value==null)
break;
items.AddString(value);
}
string attributeValue=reader.GetAttribute(StringTable.GetString(-908971790));
if(attributeValue!=null)
checksumLength=SupportUtilities.ParseDigits(attributeValue);
attributeValue=reader.GetAttribute(StringTable.GetString(-908971803));
if(attributeValue!=null)
optionFlags=SupportUtilities.ParseDigits(attributeValue);
// An invalid flag or mask returns false without Skip, which leaves the reader on this element and
// keeps the fields already read.
if(optionFlags<0)
return false;
attributeValue=reader.GetAttribute(StringTable.GetString(-908971809));
if(attributeValue!=null)
optionMask=SupportUtilities.ParseDigits(attributeValue);
if(optionMask>16777215)
return false;
attributeValue=reader.GetAttribute(StringTable.GetString(-908950721));
if(attributeValue!=null)
codeAlgorithm=(CodeAlgorithm) (SupportUtilities.ParseDigits(attributeValue));
else
codeAlgorithm=CodeAlgorithm.NotSet;
reader.Skip();
return true;
}
/// <summary>
/// baseSerialDigits, codeAlgorithm and disableAutoCode are not reset here; ReadXml assigns them
/// itself.
/// </summary>
internal void ClearValues()
{
EnsureEditable();
disableCode=null;
publicKey=null;
items.Clear();
checksumLength=1;
optionFlags=0;
optionMask=16777215;
}
#endregion
}
#endregion
