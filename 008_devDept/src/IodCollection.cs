/*
 * Collects Iod records and answers step-by-step queries: patients, then SOP classes for a patient,
 * then studies, then series, then the matching Iods. Each name list is sorted and free of
 * duplicates.
 */
using devDept.Eyeshot.Control.Dicom;
using System.Collections.Generic;
using System.Linq;

sealed class IodCollection
{
	private readonly IList<Iod> all;

	public IodCollection()
	{
		all = new List<Iod>();
	}

	public void Add(Iod iod)
	{
		all.Add(iod);
	}

	/// <summary>
	/// Sorting comes before Distinct, and Distinct keeps first occurrences in order, so the result
	/// stays sorted. For example, Smith, Adams, Smith becomes Adams, Smith.
	/// </summary>
	public List<string> GetPatientNames() =>
		all.OrderBy((p) => p.PatientName).Select((p) => p.PatientName).Distinct().ToList();

	public List<string> GetSopClassNamesForPatient(string patientName) =>
		all.Where((m) => m.PatientName.Equals(patientName)).OrderBy((t) => t.SopClassName).Select((t) => t.SopClassName).Distinct().ToList();

	public List<string> GetStudyUidsForPatientSop(string patientName, string sopClassName)
	{
		return all
			.Where((d) => d.PatientName.Equals(patientName))
			.Where((d) => d.SopClassName.Equals(sopClassName))
			.OrderBy((d) => d.StudyInstanceUid)
			.Select((d) => d.StudyInstanceUid)
			.Distinct()
			.ToList();
	}

	public List<string> GetSeriesUidsForPatientSopStudy(string patientName, string sopClassName, string studyInstanceUid)
	{
		return all
			.Where((e) => e.PatientName.Equals(patientName))
			.Where((e) => e.SopClassName.Equals(sopClassName))
			.Where((e) => e.StudyInstanceUid.Equals(studyInstanceUid))
			.OrderBy((e) => e.SeriesInstanceUid)
			.Select((e) => e.SeriesInstanceUid)
			.Distinct()
			.ToList();
	}

	/// <summary>
	/// Every filter calls Equals on the stored value, which is an ordinal, case-sensitive match. An
	/// Iod with a null field throws NullReferenceException. The final order comes from akkw().
	/// </summary>
	public List<Iod> FindIods(string patientName,
		string sopClassName,
		string studyInstanceUid,
		string seriesInstanceUid)
	{
		return all
			.Where((h) => h.PatientName.Equals(patientName))
			.Where((h) => h.SopClassName.Equals(sopClassName))
			.Where((h) => h.StudyInstanceUid.Equals(studyInstanceUid))
			.Where((h) => h.SeriesInstanceUid.Equals(seriesInstanceUid))
			.OrderBy((h) => h.akkw())
			.ToList();
	}
}
