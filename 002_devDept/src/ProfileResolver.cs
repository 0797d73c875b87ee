/*
 * Wraps a name-to-section dictionary and caches its first section. Glyph lookup and name lookup
 * both go to that cached section, and GetFirstMeasure returns the first section's matrix, or
 * identity when the dictionary is empty.
 */
using System.Collections.Generic;

internal sealed class ProfileResolver
{
    private readonly ArchiveHeader owner;
    private readonly IReadOnlyDictionary<string, Section> profiles;
    /// <summary>
    /// This is the first section in the dictionary's enumeration, cached once in the constructor;
    /// it is null when the dictionary is empty.
    /// </summary>
    private readonly Section firstProfile;

    public ProfileResolver(ArchiveHeader header, IReadOnlyDictionary<string, Section> sections)
    {
        owner = header;
        // A null dictionary throws ArgumentNullException, while an empty one is accepted.
        profiles = sections ?? throw new System.ArgumentNullException(StringTable.Get(-908891979));

        foreach (Section section in sections.Values)
        {
            firstProfile = section;
            break;
        }
    }

    public ArchiveHeader GetOwner() => owner;

    public IReadOnlyDictionary<string, Section> GetProfiles() => profiles;

    public Section GetFirstProfile() => firstProfile;

    public PdfMatrix GetFirstMeasure()
    {
        foreach (Section section in GetProfiles().Values)
        {
            return section.GetMatrix();
        }

        return PdfMatrix.Identity;
    }

    /// <summary>
    /// With an empty dictionary firstProfile is null, so this method and LookupName need at least
    /// one section.
    /// </summary>
    public PdfRectangle? FindOffset(string key) => GetFirstProfile().FindGlyph(key);

    public string LookupName(int index)
    {
        Section section = GetFirstProfile();
        if (section.GetNames() != null)
        {
            return section.GetNames().GetAt(index);
        }
        // When the first section has no name list, a fixed fallback string is returned.
        return StringTable.Get(-908918652);
    }
}
