using System;
using System.Collections.Generic;


internal static class EvaluationHelper
{
    /// <summary>
    /// Overwrites any existing entries under both keys. The report is wrapped before it is stored.
    /// </summary>
    public static void RecordEvaluation(Dictionary<InternedString, PdfObject> entries, Func<PdfObject, KeyWrapper> wrap, PdfDocument.DocumentInfo info, ChannelLayout layout, decimal version)
    {
        entries[InternedString.nky] = (PdfObject)DocumentFactory.CreateDocument(wrap);
        CachedValue report = XmlReportBuilder.CreateXmlReport(info, version, layout);
        KeyWrapper wrapper = wrap((PdfObject)report);
        entries[InternedString.njf] = (PdfObject)wrapper;
    }
}
