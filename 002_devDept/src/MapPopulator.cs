using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows.Forms;

internal static class MapPopulator {
    /// <summary>
    /// Writes the Default and Options entries, replacing any values already stored under those
    /// keys.
    /// </summary>
    public static void RegisterDefaults(Dictionary<PdfName, Element2> map) {
        ValueDictionary defaultEntry = CreateDefaultEntry();
        map[PdfName.Default] = (Element2) defaultEntry;

        ValueDictionary options = new ValueDictionary(new Dictionary<PdfName, Element2> {
            { PdfName.Enabled, BooleanValue.GetTrue() }
        });

        map[PdfName.Options] = (Element2) options;
    }

    private static ValueDictionary CreateDefaultEntry() {
        ValueDictionary entry = new ValueDictionary(new Dictionary<PdfName, Element2> {
            { PdfName.Type, PdfName.Default }
        });
        return entry;
    }
}
