/// <summary>
/// Asks a SectionLocator for a corrected start offset and uses it when the locator returns a value
/// above -1. Otherwise the offset passed in is returned unchanged, so 512 stays 512 when Locate
/// returns -1.
/// </summary>
sealed class EexecOffsetAdjuster
{
    private readonly SectionLocator locator;

    public EexecOffsetAdjuster(SectionLocator hintSubrsBuilder)
    {
        this.locator = hintSubrsBuilder;
    }

    public long AdjustOffset(long startOfEncryptedSection, IBaseCommon tokenEnumerator, IByteStream2 from, bool forceBinarySearch)
    {
        long alteredStart = this.locator.Locate(startOfEncryptedSection, tokenEnumerator, from, forceBinarySearch);
        if (alteredStart > -1)
        {
            startOfEncryptedSection = alteredStart;
        }
        return startOfEncryptedSection;
    }
}
