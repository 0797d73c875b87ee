/*
 * Two structs fill their fields from a source object and report their unmanaged size:
 * HeaderMarshaller copies one value, while RecordMarshaller copies four indexed entries, a nested
 * part and a trailing value.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal struct HeaderMarshaller : bvf
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_zEL85JPN6KMM55B2_ejd Payload;

	[SpecialName]
	public int GetSize()
	{
		// Marshal.SizeOf boxes this struct and returns its marshalled size, not its managed size,
		// counting every field declared here.
		return Marshal.SizeOf(this);
	}

	public void LoadFrom(jp source)
	{
		Payload = source.fab();
	}
}
internal struct RecordMarshaller : bkf
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_z3AE9Q3M3LDD4U8KCGGXZ9WEN96QQ_ejd FirstValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_z3AE9Q3M3LDD4U8KCGGXZ9WEN96QQ_ejd SecondValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_z3AE9Q3M3LDD4U8KCGGXZ9WEN96QQ_ejd ThirdValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_z3AE9Q3M3LDD4U8KCGGXZ9WEN96QQ_ejd FourthValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_zER26CQHCPNAC2PS6R6VA99BJWTD53DFJC5G92ADF_ejd Details;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_zC2KSNC23GHTE46Q2HRQT4_ejd Footer;

	[SpecialName]
	public int GetSize()
	{
		return Marshal.SizeOf(this);
	}

	public void Load(mf source)
	{
		// Load assumes fsw has at least four entries; indexes 0 to 3 fill the four value fields in
		// order.
		FirstValue = source.fsw[0];
		SecondValue = source.fsw[1];
		ThirdValue = source.fsw[2];
		FourthValue = source.fsw[3];
		// Details is filled by its own method from the same source rather than by assignment.
		Details.__n82dee8c8480e68a8d85aa248(source);
		Footer = source.ftj;
	}
}
