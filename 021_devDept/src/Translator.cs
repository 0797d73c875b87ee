using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using devDept.Eyeshot.Dicom;
using static devDept.Eyeshot.Environment;
using devDept.Eyeshot;

internal sealed class Translator
{
    private Translator()
    {
    }

    private static readonly Localizer localizer = new Localizer(StringResolver.Lookup(966161918));

    public static Localizer GetTranslator()
    {
        return localizer;
    }

    public static string Translate(string text, object[] args)
    {
        return localizer.Localize(text, true, args);
    }

    public static void TranslateObject(object target, bool recursive, object[] args)
    {
        localizer.ApplyToObject(target, true, recursive, args);
    }

    public static void TranslateControl(System.Windows.Forms.Control control, bool recursive, object[] args)
    {
        localizer.ApplyToControl(control, true, recursive, args);
    }
}
