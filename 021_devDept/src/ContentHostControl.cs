/*
 * Holds a control that shows its Text either as a web page or as plain label text, and a licence
 * requirement that checks internet access. At run time the Text setter chooses the display.
 * Strings that CompatibilityHelper treats as remote locations go to a lazily created HtmlView; all
 * others go to a lazily created DropShadowLabel. Both children stay in Controls, with the active
 * one brought to the front. NetworkRequirement records during validation whether any listed URI
 * answered, and stores its retry count and URI list as XML.
 */
using System;
using System.Windows.Forms;

internal sealed class ContentHostControl : Control
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private HtmlView htmlView;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Label label;

    /// <summary>
    /// Chooses which child the Text getter reads and whether OnPaint forwards a pending print
    /// message to the HtmlView.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool showingHtml;

    /// <summary>
    /// Set by WndProc for message 0x317 and cleared by the next OnPaint.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool printRequested;

    public ContentHostControl()
    {
        // Lets BackColor take a partly transparent colour.
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Exceptions from disposing the HtmlView are swallowed, so the label is still disposed
        // afterwards.
        if (htmlView != null)
        {
            try
            {
                htmlView.Dispose();
                htmlView = null;
            }
            catch
            {
            }
        }

        if (label != null)
        {
            label.Dispose();
            label = null;
        }
    }

    public override string Text
    {
        get
        {
            // In the designer only base.Text is used, and the setter never creates a child control
            // there.
            if (DesignMode)
            {
                return base.Text;
            }
            else
            {
                if (showingHtml && htmlView != null)
                {
                    return htmlView.wxl;
                }
                else if (label != null)
                {
                    return label.Text;
                }

                // Neither child exists yet, because Text has not been set at run time.
                return null;
            }
        }

        set
        {
            if (DesignMode)
            {
                base.Text = value;
                Invalidate();
            }
            else
            {
                // Both branches run under one lock, so concurrent setters cannot interleave child
                // creation with the showingHtml switch.
                lock (this)
                {
                    if (CompatibilityHelper.IsRemoteLocation(value))
                    {
                        // The view is created once and reused. Switching to the label leaves the
                        // view in Controls behind it.
                        if (!showingHtml && htmlView == null)
                        {
                            htmlView = new HtmlView();
                            htmlView.Dock = DockStyle.Fill;
                            Controls.Add(htmlView);
                        }

                        showingHtml = true;
                        htmlView.BringToFront();
                        // BuildResourceUri receives the text together with the LicenseValidator2
                        // instance of the calling thread.
                        htmlView.lmf(CompatibilityHelper.BuildResourceUri(value, LicenseValidator2.GetThreadInstance()).ToString());
                    }
                    else
                    {
                        EnsureLabel();
                        showingHtml = false;
                        label.BringToFront();
                        label.Text = value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// BackColor is copied only here, at creation. ForeColor and Font are kept in step later by
    /// OnForeColorChanged and OnFontChanged.
    /// </summary>
    private void EnsureLabel()
    {
        if (label == null)
        {
            label = new DropShadowLabel();
            label.BackColor = BackColor;
            label.ForeColor = ForeColor;
            label.Font = Font;
            label.Dock = DockStyle.Fill;
            Controls.Add(label);
        }
    }

    protected override void WndProc(ref Message m)
    {
        if (m.Msg == 0x317)
        {
            printRequested = true;
        }

        base.WndProc(ref m);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (printRequested)
        {
            // Only the HtmlView is sent the message; while the label is showing, the flag is just
            // cleared.
            if (showingHtml)
            {
                // The HDC of this control's Graphics is handed to the HtmlView handle through
                // NativeMethods.izu. It must be released before e.Graphics draws anything else.
                IntPtr hdc = e.Graphics.GetHdc();
                NativeMethods.izu(htmlView.Handle, 0x317, hdc, (IntPtr)(0x0016));
                e.Graphics.ReleaseHdc(hdc);
            }

            printRequested = false;
        }

        // In the designer preview, a remote location is shown as a fixed placeholder text, and any
        // other text is drawn wrapped inside the control's bounds.
        if (DesignMode)
        {
            if (CompatibilityHelper.IsRemoteLocation(base.Text))
            {
                System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(ForeColor);
                try
                {
                    e.Graphics.DrawString(StringResolver.Lookup(966155348), Font, brush, 0f, 0f, System.Drawing.StringFormat.GenericDefault);
                }
                finally
                {
                    brush.Dispose();
                }
            }
            else
            {
                System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(ForeColor);
                try
                {
                    e.Graphics.DrawString(base.Text, Font, brush, new System.Drawing.RectangleF(0f, 0f, Width, Height), System.Drawing.StringFormat.GenericDefault);
                }
                finally
                {
                    brush.Dispose();
                }
            }
        }
    }

    protected override void OnForeColorChanged(EventArgs e)
    {
        if (label != null)
        {
            label.ForeColor = ForeColor;
        }

        base.OnForeColorChanged(e);
    }

    protected override void OnFontChanged(EventArgs e)
    {
        if (label != null)
        {
            label.Font = Font;
        }

        base.OnFontChanged(e);
    }
}

[Serializable()]
internal sealed class NetworkRequirement : LicenseItem, ILicensable
{
    /// <summary>
    /// Holds the two possible status texts. ValidateLicense and ValidateEvaluation set lastStatus
    /// to one of these same lookups.
    /// </summary>
    private static readonly System.Collections.Generic.List<string> statusTexts;

    /// <summary>
    /// Number of extra rounds over the URI list after the first; 0 means a single round.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int retryCount;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string lastStatus;

    static NetworkRequirement()
    {
        statusTexts = new System.Collections.Generic.List<string>();
        statusTexts.Add(StringResolver.Lookup(966152555));
        statusTexts.Add(StringResolver.Lookup(966155074));
    }

    /// <summary>
    /// Initialised before the constructor body runs, so the change handler can be attached in the
    /// constructor.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly FeatureList uriList = new FeatureList();
    public NetworkRequirement()
    {
        uriList.wsp(OnUriListChanged);
    }

    public override string GetDisplayName()
    {
        return Translator.Translate(StringResolver.Lookup(966156594));
    }

    public override string GetIdentifier()
    {
        return StringResolver.Lookup(966152555);
    }

    public int GetRetryCount()
    {
        return retryCount;
    }

    public void SetRetryCount(int value)
    {
        // vsb runs on every call; vrc runs only when the value actually changes.
        vsb();
        if (retryCount != value)
        {
            retryCount = value;
            vrc(StringResolver.Lookup(966137788));
        }
    }

    public FeatureList GetUriList()
    {
        return uriList;
    }

    public override string GetLastStatus()
    {
        // Before any validation, lastStatus is null and the first status text is returned.
        return lastStatus ?? StringResolver.Lookup(966152555);
    }

    public override System.Collections.Generic.IList<string> GetStatusTexts()
    {
        return statusTexts;
    }

    /// <summary>
    /// Checks in this order. It returns false when jml() on the options is true or no network
    /// interface is available, and true when no URIs are configured. Otherwise it returns true at
    /// the first URI that ProbeUri accepts. Example: retryCount 2 with three URIs allows up to nine
    /// probes before returning false.
    /// </summary>
    protected bool HasInternetAccess(LicenseValidator2 validator)
    {
        if (validator.GetOptions().jml())
        {
            return false;
        }

        if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
        {
            return false;
        }

        if (uriList.Count == 0)
        {
            return true;
        }

        for (int attempt = 0; attempt <= retryCount; attempt++)
        {
            foreach (string uri in uriList)
            {
                if (ProbeUri(new Uri(uri), validator))
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected internal override void Prepare()
    {
        uriList.Prepare();
        base.Prepare();
    }

    private void OnUriListChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
    {
        vrb(sender, StringResolver.Lookup(966136838), e);
    }

    public override ZaltaVex.Licensing.v5.ValidationResult ValidateLicense(LicenseValidator2 validator)
    {
        lastStatus = HasInternetAccess(validator) ? StringResolver.Lookup(966152555) : StringResolver.Lookup(966155074);

        return base.ValidateLicense(validator);
    }

    public override ZaltaVex.Licensing.v5.ValidationResult ValidateEvaluation(LicenseValidator2 validator)
    {
        lastStatus = HasInternetAccess(validator) ? StringResolver.Lookup(966152555) : StringResolver.Lookup(966155074);

        return base.ValidateEvaluation(validator);
    }

    /// <summary>
    /// Under the Signing context, vsi is called before anything is written.
    /// </summary>
    protected override bool WriteXml(System.Xml.XmlWriter writer, SerializationContext context)
    {
        if (context == SerializationContext.Signing)
        {
            vsi(DocumentItem.wfw);
        }

        // A zero retry count is not written; ReadXml reads a missing attribute back as 0.
        if (retryCount > 0)
        {
            writer.WriteAttributeString(StringResolver.Lookup(966142471), retryCount.ToString());
        }

        foreach (string uri in uriList)
        {
            writer.WriteStartElement(StringResolver.Lookup(966141345));
            writer.WriteAttributeString(StringResolver.Lookup(966141374), uri);
            writer.WriteEndElement();
        }

        return true;
    }

    protected override bool ReadXml(System.Xml.XmlReader reader)
    {
        string value = reader.GetAttribute(StringResolver.Lookup(966142471));
        retryCount = (value == null) ? 0 : CompatibilityHelper.ParseDigits(value);
        uriList.Clear();
        // A self-closing element has no URI children, so it is consumed and the list is left
        // empty.
        if (reader.IsEmptyElement)
        {
            reader.Read();
            return true;
        }

        // The calls wvu(false) and wvu(true) bracket the URI additions made while reading.
        uriList.wvu(false);
        reader.Read();
        while (!reader.EOF)
        {
            if (reader.IsStartElement())
            {
                string name = reader.Name;
                if (name == StringResolver.Lookup(966141345))
                {
                    value = reader.GetAttribute(StringResolver.Lookup(966141374));
                    if (value == null)
                    {
                        return false;
                    }

                    uriList.wvv(value);
                    reader.Read();
                }
                else if (name == StringResolver.Lookup(966141272))
                {
                    if (!vry(reader))
                    {
                        return false;
                    }
                }
                else
                {
                    reader.Skip();
                }
            }
            else
            {
                // The first node that is not a start element, normally the closing tag, is
                // consumed and ends the loop.
                reader.Read();
                break;
            }
        }

        uriList.wvu(true);
        return true;
    }

    /// <summary>
    /// Any response GetResponse returns counts as reachable and is disposed at once. GetResponse
    /// throws for HTTP error statuses, so those end in the catch block.
    /// </summary>
    private bool ProbeUri(Uri uri, LicenseValidator2 validator)
    {
        try
        {
            System.Net.HttpWebRequest request = System.Net.WebRequest.Create(uri) as System.Net.HttpWebRequest;
            request.Method = StringResolver.Lookup(966156561);
            request.Proxy = NetworkSettings.GetProxy();
            // Expect100Continue is turned off on the service point shared by this URI and proxy.
            System.Net.ServicePointManager.FindServicePoint(uri, request.Proxy).Expect100Continue = false;
            request.UserAgent = StringResolver.Lookup(966156523);
            using (request.GetResponse())
            {
                return true;
            }
        }
        catch (Exception ex)
        {
            // An exception that CompatibilityHelper classifies as a proxy error still counts as
            // reachable. Any other exception is reported to the validator with the URI, and the
            // probe returns false.
            if (CompatibilityHelper.IsProxyError(ex, validator))
            {
                return true;
            }
            else
            {
                validator.ReportError(StringResolver.Lookup(966142028), this, ex, uri);
            }
        }

        return false;
    }

    public sealed class RequirementMarker
    {
        public RequirementMarker()
        {
        }
    }
}

internal sealed class EmptyHelper
{
    public EmptyHelper()
    {
    }
}
