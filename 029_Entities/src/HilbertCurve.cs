/// <summary>
/// Builds a size×size grid where each cell gets a code made by interleaving bits of its
/// coordinates, then renumbers the codes so the present ones become consecutive ranks.
/// </summary>
internal static class HilbertCurve {
    public static Grid2D<uint> CreateCurveGrid(uint size) {
        int row, col;
        uint order = 0u;
        uint index;
        int x, y;
        uint value, side;
        // Finds the smallest order, at least 1, with 2^order ≥ size; size 3 gives order 2 and side
        // 4.
        do {
            order++;
            side = 1u << (int)order;
        } while (size > side);
        uint gap;
        bool found;
        uint total;
        Grid2D<uint> grid = new Grid2D<uint>((int)size);
        index = 0u;
        for (x = 0; x < (long)(ulong)size; x++) {
            for (y = 0; y < (long)(ulong)size; y++) {
                // Here index/size is x and index%size is y.
                grid[x, y] = InterleaveBits(index / size, index % size, order);
                index++;
            }
        }
        total = side * side;
        gap = 0u;
        for (value = 0u; value < total; value++) {
            found = false;
            for (row = 0; row < (long)(ulong)size; row++) {
                for (col = 0; col < (long)(ulong)size; col++) {
                    if (grid[row, col] == value) {
                        ref uint cell = ref grid[row, col];
                        // gap counts the smaller codes that no cell holds, so subtracting it turns
                        // each code into its rank.
                        cell = cell - gap;
                        found = true;
                        break;
                    }
                }
            }
            if (!found) {
                gap++;
            }
        }
        return grid;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private static uint InterleaveBits(uint first, uint second, uint bitCount) {
        uint result = 0u;
        for (uint bit = 0u; bit < bitCount; bit++) {
            uint mixed = first & 1u ^ second & 1u;
            uint low = first & 1u;
            // Each step appends the XOR bit, then first's bit, so low input bits land highest;
            // first=1, second=0, bitCount=2 gives 12.
            result = (result << 1 | mixed) << 1 | low;
            first >>= 1;
            second >>= 1;
        }
        return result;
    }
}
