/*
 * Describes one vertex input element with value equality and copies it to and from a native struct
 * with sequential layout. The managed form holds the semantic name as a string. ToNative copies
 * the name into newly allocated unmanaged ANSI memory and copies the other fields as they are;
 * FromNative reads them back; FreeNative releases that memory. Each ToNative therefore needs one
 * FreeNative on the same native struct once the native side is done with it.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct InputElement : IEquatable<InputElement>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string SemanticName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int SemanticIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ColorValue3 Format;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int AlignedByteOffset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int InputSlot;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public VertexInputRate Classification;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int InstanceDataStepRate;

    public InputElement(string semanticName, int semanticIndex, ColorValue3 format, int inputSlot, int alignedByteOffset, VertexInputRate classification, int instanceDataStepRate)
    {
        SemanticName = semanticName;
        SemanticIndex = semanticIndex;
        Format = format;
        AlignedByteOffset = alignedByteOffset;
        InputSlot = inputSlot;
        Classification = classification;
        InstanceDataStepRate = instanceDataStepRate;
    }

    /// <summary>
    /// Classification defaults to PerVertexData and InstanceDataStepRate to 0.
    /// </summary>
    public InputElement(string semanticName, int semanticIndex, ColorValue3 format, int inputSlot, int alignedByteOffset)
    {
        SemanticName = semanticName;
        SemanticIndex = semanticIndex;
        Format = format;
        AlignedByteOffset = alignedByteOffset;
        InputSlot = inputSlot;
        Classification = VertexInputRate.PerVertexData;
        InstanceDataStepRate = 0;
    }

    /// <summary>
    /// This overload takes no slot and stores 0 in InputSlot.
    /// </summary>
    public InputElement(string semanticName, int semanticIndex, ColorValue3 format, int alignedByteOffset)
    {
        SemanticName = semanticName;
        SemanticIndex = semanticIndex;
        Format = format;
        AlignedByteOffset = alignedByteOffset;
        InputSlot = 0;
        Classification = VertexInputRate.PerVertexData;
        InstanceDataStepRate = 0;
    }

    public static int AppendAlignedOffset()
    {
        // Returns the fixed sentinel -1 rather than a computed offset; it can be passed as
        // alignedByteOffset, and ToNative copies it unchanged.
        return -1;
    }

    public bool Equals(InputElement other)
    {
        // Format and Classification are compared through object.Equals, which boxes them and calls
        // their own Equals; the name comparison is ordinal and accepts null on either side.
        return object.Equals(other.SemanticName, SemanticName) && other.SemanticIndex == SemanticIndex && object.Equals(other.Format, Format) && other.AlignedByteOffset == AlignedByteOffset && other.InputSlot == InputSlot && object.Equals(other.Classification, Classification) && other.InstanceDataStepRate == InstanceDataStepRate;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        // Requires the exact runtime type, so only a boxed InputElement can compare equal.
        if (obj.GetType() != typeof(InputElement)) return false;
        return Equals((InputElement)obj);
    }

    public override int GetHashCode()
    {
        // Uses the same 397 multiply-and-XOR mixing over all seven fields that Equals compares.
        return (((((SemanticName.GetHashCode() * 397 ^ SemanticIndex.GetHashCode()) * 397 ^ Format.GetHashCode()) * 397 ^ AlignedByteOffset.GetHashCode()) * 397 ^ InputSlot.GetHashCode()) * 397 ^ Classification.GetHashCode()) * 397 ^ InstanceDataStepRate.GetHashCode();
    }

    public static bool operator ==(InputElement left, InputElement right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(InputElement left, InputElement right)
    {
        return !left.Equals(right);
    }

    internal void FreeNative(ref NativeInputElement native)
    {
        // Releases the name buffer that ToNative allocated with StringToHGlobalAnsi. The pointer
        // field is not cleared afterwards, so the same struct must not be passed here a second
        // time.
        Marshal.FreeHGlobal(native.SemanticNamePointer);
    }

    internal void FromNative(ref NativeInputElement native)
    {
        // Copies the name into a managed string without freeing the native buffer, so that memory
        // stays with whoever allocated it.
        SemanticName = Marshal.PtrToStringAnsi(native.SemanticNamePointer);
        SemanticIndex = native.SemanticIndex;
        Format = native.Format;
        AlignedByteOffset = native.AlignedByteOffset;
        InputSlot = native.InputSlot;
        Classification = native.Classification;
        InstanceDataStepRate = native.InstanceDataStepRate;
    }

    internal void ToNative(ref NativeInputElement native)
    {
        // Allocates a new unmanaged copy of the name on every call; refilling a struct without
        // first calling FreeNative leaves the earlier buffer unreleased.
        native.SemanticNamePointer = Marshal.StringToHGlobalAnsi(SemanticName);
        native.SemanticIndex = SemanticIndex;
        native.Format = Format;
        native.AlignedByteOffset = AlignedByteOffset;
        native.InputSlot = InputSlot;
        native.Classification = Classification;
        native.InstanceDataStepRate = InstanceDataStepRate;
    }

    /// <summary>
    /// Sequential layout keeps the fields in declaration order for the native side. The struct has
    /// no string fields, so the Unicode CharSet has no effect, and the name travels as a
    /// hand-filled ANSI pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NativeInputElement
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public nint SemanticNamePointer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int SemanticIndex;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ColorValue3 Format;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int AlignedByteOffset;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int InputSlot;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public VertexInputRate Classification;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int InstanceDataStepRate;
    }
}
