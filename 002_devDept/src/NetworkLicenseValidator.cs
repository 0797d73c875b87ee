/*
 * A serializable license component that chooses between two fixed URLs, depending on whether any
 * configured endpoint answers an HTTP request. Validate and ValidateTree first run
 * CheckHostReachability and store the chosen URL in activeUrl, which GetNotes reports, and then
 * defer to the base class. The endpoint list and maxRetries are saved as XML attributes and child
 * elements, and ReadXml reverses WriteXml. Edits to the endpoint list are forwarded to
 * OnChildChanged through OnEndpointsChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;
using ZaltaVex.Licensing.v5;

[Serializable]
sealed class NetworkLicenseValidator : LicenseComponent, IVersionedItem
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    static readonly List<string> defaultUrls = new List<string>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly DelimitedStringList endpoints = new DelimitedStringList();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    int maxRetries;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string activeUrl;

    static NetworkLicenseValidator()
    {
        defaultUrls.Add(StringTable.plg(-908920897));
        defaultUrls.Add(StringTable.plg(-908919402));
    }

    public NetworkLicenseValidator()
    {
        endpoints.amdb(new ResultEventHandler(OnEndpointsChanged));
    }

    public override string GetTypeTag() => ResourceFormatter.vmg(StringTable.plg(-908933194), Array.Empty<object>());

    public override string GetName2() => StringTable.plg(-908920897);

    public int GetCount()
    {
        return maxRetries;
    }

    public void SetVersion(int a)
    {
        // EnsureEditable runs before the comparison, so even setting the same value goes through
        // its check. albp is called only when the value actually changes.
        EnsureEditable();
        if (maxRetries != a)
        {
            maxRetries = a;
            albp(StringTable.plg(-908938904));
        }
    }

    public DelimitedStringList GetRevision()
    {
        return endpoints;
    }

    public override string GetNotes() => activeUrl ?? StringTable.plg(-908920897);

    public override IList<string> GetWarnings() => defaultUrls;

    protected bool CheckHostReachability(LicenseValidator a)
    {
        // The method gives up early when the qvm option holds or no network interface is up. An
        // empty endpoint list counts as reachable without sending any request.
        if (a.GetOptions().qvm())
            return false;
        if (!NetworkInterface.GetIsNetworkAvailable())
            return false;
        if (endpoints.Count == 0)
            return true;
        {
            // The loop makes maxRetries + 1 passes and stops at the first success; for example,
            // maxRetries 2 with 3 endpoints makes up to 9 requests. new Uri runs outside
            // TryReach's try, so a malformed endpoint string throws out of this method.
            for (var i = 0; i <= maxRetries; i++)
            {
                foreach (string j in endpoints)
                {
                    if (TryReach(new Uri(j), a))
                        return true;
                }
            }
        }

        return false;
    }

    protected internal override void Reset()
    {
        endpoints.__n4aabc7bc2b92af36a50ec67e();
        base.Reset();
    }

    void OnEndpointsChanged(object a, CollectionChangedArgs b)
    {
        OnChildChanged(a, StringTable.plg(-908938542), b);
    }

    public override ValidationResult Validate(LicenseValidator a)
    {
        // A reachable host selects the first default URL and any other result selects the second.
        // The assignment happens before the base call, so GetNotes reflects this run.
        activeUrl = CheckHostReachability(a)
            ? StringTable.plg(-908920897)
            : StringTable.plg(-908919402);

        return base.Validate(a);
    }

    public override ValidationResult ValidateTree(LicenseValidator a)
    {
        activeUrl = CheckHostReachability(a)
            ? StringTable.plg(-908920897)
            : StringTable.plg(-908919402);

        return base.ValidateTree(a);
    }

    protected override bool WriteXml(XmlWriter a, IXmlContext b)
    {
        // When writing for signing, RequireVersion is called before anything is written. The
        // retries attribute is left out when it is 0, and ReadXml treats a missing attribute as 0.
        if (b == IXmlContext.Signing)
            RequireVersion(ProductLicense.Version4);
        if (maxRetries > 0)
            a.WriteAttributeString(StringTable.plg(-908948269), maxRetries.ToString());
        // Each endpoint becomes an empty child element that holds the URL in a single attribute.
        foreach (string i in endpoints)
        {
            a.WriteStartElement(StringTable.plg(-908950667));
            a.WriteAttributeString(StringTable.plg(-908950678), i);
            a.WriteEndElement();
        }

        return true;
    }

    protected override bool ReadXml(XmlReader a)
    {
        string b = a.GetAttribute(StringTable.plg(-908948269));
        {
            if (b == null)
                maxRetries = 0;
            else
                maxRetries = SupportUtilities.ParseDigits(b);
        }
        // Clearing first means reading replaces the endpoints rather than adding to them. An empty
        // element is consumed and returns with no endpoints.
        endpoints.Clear();
        if (a.IsEmptyElement)
        {
            a.Read();
            return true;
        }

        // Item validation is off while loaded entries are added and is turned back on once the
        // loop ends.
        endpoints.SetValidateItems(false);

        a.Read();
        // Endpoint elements are added, and one other known element name is handed to ReadChild.
        // Any other start element is skipped with its content. The first node that is not a start
        // element, normally the closing tag, is consumed and ends the loop.
        while (a.EOF == false)
        {
            if (a.IsStartElement())
            {
                var c = a.Name;
                if (c == StringTable.plg(-908950667))
                {
                    b = a.GetAttribute(StringTable.plg(-908950678));
                    // An endpoint element without the URL attribute makes the whole read return
                    // false.
                    if (b == null)
                        return false;
                    endpoints.AddItem(b);
                    a.Read();
                    continue;
                }
                if (c == StringTable.plg(-908950644))
                {
                    if (ReadChild(a))
                        continue;
                    return false;
                }

                a.Skip();
            }
            else
            {
                a.Read();
                break;
            }
        }

        endpoints.SetValidateItems(true);

        return true;
    }

    bool TryReach(Uri a, LicenseValidator b)
    {
        try
        {
            // Sends a request with a fixed method and user agent through the proxy from
            // DirectoryLocator, with Expect 100-continue off for that service point. Any response
            // counts as reachable and is disposed at once. GetResponse throws on HTTP error
            // statuses, so those go to the catch.
            var c = WebRequest.Create(a) as HttpWebRequest;
            c.Method = StringTable.plg(-908933227);
            c.Proxy = DirectoryLocator.zvd();
            ServicePointManager.FindServicePoint(a, c.Proxy).Expect100Continue = false;
            c.UserAgent = StringTable.plg(-908933233);
            using (c.GetResponse())
            {
                return true;
            }
        }
        catch (Exception d)
        {
            // An exception still counts as reachable when IsProxyError says so. Otherwise it is
            // reported through b.oiq and the method returns false.
            if (SupportUtilities.IsProxyError(d, b))
                return true;
            b.oiq(StringTable.plg(-908947816), this, d, a);
        }

        return false;
    }

    public sealed class ValidatorMarker
    {
        public ValidatorMarker()
        {
        }
    }
}
