/*
 * Event data carrying a validator, a license and a third value, plus a handled flag that handlers
 * can set and the raiser can read back afterwards. The one-argument constructor leaves the license
 * and the third value at their defaults. Apart from the flag, every field is set only by the
 * constructors.
 */
using System;
using System.Diagnostics;

internal sealed class PayloadEventArgs : System.EventArgs
{
    public PayloadEventArgs(ProductLicense a, LicenseValidator b, dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd c)
    {
        this.payload = b;
        this.sourceTag = a;
        this.targetTag = c;
    }

    public PayloadEventArgs(LicenseValidator a)
    {
        this.payload = a;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ProductLicense sourceTag;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private LicenseValidator payload;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd targetTag;

    public ProductLicense GetSourceTag()
    {
        return this.sourceTag;
    }

    public LicenseValidator GetPayload()
    {
        return this.payload;
    }

    public dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd GetTargetTag()
    {
        return this.targetTag;
    }

    public bool IsHandled()
    {
        return this.handled;
    }

    public void SetHandled(bool a)
    {
        this.handled = a;
    }

    /// <summary>
    /// Starts false and changes only through SetHandled.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool handled;
}
