/*
 * Reads and writes a metadata record (eight text fields, three time values, a counted list of
 * name/value properties and two trailing unsigned values) in one fixed order, and separately
 * indexes Iod objects for drill-down lookup. The index narrows step by step: patient names, then
 * SOP class names for a patient, then study UIDs, then series UIDs, and finally the matching Iod
 * objects. Each query only reads the list filled by Add.
 */
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Triangulation.Dicom;

internal sealed class DicomFrameSerializer
{
    public DicomFrameSerializer()
    {
    }

    public static int ReadFrame(WriteContext a, FontFile b, FontFile.FontMetadata c, WriteContext d, ReadState e)
    {
        // Only for Release2004 or later with the feature flag on are the time values and hyperlink
        // base first taken from b.VerticalData, before the stream is read.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, a) && FeatureFlags.IsActive())
        {
            c.EditingTime = b.VerticalData.EditingTime;
            c.CreatedDate = b.VerticalData.CreatedDate;
            c.ModifiedDate = b.VerticalData.ModifiedDate;
            // The hyperlink is copied unchanged when the file version is below 26 or the target
            // version is 26 or more; only a file at 26 or above targeted below 26 (for example
            // file 27, target 25) goes through ConvertChars.
            if ((int)a.FileVersion < 26)
            {
                c.HyperlinkBase = b.VerticalData.HyperlinkBase;
            }
            else if ((int)a.TargetVersion >= 26)
            {
                c.HyperlinkBase = b.VerticalData.HyperlinkBase;
            }
            else
            {
                c.HyperlinkBase = new string(PrimitiveReader.ConvertChars(b.VerticalData.HyperlinkBase.ToCharArray()));
            }
        }

        // Fields are read in the same order WriteFrame emits them, so reordering one method needs
        // the same change in the other.
        ServiceResolver.ReadTrimmedString(a, ref c.Title, 1);
        ServiceResolver.ReadTrimmedString(a, ref c.Subject, 1);
        ServiceResolver.ReadTrimmedString(a, ref c.Author, 1);
        ServiceResolver.ReadTrimmedString(a, ref c.Keywords, 1);
        ServiceResolver.ReadTrimmedString(a, ref c.Comments, 1);
        ServiceResolver.ReadTrimmedString(a, ref c.LastSavedBy, 1);
        ServiceResolver.ReadTrimmedString(a, ref c.RevisionNumber, 1);
        ServiceResolver.ReadTrimmedString(a, ref c.HyperlinkBase, 1);
        c.EditingTime = PrimitiveReader.ReadNumber(a);
        c.CreatedDate = PrimitiveReader.ReadNumber(a);
        c.ModifiedDate = PrimitiveReader.ReadNumber(a);
        ServiceResolver.ReadUShortTyped(a, ref c.PropertyCount, 0);
        // With a zero count no array is allocated, Properties keeps its previous value and the
        // loop below does not run.
        if (c.PropertyCount > 0)
        {
            c.Properties = new FeatureRecord[c.PropertyCount];
        }

        ServiceResolver.ReadUInt16Array(ref c.PropertyCount, c.Properties, (int)CodeTables.RecordSize121, a, e);
        for (int i = 0; i < c.PropertyCount; ++i)
        {
            // Empty slots get a fresh FeatureRecord so Name and Value can be read into it by
            // reference.
            if (c.Properties[i] == null)
            {
                c.Properties[i] = new FeatureRecord();
            }

            ServiceResolver.ReadTrimmedString(a, ref c.Properties[i].Name, 0);
            ServiceResolver.ReadTrimmedString(a, ref c.Properties[i].Value, 0);
        }

        // The two trailing values are read in every case, as WriteFrame writes them.
        ServiceResolver.ReadUInt32Checked(a, ref c.Unknown1, StringResources.GetString(922893828), 0);
        ServiceResolver.ReadUInt32Checked(a, ref c.Unknown2, StringResources.GetString(922893828), 0);

        return 0;
    }

    public static int WriteFrame(WriteContext a, FontFile.FontMetadata b)
    {
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, a))
        {
            FeatureFlags.IsActive();
        }

        Emitter.WriteStringField(StringResources.GetString(923260509), b.Title, a, 1);
        Emitter.WriteStringField(StringResources.GetString(922944171), b.Subject, a, 1);
        Emitter.WriteStringField(StringResources.GetString(922944157), b.Author, a, 1);
        Emitter.WriteStringField(StringResources.GetString(922944144), b.Keywords, a, 1);
        Emitter.WriteStringField(StringResources.GetString(922944129), b.Comments, a, 1);
        Emitter.WriteStringField(StringResources.GetString(922944114), b.LastSavedBy, a, 1);
        Emitter.WriteStringField(StringResources.GetString(922944096), b.RevisionNumber, a, 1);
        Emitter.WriteStringField(StringResources.GetString(922960680), b.HyperlinkBase, a, 1);
        Emitter.WriteNumber(a, StringResources.GetString(922975473), b.EditingTime, 0);
        Emitter.WriteNumber(a, StringResources.GetString(922891522), b.CreatedDate, 0);
        Emitter.WriteNumber(a, StringResources.GetString(922891507), b.ModifiedDate, 0);
        // The count is always written, but the array block is emitted only when it is positive, so
        // an empty list gives no BeginArray/EndArray pair.
        Emitter.WriteUShort(StringResources.GetString(922893126), b.PropertyCount, a, 0);
        if (b.PropertyCount > 0)
        {
            Emitter.BeginArray(StringResources.GetString(922893072), b.PropertyCount, a);
            for (int i = 0; i < b.PropertyCount; ++i)
            {
                Emitter.BeginItem(a);
                Emitter.WriteStringValue(StringResources.GetString(922926451), b.Properties[i].Name, a, 0);
                Emitter.WriteStringValue(StringResources.GetString(923162681), b.Properties[i].Value, a, 0);
                Emitter.EndItem(a);
            }

            Emitter.EndArray(StringResources.GetString(922893072), a);
        }

        Emitter.WriteUInt(StringResources.GetString(922944075), b.Unknown1, a, 0);
        Emitter.WriteUInt(StringResources.GetString(922944060), b.Unknown2, a, 0);
        return 0;
    }
}

internal sealed class DicomSeriesIndex
{
    #region Private fields

    /// <summary>
    /// Holds every Iod passed to Add, duplicates included, in insertion order.
    /// </summary>
    readonly IList<Iod> _loadedIods;

    #endregion

    #region Constructors

    public DicomSeriesIndex()
    {
        _loadedIods = new List<Iod>();
    }

    #endregion

    #region Public Methods

    public void Add(Iod a)
    {
        _loadedIods.Add(a);
    }

    public List<string> GetPatientNames()
    {
        // Sorting before Distinct keeps the result ordered, since Distinct keeps first occurrences
        // in sequence order; names B, A, B give [A, B].
        return _loadedIods.OrderBy(a => a.PatientName).Select(a => a.PatientName).Distinct().ToList();
    }

    public List<string> FindByPatientName(string a_)
    {
        // string.Equals is ordinal and case-sensitive, so "Doe" and "DOE" are different patients;
        // each stored PatientName must be non-null.
        return _loadedIods.Where(c => c.PatientName.Equals(a_)).OrderBy(c => c.SopClassName).Select(c => c.SopClassName).Distinct().ToList();
    }

    public List<string> FindByPatientAndSopClass(string a_, string b_)
    {
        return _loadedIods.Where(e => e.PatientName.Equals(a_)).Where(f => f.SopClassName.Equals(b_)).OrderBy(h => h.StudyInstanceUid).Select(h => h.StudyInstanceUid).Distinct().ToList();
    }

    public List<string> GetSeriesUids(string a_, string b_, string c_)
    {
        return _loadedIods.Where(e => e.PatientName.Equals(a_)).Where(f => f.SopClassName.Equals(b_)).Where(g => g.StudyInstanceUid.Equals(c_)).OrderBy(i => i.SeriesInstanceUid).Select(e => e.SeriesInstanceUid).Distinct().ToList();
    }

    public List<Iod> FindMatchingSeries(string a_, string b_, string c_, string d_)
    {
        // Unlike the other queries this returns the Iod objects themselves, without removing
        // duplicates, ordered by each one's GetSortValue.
        return _loadedIods.Where(a => a.PatientName.Equals(a_)).Where(a => a.SopClassName.Equals(b_)).Where(a => a.StudyInstanceUid.Equals(c_)).Where(a => a.SeriesInstanceUid.Equals(d_)).OrderBy(a => a.GetSortValue()).ToList();
    }

    #endregion
}
