/// <summary>
/// Writes chains of formatted entity records to the exporter's stream writer and returns the id of
/// the last record, which callers can use as a reference. Each record is obtained from
/// exporter.WriteEntity, which returns a new id and fills a prefix string, then gets a formatted
/// body and a shared terminator appended before being written as one line. Later records embed the
/// ids of earlier ones, so the write order fixes the reference graph. The summary and detailed
/// writers open with the same three-number record and close with the same record type, and the
/// single-value writer emits one name/value record. All three return 0 without writing when the
/// exporter has no writer.
/// </summary>
internal sealed class ValueReader
{
    public ValueReader()
    {
    }

    /// <summary>
    /// Writes seven records, each after the first referencing the id of the one before it, and
    /// returns the seventh id.
    /// </summary>
    internal static int WriteSummaryReport(double[] values, StepExporter exporter)
    {
        System.IO.StreamWriter sw = exporter.GetWriter();
        // No writer means no records are created and 0 is returned in place of an id.
        if (sw == null)
            return 0;

        string str;
        string eref = string.Empty;
        // The prefix returned through eref must come before the body; the terminator is appended
        // only after the body.
        int eid1 = exporter.WriteEntity(StringResources.GetString(923167120), ref eref);
        // Reads values[0] through values[2], so the array needs at least three elements, each
        // formatted through ToStringStep.
        str = string.Format(StringResources.GetString(923167100), StepTranslator.ExtensionMethodsStep.ToStringStep(values[0]), StepTranslator.ExtensionMethodsStep.ToStringStep(values[1]), StepTranslator.ExtensionMethodsStep.ToStringStep(values[2]));
        eref += str;
        eref += StringResources.GetString(923167892);
        sw.WriteLine(eref);
        string nref = string.Empty;
        int nid = exporter.WriteEntity(StringResources.GetString(923167082), ref nref);
        // Links this record to the first one through its id, and every later step links likewise
        // to its predecessor's id.
        str = string.Format(StringResources.GetString(923167049), eid1);
        nref += str;
        nref += StringResources.GetString(923167892);
        sw.WriteLine(nref);
        string axref = string.Empty;
        int axid = exporter.WriteEntity(StringResources.GetString(923167038), ref axref);
        str = string.Format(StringResources.GetString(923167011), nid);
        axref += str;
        axref += StringResources.GetString(923167892);
        sw.WriteLine(axref);
        string bxref = string.Empty;
        int bxid = exporter.WriteEntity(StringResources.GetString(923166999), ref bxref);
        str = string.Format(StringResources.GetString(923167049), axid);
        bxref += str;
        bxref += StringResources.GetString(923167892);
        sw.WriteLine(bxref);
        string cxref = string.Empty;
        int cxid = exporter.WriteEntity(StringResources.GetString(923166968), ref cxref);
        str = string.Format(StringResources.GetString(923166939), bxid);
        cxref += str;
        cxref += StringResources.GetString(923167892);
        sw.WriteLine(cxref);
        string dxref = string.Empty;
        int dxid = exporter.WriteEntity(StringResources.GetString(923166926), ref dxref);
        str = string.Format(StringResources.GetString(923167049), cxid);
        dxref += str;
        dxref += StringResources.GetString(923167892);
        sw.WriteLine(dxref);
        string exref = string.Empty;
        int exid = exporter.WriteEntity(StringResources.GetString(923166892), ref exref);
        str = string.Format(StringResources.GetString(923166939), dxid);
        exref += str;
        exref += StringResources.GetString(923167892);
        sw.WriteLine(exref);
        // Only the last id escapes; the intermediate ids are used only inside the chain.
        return exid;
    }

    /// <summary>
    /// Writes four records: the three-number record, a bodiless record, a record combining both
    /// with the scale, and a closing record that references it.
    /// </summary>
    internal static int WriteDetailedReport(double[] values, StepExporter exporter, double scale)
    {
        System.IO.StreamWriter sw = exporter.GetWriter();
        if (sw == null)
            return 0;

        string str;
        string gref = string.Empty;
        int gid1 = exporter.WriteEntity(StringResources.GetString(923167120), ref gref);
        str = string.Format(StringResources.GetString(923167100), StepTranslator.ExtensionMethodsStep.ToStringStep(values[0]), StepTranslator.ExtensionMethodsStep.ToStringStep(values[1]), StepTranslator.ExtensionMethodsStep.ToStringStep(values[2]));
        gref += str;
        gref += StringResources.GetString(923167892);
        sw.WriteLine(gref);
        string href = string.Empty;
        int hid = exporter.WriteEntity(StringResources.GetString(923166855), ref href);
        // This record gets neither a formatted body nor the terminator, only the prefix filled by
        // WriteEntity.
        sw.WriteLine(href);
        string ihref = string.Empty;
        int ihid = exporter.WriteEntity(StringResources.GetString(923166800), ref ihref);
        // References the bodiless record first, then the formatted scale, then the three-number
        // record.
        str = string.Format(StringResources.GetString(923166778), hid, StepTranslator.ExtensionMethodsStep.ToStringStep(scale), gid1);
        ihref += str;
        ihref += StringResources.GetString(923167892);
        sw.WriteLine(ihref);
        string jref = string.Empty;
        int jid = exporter.WriteEntity(StringResources.GetString(923166892), ref jref);
        str = string.Format(StringResources.GetString(923166939), ihid);
        jref += str;
        jref += StringResources.GetString(923167892);
        sw.WriteLine(jref);
        return jid;
    }

    /// <summary>
    /// Writes one record whose body formats the given name and integer, and returns its id.
    /// </summary>
    internal static int WriteSingleValue(string name, int value, StepExporter exporter)
    {
        System.IO.StreamWriter sw = exporter.GetWriter();
        if (sw == null)
            return 0;

        string str;
        string kref = string.Empty;
        int kid = exporter.WriteEntity(StringResources.GetString(923166733), ref kref);
        str = string.Format(StringResources.GetString(923166696), name, value);
        kref += str;
        kref += StringResources.GetString(923167892);
        sw.WriteLine(kref);
        return kid;
    }
}
