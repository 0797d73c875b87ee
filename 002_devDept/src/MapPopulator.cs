using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows.Forms;

internal static class MapPopulator {
    /// <summary>
    /// Writes the Default and Options entries, replacing any values already stored under those
    /// keys.
    /// </summary>
    public static void RegisterDefaults(Dictionary<PdfName, Expression2> map) {
        ValueDictionary defaultEntry = CreateDefaultEntry();
        map[PdfName.Default] = (Expression2) defaultEntry;

        ValueDictionary options = new ValueDictionary(new Dictionary<PdfName, Expression2> {
            { PdfName.Enabled, BooleanValue.GetTrue() }
        });

        map[PdfName.Options] = (Expression2) options;
    }

    private static ValueDictionary CreateDefaultEntry() {
        ValueDictionary entry = new ValueDictionary(new Dictionary<PdfName, Expression2> {
            { PdfName.Type, PdfName.Default }
        });
        return entry;
    }
}
