using System;
internal sealed partial class BindingMapBuilder {
    /// <summary>
    /// Converts the builder's current value to a 32-bit unsigned number according to its kind tag,
    /// then passes it back to the builder as an Int32Value.
    /// </summary>
    private static void AssignFrom(BindingMapBuilder builder, TypedValue value) {
        TypedValue current = builder.aord();
        uint result;
        switch (current.erx()) {
        case 0:
            var pointer = ((PointerValue)current).dyj();
            // On 32-bit processes the pointer's bits are reinterpreted without overflow checks; on
            // 64-bit, values above uint.MaxValue throw OverflowException.
            if (IntPtr.Size == 4) {
                result = (uint)(int)pointer;
            } else {
                result = checked((uint)(ulong)(long)pointer);
            }
            break;
        case 1:
            result = (uint)((Int32Value)current).dsj();
            break;
        case 8:
            // Negative values throw here, e.g. -1.
            result = checked((uint)((Int16Value)current).dnq());
            break;
        case 13:
            result = checked((uint)(ulong)((Int64Value)current).eip());
            break;
        case 19:
            // Convert.ToUInt64 rounds to even (2.5 becomes 2) and throws on negative input.
            result = checked((uint)Convert.ToUInt64(((DoubleValue)current).duo()));
            break;
        default:
            throw new InvalidOperationException();
        }
        // The cast keeps the bits, so 4294967295 is stored as -1.
        builder.aovz(new Int32Value((int)result));
    }
    private void SetUnsigned(uint value) {
        unsignedValue = new uint?(value);
    }
}
