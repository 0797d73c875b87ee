/*
 * Guards license validation with the private check fnw, which both overrides consult before
 * deferring to LicenseCheckBase. If it fails, Validate returns a low-severity error result built
 * by the context, and __nf4a06e2dceea437c54e23ed2 returns LicenseStatus.Invalid without calling
 * the base.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.Runtime.CompilerServices;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

[Serializable]
internal sealed class LicenseCheck : LicenseCheckBase
{
    [SpecialName]
    public override string GetTitle()
    {
        // The title is a table string run through the formatter with an empty argument array.
        return MessageFormatter.gqd(StringTable.cyu(1542151172), new object[0]);
    }

    [SpecialName]
    public override string GetIdentifier()
    {
        return StringTable.cyu(1542151387);
    }

    public override ValidationResult Validate(ValidationContext context)
    {
        if (this.fnw(context))
        {
            return base.Validate(context);
        }
        return context.edw(StringTable.cyu(1542151368), this, null, ErrorSeverity.Low, new object[0]);
    }

    public override LicenseStatus __nf4a06e2dceea437c54e23ed2(ValidationContext context)
    {
        if (!this.fnw(context))
        {
            return LicenseStatus.Invalid;
        }
        return base.__nf4a06e2dceea437c54e23ed2(context);
    }
}
