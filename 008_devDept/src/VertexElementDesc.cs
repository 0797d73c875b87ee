/*
 * Describes one vertex input element (semantic name and index, format, input slot, byte offset,
 * classification and instance step rate) and copies it to and from the native layout
 * VertexElementNative. WriteNative stores a name pointer from
 * StringMarshaller.StringToHGlobalAnsi, which FreeNative releases with Marshal.FreeHGlobal, so
 * each write needs one matching free. ReadNative turns a zero pointer back into null. Equality,
 * hashing and the operators all compare the seven fields.
 */
using System;
using System.Runtime.InteropServices;

internal struct VertexElementDesc : System.IEquatable<VertexElementDesc>
{
	public string SemanticName;
	public int SemanticIndex;
	public BlockHeader Format;
	public int InputSlot;
	public int ByteOffset;
	public InputClassification Classification;
	public int InstanceStepRate;
	public VertexElementDesc(string semanticName, int semanticIndex, BlockHeader format, int byteOffset, int inputSlot, InputClassification classification, int instanceStepRate)
	{
		this.SemanticName = semanticName;
		this.SemanticIndex = semanticIndex;
		this.Format = format;
		this.InputSlot = inputSlot;
		this.ByteOffset = byteOffset;
		this.Classification = classification;
		this.InstanceStepRate = instanceStepRate;
	}

	/// <summary>
	/// The parameter order puts byteOffset before inputSlot; classification defaults to
	/// PerVertexData with step rate 0.
	/// </summary>
	public VertexElementDesc(string semanticName, int semanticIndex, BlockHeader format, int byteOffset, int inputSlot)
	{
		this.SemanticName = semanticName;
		this.SemanticIndex = semanticIndex;
		this.Format = format;
		this.InputSlot = inputSlot;
		this.ByteOffset = byteOffset;
		this.Classification = InputClassification.PerVertexData;
		this.InstanceStepRate = 0;
	}

	public VertexElementDesc(string semanticName, int semanticIndex, BlockHeader format, int inputSlot)
	{
		this.SemanticName = semanticName;
		this.SemanticIndex = semanticIndex;
		this.Format = format;
		this.InputSlot = inputSlot;
		// This constructor takes no offset and stores -1, the value GetAppendOffset returns.
		this.ByteOffset = -1;
		this.Classification = InputClassification.PerVertexData;
		this.InstanceStepRate = 0;
	}

	internal void FreeNative(ref VertexElementDesc.VertexElementNative native)
	{
		native.FreeSemanticName();
	}

	internal void ReadNative(ref VertexElementDesc.VertexElementNative native)
	{
		this.SemanticName = native.SemanticNamePtr == System.IntPtr.Zero ? null : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(native.SemanticNamePtr);
		this.SemanticIndex = native.SemanticIndex;
		this.Format = native.Format;
		this.InputSlot = native.InputSlot;
		this.ByteOffset = native.ByteOffset;
		this.Classification = native.Classification;
		this.InstanceStepRate = native.InstanceStepRate;
	}

	internal void WriteNative(ref VertexElementDesc.VertexElementNative native)
	{
		native.SemanticNamePtr = this.SemanticName == null ? System.IntPtr.Zero : StringMarshaller.StringToHGlobalAnsi(this.SemanticName);
		native.SemanticIndex = this.SemanticIndex;
		native.Format = this.Format;
		native.InputSlot = this.InputSlot;
		native.ByteOffset = this.ByteOffset;
		native.Classification = this.Classification;
		native.InstanceStepRate = this.InstanceStepRate;
	}

	public static int GetAppendOffset()
	{
		return -1;
	}

	public bool Equals(VertexElementDesc other)
	{
		// object.Equals treats two null names as equal and a single null name as different.
		return object.Equals(other.SemanticName, this.SemanticName) && other.SemanticIndex == this.SemanticIndex && object.Equals(other.Format, this.Format) && other.InputSlot == this.InputSlot && other.ByteOffset == this.ByteOffset && object.Equals(other.Classification, this.Classification) && other.InstanceStepRate == this.InstanceStepRate;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) {
			return false;
		}
		// Only an object whose runtime type is exactly VertexElementDesc can be equal; any other
		// type returns false before the cast.
		if (!(obj.GetType() == typeof(VertexElementDesc))) {
			return false;
		}
		return this.Equals((VertexElementDesc)obj);
	}

	public override int GetHashCode()
	{
		// Mixes the fields in Equals order with multiplier 397, so equal values hash alike. A null
		// name adds 0, and the int arithmetic wraps in the default unchecked context.
		int hashCode = this.SemanticName != null ? this.SemanticName.GetHashCode() : 0;
		hashCode = (hashCode * 397 ^ this.SemanticIndex.GetHashCode());
		hashCode = (hashCode * 397 ^ this.Format.GetHashCode());
		hashCode = (hashCode * 397 ^ this.InputSlot.GetHashCode());
		hashCode = (hashCode * 397 ^ this.ByteOffset.GetHashCode());
		hashCode = (hashCode * 397 ^ this.Classification.GetHashCode());
		return hashCode * 397 ^ this.InstanceStepRate.GetHashCode();
	}

	public static bool operator ==(VertexElementDesc left, VertexElementDesc right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(VertexElementDesc left, VertexElementDesc right)
	{
		return !left.Equals(right);
	}

    internal struct VertexElementNative
  {
		public System.IntPtr SemanticNamePtr;
		public int SemanticIndex;
		public BlockHeader Format;
		public int InputSlot;
		public int ByteOffset;
		public InputClassification Classification;
		public int InstanceStepRate;
		/// <summary>
		/// Releases only the name pointer; a zero pointer means nothing was allocated and is
		/// skipped.
		/// </summary>
		internal void FreeSemanticName()
		{
			if (this.SemanticNamePtr != System.IntPtr.Zero) {
				System.Runtime.InteropServices.Marshal.FreeHGlobal(this.SemanticNamePtr);
			}
		}
	}
}
