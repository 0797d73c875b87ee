using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Xml;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class LicenseValidator : LicenseItem
{
    private static readonly List<string> statuses;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string status;

    static LicenseValidator()
    {
        LicenseValidator.statuses = new List<string>();
        LicenseValidator.statuses.Add(StringResolver.Lookup(966145188));
        LicenseValidator.statuses.Add(StringResolver.Lookup(966145166));
        LicenseValidator.statuses.Add(StringResolver.Lookup(966145128));
        LicenseValidator.statuses.Add(StringResolver.Lookup(966145126));
        LicenseValidator.statuses.Add(StringResolver.Lookup(966145100));
    }

    public LicenseValidator()
    {
    }

    public override string GetName()
    {
        return Translator.Translate(StringResolver.Lookup(966145106), new object[0]);
    }

    public override string GetVersion()
    {
        return StringResolver.Lookup(966145034);
    }

    public override string GetStatus()
    {
        return this.status ?? StringResolver.Lookup(966145188);
    }

    public override IList<string> GetStatusList()
    {
        return LicenseValidator.statuses;
    }

    public override ZaltaVex.Licensing.v5.ValidationResult ValidateLicense(LicenseValidator2 a)
    {
        this.status = LicenseValidator.DetermineStatus(a);
        return base.ValidateLicense(a);
    }

    private static string DetermineStatus(LicenseValidator2 a)
    {
        if (a.IsRunningAutomated())
        {
            return StringResolver.Lookup(966145100);
        }
        if (!a.IsRunningAsService())
        {
            return StringResolver.Lookup(966145188);
        }
        return StringResolver.Lookup(966145166);
    }

    protected override bool WriteExtra(XmlWriter a, SerializationContext b)
    {
        return true;
    }

    protected override bool ReadExtra(XmlReader a)
    {
        return ReadDefaultExtra(a);
    }

    public sealed class Placeholder
    {
        public Placeholder()
        {
        }
    }
}
