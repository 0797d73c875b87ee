/// <summary>
/// Entry of kind 3 holding a minimum and maximum; the setters do not check that the minimum is at
/// most the maximum.
/// </summary>
internal sealed class RangeEntry : EntryBase {
    private int minValue;

    private int maxValue;

    public RangeEntry() {
    }

    public int GetMinValue() {
        return minValue;
    }

    public void SetMinValue(int value) {
        minValue = value;
    }

    public int GetMaxValue() {
        return maxValue;
    }

    public void SetMaxValue(int value) {
        maxValue = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override byte GetKind() {
        return 3;
    }
}
