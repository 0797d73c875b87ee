/*
 * Fills a caller's map with a default entry, a dictionary whose Type is Default, and an options
 * dictionary with Enabled set to true, overwriting any values already stored under those keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows.Forms;

internal static class MapPopulator {
    public static void RegisterDefaults(Dictionary<PdfName, Expression2> map) {
        PdfDictionary defaultEntry = CreateDefaultEntry();
        map[PdfName.Default] = (Expression2) defaultEntry;

        PdfDictionary options = new PdfDictionary(new Dictionary<PdfName, Expression2> {
            { PdfName.Enabled, BooleanValue.GetTrue() }
        });

        map[PdfName.Options] = (Expression2) options;
    }

    private static PdfDictionary CreateDefaultEntry() {
        return new PdfDictionary(new Dictionary<PdfName, Expression2> {
            { PdfName.Type, PdfName.Default }
        });
    }
}
