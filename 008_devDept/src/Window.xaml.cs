/// <summary>
/// Stores bytes in a SecureString, one character per byte offset by one; reading a byte copies the
/// string to unmanaged memory that is zeroed and freed in the same call.
/// </summary>
internal sealed class SecureStringValue : SecureValueBase, System.IDisposable {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Security.SecureString storage = new System.Security.SecureString();

    public SecureStringValue() {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetLength() {
        return storage.Length;
    }

    public SecureValueBase CreateNew() {
        return new SecureStringValue();
    }

    public void GetByteAt(int index, out byte value) {
        if (index < 0 || index >= GetLength()) {
            throw new System.ArgumentOutOfRangeException();
        }

        System.IntPtr buffer = System.IntPtr.Zero;
        char stored = '\0';
        try {
            buffer = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(storage);
            // Each stored character is one UTF-16 unit, so the byte at index sits at byte offset
            // index * 2 in the buffer.
            stored = (char)System.Runtime.InteropServices.Marshal.ReadInt16(buffer, index * 2);

            value = FromStoredChar(stored, index);
        } finally {
            NativeMemory.fjg(ref stored);
            if (buffer != System.IntPtr.Zero) {
                // ZeroFreeGlobalAllocUnicode clears the copied characters before releasing the
                // buffer, and this runs even if reading throws.
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(buffer);
            }
        }
    }

    public void SetByteAt(int index, ref byte value) {
        int length = storage.Length;
        while (true) {
            // Writing past the end pads with stored zeros, e.g. with length 2 and index 4,
            // positions 2 and 3 get byte 0 and position 4 gets the value.
            if (length > index) {
                storage.SetAt(index, ToStoredChar(value, index));
                return;
            }
            if (length == index) {
                storage.AppendChar(ToStoredChar(value, length));
                return;
            }
            storage.AppendChar(ToStoredChar(0, length));
            length++;
        }
    }

    private static char ToStoredChar(byte value, int index) {
        // Adding 1 maps byte 0 to char 1 and byte 255 to char 256, and FromStoredChar subtracts it
        // again.
        return (char)(value + 1);
    }

    private static byte FromStoredChar(char value, int index) {
        return (byte)(value - 1);
    }

    public void Clear() {
        storage.Clear();
    }

    public void Dispose() {
        storage.Dispose();
        storage = null;
    }
}
