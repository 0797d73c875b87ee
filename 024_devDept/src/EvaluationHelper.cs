/*
 * Writes two dictionary entries. Key363 gets a document built by DocumentFactory from the wrap
 * callback, and Key318 gets the wrapped XML report made from the document info, version and
 * layout; existing values under those keys are replaced.
 */
using System;
using System.Collections.Generic;


internal static class EvaluationHelper
{
    public static void RecordEvaluation(Dictionary<InternedString, Expression2> entries, Func<Expression2, KeyWrapper> wrap, PdfDocument.DocumentInfo info, ChannelLayout layout, decimal version)
    {
        entries[InternedString.Key363] = (Expression2)DocumentFactory.CreateDocument(wrap);
        CachedValue report = XmlReportBuilder.CreateXmlReport(info, version, layout);
        KeyWrapper wrapper = wrap((Expression2)report);
        entries[InternedString.Key318] = (Expression2)wrapper;
    }
}
