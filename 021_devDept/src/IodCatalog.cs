/*
 * Holds Iod records in memory and answers drill-down queries over them: patient names, then SOP
 * class names for a patient, then study UIDs, then series UIDs, and finally the matching
 * instances. Each level filters on every key chosen at the levels above it, so callers pass the
 * selections made so far in that order. Matching uses string.Equals, so it is exact and
 * case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Dicom;

#pragma warning disable 1591

internal sealed class IodCatalog
{
    private readonly IList<Iod> items;

    public IodCatalog()
    {
        items = new List<Iod>();
    }

    public void Add(Iod iod)
    {
        items.Add(iod);
    }

    /// <summary>
    /// Names are sorted before Distinct, which keeps the first of each value, so the result stays
    /// sorted with duplicates removed. An empty catalog gives an empty list.
    /// </summary>
    public List<string> GetPatientNames()
    {
        // return only distinct patient names
        return items.OrderBy(iod => iod.PatientName).Select(iod => iod.PatientName).Distinct().ToList();
    }

    public List<string> GetSopClassNames(string patientName)
    {
        // return only distinct classes match selected PatientName
        return items.Where(iod => iod.PatientName.Equals(patientName))
            .OrderBy(iod => iod.SopClassName)
            .Select(iod => iod.SopClassName).Distinct().ToList();
    }

    public List<string> GetStudyUids(string patientName, string sopClassName)
    {
        return items.Where(iod => iod.PatientName.Equals(patientName)).Where(iod => iod.SopClassName.Equals(sopClassName))
            .OrderBy(iod => iod.StudyInstanceUid)
            .Select(iod => iod.StudyInstanceUid).Distinct().ToList();
    }

    public List<string> GetSeriesUids(string patientName, string sopClassName, string studyUid)
    {
        return items.Where(iod => iod.PatientName.Equals(patientName)).Where(iod => iod.SopClassName.Equals(sopClassName))
            .Where(iod => iod.StudyInstanceUid.Equals(studyUid))
            .OrderBy(iod => iod.SeriesInstanceUid)
            .Select(iod => iod.SeriesInstanceUid).Distinct().ToList();
    }

    /// <summary>
    /// Instances are not de-duplicated here, unlike the key lookups. They are ordered by each Iod's
    /// GetOrderValue.
    /// </summary>
    public List<Iod> FindInstances(string patientName, string sopClassName, string studyUid, string seriesUid)
    {
        return items.Where(iod => iod.PatientName.Equals(patientName)).Where(iod => iod.SopClassName.Equals(sopClassName))
            .Where(iod => iod.StudyInstanceUid.Equals(studyUid)).Where(iod => iod.SeriesInstanceUid.Equals(seriesUid))
            .OrderBy(iod => iod.GetOrderValue()).ToList();
    }
}
