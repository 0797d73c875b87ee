/// <summary>
/// Uses MarkerSnapper's snapped position when it is above -1 and otherwise returns the input
/// offset. For example, a snap result of -1 for offset 500 yields 500.
/// </summary>
internal sealed class OffsetResolver {
    private readonly MarkerSnapper snapper;
    public OffsetResolver(MarkerSnapper markerSnapper) {
        snapper = markerSnapper;
    }
    public long ResolveOffset(long offset, IClockSource clock, ByteReader reader, bool flag) {
        long snapped = snapper.SnapPosition(offset, clock, reader, flag);
        if (snapped > -1L) {
            offset = snapped;
        }
        return offset;
    }
}
