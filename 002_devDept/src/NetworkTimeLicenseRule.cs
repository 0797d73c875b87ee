/*
 * A license rule that fails unless the validator's clock is within maxTimeOffset seconds of an NTP
 * server's time. GetTimeOffset tries the configured servers, or the built-in list when none are
 * configured, in turn over UDP port 123, and returns the first offset it can compute. SetDate and
 * GetDate convert between DateTime and the 64-bit NTP timestamp. The offset limit and the server
 * list are stored as an attribute and as child elements.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using ZaltaVex.Licensing.v5;
#region NetworkTimeLicenseRule
[Serializable()]
internal sealed class NetworkTimeLicenseRule:LicenseComponent
{
#region Fields
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
private int maxTimeOffset=1200;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
private StringList servers=new StringList();
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
private static readonly string[] defaultServers=new string[]{StringTable.GetString(-908982325), StringTable.GetString(-908982735), StringTable.GetString(-908982753), StringTable.GetString(-908982663), StringTable.GetString(-908982693), StringTable.GetString(-908982603), StringTable.GetString(-908982632), StringTable.GetString(-908982652), StringTable.GetString(-908982541), StringTable.GetString(-908982567), StringTable.GetString(-908982980), StringTable.GetString(-908983001), StringTable.GetString(-908983030), StringTable.GetString(-908982935)};
#endregion
#region Constructor
public NetworkTimeLicenseRule()
{
}
#endregion
#region Properties
public override string GetTypeTag()
{
return ResourceFormatter.Format(StringTable.GetString(-908982967));
}
public override string GetName2()
{
return StringTable.GetString(-908982876);
}
#endregion
#region Public interface
public int GetMaxTimeOffset()
{
return maxTimeOffset;
}
public void SetMaxTimeOffset(int value)
{
EnsureEditable();
// The limit is in seconds and must be at least 5.
ArgumentGuard.AtLeast(value, 5, StringTable.GetString(-908982890));
if(maxTimeOffset!=value)
{
maxTimeOffset=value;
NotifyChanged(StringTable.GetString(-908982890));
}
}
public StringList GetServers()
{
return servers;
}
#endregion
#region Core methods
public override ValidationResult Validate(LicenseValidator context)
{
if(!IsTimeValid(context, true))
return ValidationResult.Invalid;
return base.Validate(context);
}
protected bool IsTimeValid(LicenseValidator context, bool _addReason)
{
if(context.GetOptions().IsNetworkDisabled())
{
if(_addReason)
context.AddReason(StringTable.GetString(-908922103), this);
return false;
}
if(GetTimeOffset(context)>maxTimeOffset)
{
if(_addReason)
context.AddReason(StringTable.GetString(-908982786), this);
return false;
}
return true;
}
protected int GetTimeOffset(LicenseValidator context)
{
IEnumerable hosts;
if(servers.Count>0)
hosts=servers;
else
hosts=defaultServers;
byte[] ntpData=new byte[52];
// 0x1B is the NTP header for version 3 in client mode with no leap indicator.
ntpData[0]=0x1B;
bool problem=false;
foreach(string host in hosts)
{
UdpClient socket=new UdpClient();
try
{
IPEndPoint ep=new IPEndPoint(Dns.Resolve(host).AddressList[0], 123);
socket.Connect(ep);
Array.Clear(ntpData, 0, ntpData.Length);
ntpData[0]=0x1B;
// The client stamp goes at offset 40, and the server echoes it back at offset 24.
DateTime sent=context.GetExpiryTime();
SetDate(ntpData, 40, sent);
socket.Send(ntpData, ntpData.Length);
ntpData=socket.Receive(ref ep);
socket.Close();
DateTime received=context.GetExpiryTime();
double t3=GetDate(ntpData, 40);
double t2=GetDate(ntpData, 32);
double t1=GetDate(ntpData, 24);
// The offset is the server's send time minus the local send time, minus half the round trip net of
// server hold time, in whole seconds. Example: t1 1,000,000 ms, t2 1,600,050, t3 1,600,060 and a
// 120 ms round trip give (120-10)/2 = 55 ms, and 600,060-55 = 600,005 ms, which is 600 s.
int diff=(int) Math.Abs(Math.Floor((t3-t1-((received-sent).TotalMilliseconds-(t3-t2))/2d)/1000));
return diff;
}
catch(Exception e)
{
// The first proxy error is noted without a reason. Any other failure adds a high-severity reason
// naming the host, and the next host is tried; a reply too short to read fails the same way.
if(!problem&&SupportUtilities.IsProxyError(e, context))
problem=true;
else
context.AddReason(StringTable.GetString(-908947816), this, e, ErrorSeverity.High, host);
continue;
}
finally
{
socket.Close();
}
}
// If no server answers, int.MaxValue exceeds any limit, so validation fails.
return int.MaxValue;
}
/// <summary>
/// Writes milliseconds since 1900-01-01 as big-endian whole seconds followed by a fraction of 2^32;
/// half a second becomes 0x80000000.
/// </summary>
private static void SetDate(byte[] data, int pos, DateTime date)
{
TimeSpan span=date-new DateTime(1900, 1, 1);
double ms=span.TotalMilliseconds;
ulong intpart=(ulong) (ms/1000.0d);
ulong fracpart=(ulong) ((ms%1000.0d)*4294967296.0d/1000.0d);
data[pos+3]=(byte) intpart;
data[pos+2]=(byte) (intpart>>8);
data[pos+1]=(byte) (intpart>>16);
data[pos+0]=(byte) (intpart>>24);
data[pos+7]=(byte) fracpart;
data[pos+6]=(byte) (fracpart>>8);
data[pos+5]=(byte) (fracpart>>16);
data[pos+4]=(byte) (fracpart>>24);
}
private static double GetDate(byte[] valor, int posicion)
{
ulong intpart=(uint) (valor[posicion+0]<<24|valor[posicion+1]<<16|valor[posicion+2]<<8|valor[posicion+3]);
ulong fracpart=(uint) (valor[posicion+4]<<24|valor[posicion+5]<<16|valor[posicion+6]<<8|valor[posicion+7]);
// Returns milliseconds; a fraction of 0x80000000 gives 2^31*1000/2^32 = 500.
return intpart*1000uL+(fracpart*1000uL/(1uL<<32));
}
#endregion
#region Serialization functions
#region Override
public override ValidationStatus GetStatus(LicenseValidator context)
{
return default(ValidationStatus);
}
#endregion
#region XML Serialization Methods
protected override bool WriteXml(XmlWriter writer, IXmlContext flags)
{
if(maxTimeOffset!=1200)
writer.WriteAttributeString(StringTable.GetString(-908982807), maxTimeOffset.ToString());
foreach(string host in servers)
{
writer.WriteStartElement(StringTable.GetString(-908950667));
writer.WriteAttributeString(StringTable.GetString(-908950678), host);
writer.WriteEndElement();
}
return true;
}
protected override bool ReadXml(XmlReader reader)
{
servers.Clear();
string value=reader.GetAttribute(StringTable.GetString(-908982807));
if(value!=null)
maxTimeOffset=SupportUtilities.ParseDigits(value);
else
maxTimeOffset=1200;
if(reader.IsEmptyElement)
{
reader.Read();
return true;
}
reader.Read();
while(!reader.EOF)
{
if(reader.IsStartElement())
{
// A server element must have its attribute. Another recognised element goes to ReadChild, and
// anything else is skipped.
if(reader.Name==StringTable.GetString(-908950667))
{
value=reader.GetAttribute(StringTable.GetString(-908950678));
if(value==null)
return false;
servers.AddString(value);
reader.Read();
continue;
}
if(reader.Name==StringTable.GetString(-908950644))
{
if(ReadChild(reader))
continue;
return false;
}
reader.Skip();
}
else
{
reader.Read();
break;
}
}
return true;
}
#endregion
#endregion
}
#endregion
