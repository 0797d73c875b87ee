/*
 * Keeps a case-insensitive, lock-guarded cache of parsed Content keyed by path, and falls back to
 * loading an embedded resource on a miss. IodQuery holds a list of DICOM Iod objects and narrows
 * it one level at a time: patient names, then SOP classes for a patient, then study UIDs, then
 * series UIDs, and finally the matching Iods. Each step filters by all the values chosen at the
 * earlier levels, so callers pass along the selections made so far.
 */
#pragma warning disable 109

using System;
using System.Collections.Generic;
using System.Linq;

internal static class ParsedContentCache
{
    /// <summary>
    /// Keys ignore case, so "A.dcm" and "a.dcm" share one entry.
    /// </summary>
    static readonly Dictionary<string, Content> registry = new Dictionary<string, Content>(StringComparer.OrdinalIgnoreCase);
    static readonly object syncRoot = new object();
    static readonly ContentParser factory = new ContentParser();

    public static bool TryGetCached(string path, out Content content)
    {
        content = null;

        // The lookup, the load and the insert all run under one lock, so a second thread asking
        // for the same path waits and then finds the cached entry instead of loading it again.
        lock (syncRoot)
        {
            if (registry.TryGetValue(path, out content))
            {
                return true;
            }

            // Only a successful embedded-resource load is stored, so a path that fails to load is
            // tried again on the next call.
            if (factory.TryLoadEmbeddedResource(path, out content))
            {
                registry[path] = content;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Bypasses the registry, so every call parses the stream again and nothing is cached.
    /// </summary>
    public static Content Load(IStreamReader stream)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        return factory.ParseContent(stream);
    }
}

internal sealed class IodQuery
{
    private readonly IList<devDept.Eyeshot.Dicom.Iod> iods;

    public IodQuery()
    {
        iods = new List<devDept.Eyeshot.Dicom.Iod>();
    }

    public void AddIod(devDept.Eyeshot.Dicom.Iod iod)
    {
        iods.Add(iod);
    }

    public List<string> GetPatientNames()
    {
        // Sorting happens before Distinct, and LINQ to Objects Distinct keeps first-occurrence
        // order, so the result stays sorted.
        return iods.OrderBy(e => e.PatientName).Select(f => f.PatientName).Distinct().ToList();
    }

    public List<string> GetSopClassesForPatient(string userSelectedPatientName)
    {
        // String.Equals here is ordinal and case-sensitive, unlike the registry's case-insensitive
        // keys.
        return iods.Where(e => e.PatientName.Equals(userSelectedPatientName)).OrderBy(f => f.SopClassName).Select(f => f.SopClassName).Distinct().ToList();
    }

    public List<string> GetStudyUidsFor(string userSelectedPatientName, string userSelectedSopClassName)
    {
        return iods.Where(e => e.PatientName.Equals(userSelectedPatientName)).Where(f => f.SopClassName.Equals(userSelectedSopClassName)).OrderBy(f => f.StudyInstanceUid).Select(f => f.StudyInstanceUid).Distinct().ToList();
    }

    public List<string> GetSeriesUids(string userSelectedPatientName, string userSelectedSopClassName, string userSelectedStudyUid)
    {
        return iods.Where(e => e.PatientName.Equals(userSelectedPatientName)).Where(f => f.SopClassName.Equals(userSelectedSopClassName)).Where(f => f.StudyInstanceUid.Equals(userSelectedStudyUid)).OrderBy(f => f.SeriesInstanceUid).Select(f => f.SeriesInstanceUid).Distinct().ToList();
    }

    public List<devDept.Eyeshot.Dicom.Iod> FindMatching(string userSelectedPatientName, string userSelectedSopClassName, string userSelectedStudyUid, string userSelectedSeriesUid)
    {
        // Returns every matching Iod without removing duplicates, ordered by GetPositionZ; slices
        // at z 5, -2 and 0 come back as -2, 0, 5.
        return iods.Where(e => e.PatientName.Equals(userSelectedPatientName)).Where(f => f.SopClassName.Equals(userSelectedSopClassName)).Where(f => f.StudyInstanceUid.Equals(userSelectedStudyUid)).Where(g => g.SeriesInstanceUid.Equals(userSelectedSeriesUid)).OrderBy(h => h.GetPositionZ()).ToList();
    }

}
