using System;
using System.Xml;
using ZaltaVex.Licensing.v5;

// Stand-in: the trial licence (its trial period, trial mode and the time used of it) is not in the
// code base; this refuses every key/caller/trial. The trial is always expired and never
// activated, it never validates, and it is neither read from nor written to a licence file.
[Serializable]
internal sealed class ProductLicense2 : AttributedElement
{
    public override string GetProductCode() => throw new NotSupportedException();

    public override string GetDefaultName() => throw new NotSupportedException();

    protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions options) => throw new NotSupportedException();

    protected override bool ReadSpecificContent(XmlReader reader) => throw new NotSupportedException();

    public override ValidationResult Validate(LicenseSession session)
    {
        return ValidationResult.Invalid;
    }

    public bool IsActivated()
    {
        return false;
    }

    public bool IsTrialRunning()
    {
        return false;
    }

    public TrialMode GetTrialMode()
    {
        return TrialMode.AtATime;
    }

    /// <summary>
    /// No trial time is left: the trial length is zero and the time used is the largest there is.
    /// </summary>
    public long GetTrialSeconds()
    {
        return 0L;
    }

    public long GetElapsedSeconds()
    {
        return long.MaxValue;
    }

    /// <summary>
    /// There is no running trial to watch.
    /// </summary>
    public LicenseDetails GetDetails()
    {
        return null;
    }
}
