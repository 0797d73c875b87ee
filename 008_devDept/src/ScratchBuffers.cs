/*
 * Keeps two byte arrays that are created on first request and returned again on every later
 * request, so repeated work can reuse them instead of allocating each time. GetSmallBuffer yields
 * a 16-byte array and GetLargeBuffer a 162-byte one. Each getter caches its array in a field of
 * this struct, so the cache lives in whichever copy of the struct the call is made on. A nested
 * WorkState value type holds 178 one-byte fields, of which only Slot000 and Slot016 can be reached
 * from outside it. ResetState passes a caller's WorkState by reference to its Reset method. Every
 * field carries an attribute that keeps it out of debugger variable windows.
 */
using System.Diagnostics;

/// <summary>
/// As a value type, ScratchBuffers copies its two array references whenever it is assigned or
/// passed by value, so copies share an array only if it was allocated before the copy was made.
/// Keep it in a local or a writable field and call the getters on that. A call on a readonly field
/// or on a temporary copy stores the new array in the copy, and the next call allocates again.
/// </summary>
internal struct ScratchBuffers
{
	/// <summary>
	/// Cache behind GetSmallBuffer, null until the first call. Because it is internal, other code
	/// in the assembly can read or replace it directly, and the getter then returns whatever array
	/// it holds, without checking its length.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal byte[] SmallBuffer;
	/// <summary>
	/// Cache behind GetLargeBuffer, null until the first call, with the same direct access as
	/// SmallBuffer.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal byte[] LargeBuffer;

	/// <summary>
	/// Returns the same array on every call after the first and never clears it, so a caller sees
	/// whatever bytes the previous user left and must overwrite or clear the range it reads.
	/// </summary>
	public byte[] GetSmallBuffer()
	{
		// The ?? operator tests the field once. If the field is null, the assignment allocates a
		// zero-filled 16-byte array, stores it and evaluates to it; otherwise the stored array
		// comes back untouched. For example, the first call allocates and returns array A, and the
		// second call returns A again without allocating. If two threads reach this line on the
		// same struct while the field is null, each can allocate its own array, and the later
		// store is the one kept.
		return SmallBuffer ?? (SmallBuffer = new byte[16]);
	}

	/// <summary>
	/// Works like GetSmallBuffer but over LargeBuffer, with a 162-byte length on first allocation.
	/// The two getters use separate fields, so the small and large arrays are never the same object
	/// unless a caller assigns one field to the other.
	/// </summary>
	public byte[] GetLargeBuffer()
	{
		// A new byte array is zero-filled, so only the first caller can count on all 162 bytes
		// being zero.
		return LargeBuffer ?? (LargeBuffer = new byte[162]);
	}

	/// <summary>
	/// Takes the WorkState by ref so that Reset runs on the caller's own variable; a by-value
	/// parameter would let Reset act only on a copy discarded at return. The method reads and
	/// writes no field of this ScratchBuffers, so its two cached arrays stay as they are.
	/// </summary>
	internal void ResetState(ref ScratchBuffers.WorkState state)
	{
		state.Reset();
	}

	/// <summary>
	/// A fixed block of 178 byte fields stored inline wherever a WorkState is declared, in a local
	/// or inside a containing object, with no separate heap object of its own. Assigning it or
	/// passing it by value copies all 178 bytes, so changes made through a copy do not reach the
	/// original.
	/// </summary>
	internal struct WorkState
	{
		/// <summary>
		/// Slot000 and Slot016 are the only public slots; code outside WorkState can read or write
		/// just these two, and all other slots are private.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] public byte Slot000;
		/// <summary>
		/// Private slots like this one are reachable only from inside WorkState. Together with the
		/// public ones, they make up the struct's 178 bytes of content, and every copy of a
		/// WorkState carries them along.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot001;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot002;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot003;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot004;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot005;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot006;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot007;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot008;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot009;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot010;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot011;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot012;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot013;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot014;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot015;
		/// <summary>
		/// Under the default sequential layout for structs, one-byte fields need no padding, so
		/// Slot016 sits sixteen bytes after Slot000.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] public byte Slot016;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot017;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot018;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot019;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot020;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot021;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot022;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot023;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot024;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot025;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot026;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot027;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot028;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot029;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot030;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot031;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot032;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot033;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot034;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot035;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot036;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot037;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot038;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot039;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot040;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot041;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot042;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot043;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot044;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot045;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot046;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot047;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot048;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot049;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot050;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot051;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot052;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot053;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot054;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot055;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot056;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot057;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot058;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot059;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot060;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot061;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot062;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot063;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot064;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot065;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot066;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot067;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot068;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot069;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot070;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot071;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot072;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot073;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot074;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot075;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot076;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot077;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot078;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot079;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot080;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot081;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot082;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot083;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot084;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot085;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot086;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot087;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot088;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot089;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot090;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot091;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot092;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot093;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot094;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot095;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot096;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot097;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot098;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot099;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot100;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot101;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot102;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot103;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot104;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot105;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot106;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot107;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot108;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot109;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot110;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot111;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot112;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot113;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot114;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot115;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot116;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot117;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot118;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot119;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot120;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot121;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot122;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot123;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot124;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot125;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot126;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot127;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot128;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot129;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot130;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot131;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot132;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot133;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot134;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot135;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot136;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot137;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot138;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot139;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot140;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot141;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot142;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot143;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot144;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot145;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot146;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot147;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot148;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot149;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot150;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot151;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot152;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot153;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot154;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot155;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot156;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot157;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot158;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot159;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot160;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot161;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot162;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot163;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot164;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot165;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot166;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot167;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot168;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot169;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot170;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot171;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot172;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot173;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot174;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot175;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot176;
		/// <summary>
		/// Slot177 is the last field, which makes 178 slots numbered 000 to 177. Adding or removing
		/// a slot changes the size of every WorkState and of anything that embeds one.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte Slot177;

		/// <summary>
		/// Reached through ScratchBuffers.ResetState, which hands over the caller's variable by
		/// ref. Because this is an instance method on a mutable struct, any field it writes stays
		/// changed only when it is invoked on a variable rather than on a copy.
		/// </summary>
		internal void Reset()
		{
		}
	}
}
