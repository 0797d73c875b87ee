#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Win32;

[EditorBrowsable(EditorBrowsableState.Never)]
internal static class SecurityConfig
{
    #region Fields

    static Type symmetricAlgorithmType;
    static int nonInteractiveState;
    static int winCeState;
    static int rijndaelState;
    static readonly bool securityRestricted;

    #endregion

    #region Constructors

    /// <summary>
    /// The type loaded from the named assembly is preferred. If that assembly is missing or
    /// invalid, the code falls back to RijndaelManaged, or to RijndaelTransformFactory when
    /// RijndaelManaged cannot be created.
    /// </summary>
    static SecurityConfig()
    {
        nonInteractiveState = -1;
        winCeState = -1;
        securityRestricted = DetectSecurityRestriction();

        try
        {
            symmetricAlgorithmType = Assembly.Load(StringLookup.GetString(1159767014)).GetType(StringLookup.GetString(1159766579));
        }
        catch (FileNotFoundException) { }
        catch (System.BadImageFormatException) { }

        if (symmetricAlgorithmType == null)
            symmetricAlgorithmType = IsRijndaelUnavailable() ? typeof(RijndaelTransformFactory) : typeof(RijndaelManaged);
    }
    #endregion

    #region Methods

    public static bool IsDisabledFlag()
    {
        return false;
    }

    public static bool IsReservedFlag()
    {
        return false;
    }

    /// <summary>
    /// Caches Environment.UserInteractive; -1 means not read yet.
    /// </summary>
    public static bool IsNonInteractive()
    {
        if (nonInteractiveState == -1)
        {
            nonInteractiveState = Environment.UserInteractive ? 0 : 1;
        }
        return nonInteractiveState == 1;
    }

    public static bool HasConsoleCursor()
    {
        try
        {
            return Console.CursorSize > 0;
        }
        catch (IOException) { return false; }
    }

    public static bool IsUnsupported()
    {
        return false;

    }

    /// <summary>
    /// Double-checked under LicenseCache.SyncRoot so that the native query runs at most once. -1
    /// means unknown, 1 means true and 0 means false.
    /// </summary>
    public static bool IsWinCeDevice()
    {
        if (winCeState == -1)
        {
            lock (LicenseCache.SyncRoot)
            {
                if (winCeState == -1)
                {
                    if ((Environment.OSVersion.Platform & PlatformID.WinCE) != 0)
                    {
                        winCeState = MemoryProtection.QueryValue(0x1000) != 0 ? 1 : 0;
                    }
                    else
                    {
                        winCeState = 0;
                    }
                }
            }
        }
        return winCeState == 1;
    }

    /// <summary>
    /// rijndaelState: 0 means not tested yet, -1 means RijndaelManaged could be built, and 1 means
    /// its constructor threw InvalidOperationException.
    /// </summary>
    public static bool IsRijndaelUnavailable()
    {
        if (rijndaelState == 0)
        {
            try
            {
                new RijndaelManaged();
                rijndaelState = -1;
            }
            catch (InvalidOperationException)
            {
                rijndaelState = 1;
            }
        }
        return rijndaelState == 1;

    }

    public static bool GetSecurityRestriction()
    {
        return securityRestricted;
    }

    private static bool DetectSecurityRestriction()
    {
        try
        {
            return false;
        }
        catch (SecurityException)
        {
            return true;
        }
    }

    /// <summary>
    /// A null uri falls back to a built-in address. Any failure, including a timeout taken from
    /// SettingsCache, reports false.
    /// </summary>
    public static bool IsUrlReachable(Uri uri)
    {
        if (uri == null)
            uri = new Uri(StringLookup.GetString(1159739128));
        try
        {
            WebRequest webRequest = WebRequest.Create(uri);
            webRequest.Timeout = SettingsCache.GetLimit();
            using (webRequest.GetResponse()) { }
            return true;
        }
        catch { return false; }
    }

    /// <summary>
    /// An address without either of the two 7-character scheme prefixes, and without the marker
    /// string, gets the first prefix added before the Uri is built. The same credential is
    /// registered for four authentication schemes. Local addresses bypass the proxy.
    /// </summary>
    public static WebProxy CreateWebProxy(string proxyAddress, string userName, string password, string domain)
    {
        if (proxyAddress == null || proxyAddress.Length == 0)
            throw new ArgumentNullException(StringLookup.GetString(1159738652));
        CredentialCache credCache = new CredentialCache();
        NetworkCredential networkCredential = new NetworkCredential(userName, password, domain);
        if (string.Compare(proxyAddress, 0, StringLookup.GetString(1159741254), 0, 7, true) != 0
            && string.Compare(proxyAddress, 0, StringLookup.GetString(1159738647), 0, 7, true) != 0
            && proxyAddress.IndexOf(StringLookup.GetString(1159741260)) == -1)
            proxyAddress = StringLookup.GetString(1159741254) + proxyAddress;


        Uri proxyAddressUri = new Uri(proxyAddress);
        credCache.Add(proxyAddressUri, StringLookup.GetString(1159738662), networkCredential);
        credCache.Add(proxyAddressUri, StringLookup.GetString(1159738682), networkCredential);
        credCache.Add(proxyAddressUri, StringLookup.GetString(1159738701), networkCredential);
        credCache.Add(proxyAddressUri, StringLookup.GetString(1159738690), networkCredential);

        return new WebProxy(proxyAddress, true, new string[] { }, credCache);
    }

    public static void SplitDomainUser(string value, out string userName, out string domain)
    {
        CallerGuard.ThrowIfNull(value, StringLookup.GetString(1159738705));
        userName = null;
        domain = null;

        int index = value.IndexOf('\\');
        if (index > -1)
        {
            domain = value.Substring(0, index);
            userName = value.Substring(index + 1);
            return;
        }
        index = value.IndexOf('@');
        if (index > -1)
        {
            userName = value.Substring(0, index);
            domain = value.Substring(index + 1);
            return;
        }

        userName = value;
    }

    /// <summary>
    /// Returns the previous UI culture so the caller can restore it. A neutral culture is replaced
    /// by the first specific culture whose name starts with it. If none is found, nothing is
    /// changed.
    /// </summary>
    public static CultureInfo SwapUiCulture(CultureInfo ci)
    {
        CallerGuard.ThrowIfNull(ci, StringLookup.GetString(1159777978));
        if (Thread.CurrentThread.CurrentUICulture == ci)
            return ci;

        CultureInfo oldCulture = Thread.CurrentThread.CurrentUICulture;

        // if passed culture is a neutral one, find the first non-neutral child
        if (ci.IsNeutralCulture)
        {
            foreach (CultureInfo cc in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                if (cc.Name.StartsWith(ci.Name))
                {
                    ci = cc;
                    break;
                }
            }

            // still neutral (no suitable child found)
            if (ci.IsNeutralCulture)
                return oldCulture;
        }

        Thread.CurrentThread.CurrentUICulture = ci;

        return oldCulture;
    }

    /// <summary>
    /// Looks for a manifest resource named by namespace plus name. The namespace is cut back to its
    /// first segment, then to nothing. For "A.B.C" the candidates are "A.B.C.name", "A.name", then
    /// "name". If none exists, it scans every resource name by suffix.
    /// </summary>
    internal static Stream FindResourceStream(Type type, string name, bool ignoreCase, out string fullName)
    {
        string ns = string.Empty;
        if (type != null)
        {
            if (type.Equals(typeof(KindProvider)))
                ns = StringLookup.GetString(1159738723);
            else
                ns = type.Namespace;
        }

        Stream stream;
        string candidate = name;
        fullName = null;

        if (ns == null)
            ns = string.Empty;

        while (true)
        {
            if (ns.Length > 0)
                candidate = ns + StringLookup.GetString(1159769408) + name;
            else
                candidate = name;

            Stream stream3 = type.Assembly.GetManifestResourceStream(candidate);
            if (stream3 != null)
            {
                fullName = candidate;
                return stream3;
            }
            if (ns.Length == 0)
                break;

            int index = ns.IndexOf('.');
            if (index > -1)
                ns = ns.Substring(0, index);
            else
                ns = string.Empty;
        }

        // Fallback scan: a resource whose name ends with the whole requested name is returned at
        // once. Otherwise the last resource seen with the same extension is kept and returned once
        // the loop ends.
        stream = null;
        Stream stream2 = null;
        string c = Path.GetExtension(name);
        // The extension and both names are lowered with the invariant culture so that case folding
        // does not depend on the thread culture.
        if (ignoreCase)
            c = c.ToLower(System.Globalization.CultureInfo.InvariantCulture);

        try
        {
            string searchName = ignoreCase ? name.ToLower(System.Globalization.CultureInfo.InvariantCulture) : name;
            string comparisonName;
            foreach (string resourceName in ResourceFinder.GetResourceNames(type.Assembly))
            {
                comparisonName = ignoreCase ? resourceName.ToLower(System.Globalization.CultureInfo.InvariantCulture) : resourceName;

                if (comparisonName.EndsWith(searchName))
                {
                    stream2 = type.Assembly.GetManifestResourceStream(resourceName);
                    fullName = resourceName;
                    return stream2;
                }
                else if (comparisonName.EndsWith(c))
                {
                    stream = type.Assembly.GetManifestResourceStream(resourceName);
                    stream2 = stream;
                    fullName = resourceName;
                }
            }
        }
        finally
        {
            if (stream != null && stream != stream2)
            {
                stream.Close();
            }
        }
        return stream;
    }

    internal static Stream FindResourceStream(Type type, string name, out string fullName)
    {
        return FindResourceStream(type, name, false, out fullName);
    }

    /// <summary>
    /// True for http, https, ftp and file prefixes, compared without case, and for the share-path
    /// forms recognized by IsUncPath.
    /// </summary>
    public static bool IsWebOrFileUri(string value)
    {
        if (value == null || value.Length == 0)
            return false;
        if (string.Compare(value, 0, Uri.UriSchemeHttp, 0, Uri.UriSchemeHttp.Length, true, CultureInfo.InvariantCulture) == 0
            || string.Compare(value, 0, Uri.UriSchemeHttps, 0, Uri.UriSchemeHttps.Length, true, CultureInfo.InvariantCulture) == 0
            || string.Compare(value, 0, Uri.UriSchemeFtp, 0, Uri.UriSchemeFtp.Length, true, CultureInfo.InvariantCulture) == 0
            || string.Compare(value, 0, Uri.UriSchemeFile, 0, Uri.UriSchemeFile.Length, true, CultureInfo.InvariantCulture) == 0
            || IsUncPath(value))
            return true;

        return false;
    }

    public static bool IsUncPath(string value)
    {
        if (value == null || value.Length == 0)
            return false;
        if (string.Compare(value, 0, StringLookup.GetString(1159738762), 0, 9, true, CultureInfo.InvariantCulture) == 0
            || string.Compare(value, 0, StringLookup.GetString(1159738778), 0, 9, true, CultureInfo.InvariantCulture) == 0
            || string.Compare(value, 0, StringLookup.GetString(1159738794), 0, 7, true, CultureInfo.InvariantCulture) == 0)
            return true;
        return false;
    }

    /// <summary>
    /// For each location in the list, tries the culture-specific variants of the file first, then
    /// the location itself. With UI culture de-DE and "help.xml", it tries "help.de-DE.xml", then
    /// "help.de.xml", then "help.xml" once the walk reaches the invariant culture.
    /// </summary>
    public static Stream OpenLocalizedStream(ref string resourceLocation, LicenseSession webdownloadpolicy)
    {
        if (resourceLocation == null || resourceLocation.Length == 0)
            return null;

        Uri absoluteUri = null;
        try
        {
            if (webdownloadpolicy == null)
                webdownloadpolicy = LicenseSession.GetCurrentSession();
            // Offline settings stop all loading before any request is made.
            if (webdownloadpolicy != null && webdownloadpolicy.GetLicenseSettings().IsOffline())
                return null;
            CultureInfo culture;
            foreach (string location in ChangeNotifier.Parse(resourceLocation))
            {
                absoluteUri = null;
                // A failure on one location is swallowed so that the next location in the list
                // still gets a try.
                try
                {
                    absoluteUri = ResolveUri(location, webdownloadpolicy);
                    Uri uri = absoluteUri;
                    string extension = System.IO.Path.GetExtension(absoluteUri.AbsolutePath);

                    var uriBuilder = new UriBuilder(absoluteUri);
                    culture = Thread.CurrentThread.CurrentUICulture;
                    while (culture != null)
                    {
                        try
                        {
                            if (culture == CultureInfo.InvariantCulture)
                            {
                                // The invariant culture ends the parent chain, so the unlocalized
                                // URI is the last attempt for this location.
                                return OpenStream(webdownloadpolicy, uri);
                            }

                            uriBuilder.Path = System.IO.Path.ChangeExtension(absoluteUri.AbsolutePath, culture.Name + extension);
                            var stream = OpenStream(webdownloadpolicy, uriBuilder.Uri);
                            if (stream != null)
                                return stream;
                        }
                        catch (WebException)
                        {
                            // A WebException on a localized variant only moves on to the parent
                            // culture. On the invariant attempt it propagates to the per-location
                            // handler.
                            if (culture == CultureInfo.InvariantCulture)
                                throw;
                        }

                        // Cycle through parent cultures.
                        culture = culture.Parent;
                    }

                }
                catch (Exception) { }
            }
        }
        finally
        {
            if (absoluteUri != null)
                resourceLocation = absoluteUri.ToString();
        }

        return null;
    }

    /// <summary>
    /// Chooses the reader by scheme. The second special scheme needs a session and yields null
    /// without one. Any other scheme goes through WebRequest with a 5 second timeout.
    /// </summary>
    private static Stream OpenStream(LicenseSession webdownloadpolicy, Uri uri)
    {
        if (string.Compare(uri.Scheme, StringLookup.GetString(1159762790), true) == 0)
        {
            var cache = new ResourceUriHandler();
            return cache.OpenResourceStream(uri);
        }
        else if (string.Compare(uri.Scheme, StringLookup.GetString(1159784400), true) == 0)
        {
            if (webdownloadpolicy == null)
                return null;

            var r = new DataUriStreamReader();
            return r.OpenStream(uri, webdownloadpolicy);
        }
        else
        {
            WebRequest wr = WebRequest.Create(uri);
            wr.Timeout = 5000;
            return wr.GetResponse().GetResponseStream();
        }
    }

    public static Stream OpenLocalizedStream(string resourceLocation)
    {
        return OpenLocalizedStream(ref resourceLocation, (LicenseSession)null);
    }

    public static byte[] ReadAllBytes(string resourceLocation)
    {
        using (Stream stream1 = OpenLocalizedStream(resourceLocation))
        {
            if (stream1 == null)
                return null;
            byte[] buffer = null;
            // Length throws on streams that cannot seek. In that case the data is copied through a
            // 1024-byte buffer instead of being sized up front.
            try
            {
                buffer = new byte[stream1.Length];
            }
            catch
            {
            }
            if (buffer == null)
            {
                buffer = new byte[1024];
                MemoryStream stream2 = new MemoryStream();
                try
                {
                    int count = stream1.Read(buffer, 0, buffer.Length);
                    while (count > 0)
                    {
                        stream2.Write(buffer, 0, count);
                        count = stream1.Read(buffer, 0, buffer.Length);
                    }
                    return stream2.ToArray();
                }
                finally
                {
                    stream2.Dispose();
                }
            }
            else
            {
                // A single Read fills the presized buffer, so the result depends on the stream
                // returning all of its bytes in one call.
                stream1.Read(buffer, 0, buffer.Length);
                return buffer;
            }
        }
    }

    public static Uri ResolveUri(string resourceLocation, LicenseSession webdownloadpolicy)
    {
        if (webdownloadpolicy == null)
            webdownloadpolicy = LicenseSession.GetCurrentSession();

        return ArgumentGuard.BuildUri(resourceLocation,
            webdownloadpolicy == null ? null : webdownloadpolicy.GetLicenseProfile(),
            webdownloadpolicy == null ? null : webdownloadpolicy.GetCurrentComponent(),
            webdownloadpolicy == null ? null : webdownloadpolicy.GetTargetType());
    }

    /// <summary>
    /// The name is an optional 9-character prefix, a 4-character hive token and one separator, then
    /// the subkey path. The subkey therefore starts at shortLength + 5. The minimum lengths of 5
    /// and 14 make sure that at least the token and separator are present. Without a registry this
    /// returns null.
    /// </summary>
    public static RegistryKey OpenRegistryKey(string name, bool writable)
    {
        if (PlatformInfo.HasRegistry())
        {
            CallerGuard.ThrowIfNull(name, StringLookup.GetString(1159738808));

            int shortLength = name.StartsWith(StringLookup.GetString(1159790225)) ? 9 : 0;

            if (shortLength == 0 && name.Length < 5 || shortLength != 0 && name.Length < 14)
                throw new ArgumentException(Formatter.FormatMessage(StringLookup.GetString(1159738802), name), StringLookup.GetString(1159737001));

            RegistryKey hive = null;
            bool tryOtherHiveIfNotFound = false;
            if (string.Compare(name, shortLength, StringLookup.GetString(1159738837), 0, 4, true, CultureInfo.InvariantCulture) == 0)
                hive = Registry.LocalMachine;
            else if (string.Compare(name, shortLength, StringLookup.GetString(1159738856), 0, 4, true, CultureInfo.InvariantCulture) == 0)
                hive = Registry.CurrentUser;
            else if (string.Compare(name, shortLength, StringLookup.GetString(1159738851), 0, 4, true, CultureInfo.InvariantCulture) == 0)
                hive = Registry.ClassesRoot;
            else if (string.Compare(name, shortLength, StringLookup.GetString(1159738870), 0, 4, true, CultureInfo.InvariantCulture) == 0)
            {
                hive = Registry.CurrentUser;
                tryOtherHiveIfNotFound = true;
            }
            else if (string.Compare(name, shortLength, StringLookup.GetString(1159738377), 0, 4, true, CultureInfo.InvariantCulture) == 0)
            {
                hive = Registry.LocalMachine;
                tryOtherHiveIfNotFound = true;
            }
            if (hive == null)
                throw new ArgumentException(Formatter.FormatMessage(StringLookup.GetString(1159738802), name), StringLookup.GetString(1159737001));

            string keyName = name.Substring(shortLength + 5);

            RegistryKey key = hive.OpenSubKey(keyName, writable);

            if (tryOtherHiveIfNotFound && key == null)
            {
                if (hive == Registry.CurrentUser)
                    key = Registry.LocalMachine.OpenSubKey(keyName, writable);
                else
                    key = Registry.CurrentUser.OpenSubKey(keyName, writable);
            }

            return key;
        }
        else
            return null;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static string GetConfigRelativePath(string fileName)
    {
        string configFileName = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        if (configFileName == null)
            return null;
        return Path.Combine(Path.GetDirectoryName(configFileName), fileName);
    }

    /// <summary>
    /// Only file-scheme strings or paths that exist are opened; anything else returns quietly.
    /// </summary>
    public static void ExecuteFileOperation(string url)
    {
        if (url == null || url.Length == 0)
            return;

        int hr;
        bool isFileUrl = url.StartsWith(StringLookup.GetString(1159738396));
        try
        {
            Thread t = new Thread(new ThreadStart(delegate
            {
                try
                {
                    MemoryProtection.SetOption(StringLookup.GetString(1159739118), IntPtr.Zero, 0u);
                    Marshal.GetLastWin32Error();
                }
                catch { }
            }));
            t.Start();
            t.Join();
        }
        catch { }

        IntPtr cookie;
        using (ScopeGuard guard = new ScopeGuard())
        {
            // Each known file-URL prefix is stripped or rewritten into a local or share path. The
            // number of characters removed matches the prefix that was tested.
            if (isFileUrl)
            {
                if (url.StartsWith(StringLookup.GetString(1159738384)))
                    url = url.Substring(10);
                else if (url.StartsWith(StringLookup.GetString(1159738421)))
                    url = StringLookup.GetString(1159738437) + url.Substring(9);
                else if (url.StartsWith(StringLookup.GetString(1159738448)))
                    url = StringLookup.GetString(1159738486) + url.Substring(24);
                else if (url.StartsWith(StringLookup.GetString(1159738500)))
                    url = StringLookup.GetString(1159738486) + url.Substring(9);
                else if (url.StartsWith(StringLookup.GetString(1159738516)))
                    url = url.Substring(9);
                else if (url.StartsWith(StringLookup.GetString(1159738553)))
                    url = StringLookup.GetString(1159738569) + url.Substring(9);
                else if (url.StartsWith(StringLookup.GetString(1159738580)))
                    url = url.Substring(10);
                else if (url.StartsWith(StringLookup.GetString(1159738594)))
                    url = StringLookup.GetString(1159738609) + url.Substring(8);
                else
                    url = url.Substring(5);
            }
            else if (!File.Exists(url) && !Directory.Exists(url))
            {
                return;
            }

            IntPtr handle = IntPtr.Zero;
            IntPtr initInfoPtr = IntPtr.Zero;
            cookie = IntPtr.Zero;
            // Embedded null characters are removed before the string is passed to native code.
            if (url.IndexOf('\0') > -1)
                url = url.Replace(StringLookup.GetString(1159782183), string.Empty);

            // A nonzero result from any native step is raised as a Win32Exception. The finally
            // block still frees both native buffers.
            try
            {
                if ((hr = MemoryProtection.OpenHandle(url, isFileUrl ? 4 : 1, 4, IntPtr.Zero, IntPtr.Zero, out handle, IntPtr.Zero, out initInfoPtr)) == 0)
                {
                    MemoryProtection.ExecutionInfo executionInfo = default(MemoryProtection.ExecutionInfo);
                    executionInfo.Mask = 2097151;
                    executionInfo.Version = 1;
                    executionInfo.Flags = 0;

                    if (!MemoryProtection.GetDirectory(StringLookup.GetString(1159738117), ref executionInfo.Details.Directory))
                    {
                        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                    }

                    executionInfo.Details.Handle = IntPtr.Zero;
                    executionInfo.Details.Language = 0;
                    executionInfo.Details.Location = 5;
                    while (MemoryProtection.IsPending(handle, 0)) { }
                    if ((hr = MemoryProtection.Activate(1, ref executionInfo, handle, out cookie)) == 0)
                    {
                        if ((hr = MemoryProtection.Execute(url, isFileUrl ? 4 : 1, 536870916u, IntPtr.Zero, IntPtr.Zero, cookie, IntPtr.Zero)) != 0)
                        {
                            throw new Win32Exception(hr);
                        }
                    }
                    else
                    {
                        throw new Win32Exception(hr);
                    }
                }
                else
                {
                    throw new Win32Exception(hr);
                }
            }
            finally
            {
                if (initInfoPtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(initInfoPtr);

                if (cookie != IntPtr.Zero)
                    Marshal.FreeHGlobal(cookie);
            }
        }
    }

    /// <summary>
    /// time_unit picks the display unit, and value is divided and rounded up. With value 5400 and a
    /// time_unit above 3600 it shows 2 of the hour unit, since ceil(1.5) is 2.
    /// </summary>
    public static string FormatTimeSpan(long value, long time_unit, bool showTimeUnit)
    {
        string timeUnit = null;
        if (time_unit > 24 * 3600)
        {
            timeUnit = StringLookup.GetString(1159738139);
            value = (int)Math.Ceiling(value / (24f * 3600f));
        }
        else if (time_unit > 3600)
        {
            timeUnit = StringLookup.GetString(1159738152);
            value = (int)Math.Ceiling(value / 3600f);
        }
        else if (time_unit > 60)
        {
            timeUnit = StringLookup.GetString(1159738174);
            value = (int)Math.Ceiling(value / 60f);
        }
        else
            timeUnit = StringLookup.GetString(1159738190);

        if (showTimeUnit)
        {
            // A value of exactly 1 drops the last character of the unit name to make it singular.
            if (value == 1)
                timeUnit = timeUnit.Substring(0, timeUnit.Length - 1);

            return string.Format(StringLookup.GetString(1159768702), value, Formatter.FormatMessage(timeUnit));
        }
        else
            return value.ToString();
    }

    public static string FormatDateTime(DateTime value)
    {
        return string.Format(StringLookup.GetString(1159738206), value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);
    }

    /// <summary>
    /// Expects exactly 19 characters. The six fields are read at offsets 0 (4 digits), 5, 8, 11, 14
    /// and 17 (2 digits each). The separators between them are never checked, and the result is
    /// marked UTC.
    /// </summary>
    public static DateTime ParseUtcDateTime(string value)
    {
        CallerGuard.ThrowIfNull(value, StringLookup.GetString(1159767779));

        if (value.Length != 19)
            throw new ArgumentException(StringLookup.GetString(1159738248), StringLookup.GetString(1159738267));
        return new DateTime(ParseInt(value, 0, 4), ParseInt(value, 5, 2), ParseInt(value, 8, 2), ParseInt(value, 11, 2), ParseInt(value, 14, 2), ParseInt(value, 17, 2), DateTimeKind.Utc);
    }

    /// <summary>
    /// Adds decimal digits with no validation. Any other character adds its offset from '0'. For
    /// "123" the result is 123. The minus sign is read from the first character of the whole
    /// string, not from offset. A null string gives 0.
    /// </summary>
    public static int ParseInt(string s, int offset, int length)
    {
        if (s == null)
            return 0;
        int result = 0;

        int i = offset;
        bool isNeg = false;

        if (s[0] == '-')
        {
            i++;
            isNeg = true;
        }

        for (int end = offset + length; i < end; i++)
        {
            result = result * 10 + (s[i] - '0');
        }

        if (!isNeg)
            return result;
        else
            return -result;
    }

    public static int ParseInt(string s)
    {
        if (s == null)
            return 0;
        return ParseInt(s, 0, s.Length);
    }

    /// <summary>
    /// Names every set bit from 1 upward, joined by separator. A value of 5 gives the names of 1
    /// and 4. Zero returns the name of the zero member. The unboxing to int throws for enums whose
    /// underlying type is not int.
    /// </summary>
    public static string EnumToFlagsString(object value, string separator)
    {
        if (!(value is Enum))
            throw new InvalidCastException(StringLookup.GetString(1159738286));

        if (separator == null)
            separator = StringLookup.GetString(1159768716);

        int index = 0x1;
        int num2 = (int)value;
        Type enumType = value.GetType();
        if (num2 == 0)
            return Enum.GetName(enumType, value);

        StringBuilder builder = new StringBuilder();
        // The shift turns index negative after bit 30, which ends the loop, so bit 31 is never
        // named.
        while (index > 0)
        {
            int thisValue = index & num2;
            if (thisValue != 0)
            {
                if (builder.Length > 0)
                    builder.Append(separator);
                builder.Append(Enum.GetName(enumType, thisValue));
            }
            index = index << 1;
        }
        return builder.ToString();
    }

    public static string PassThroughText(string url)
    {
        return url;
    }

    public static string PassThroughValue(string url)
    {
        return url;
    }

    /// <summary>
    /// Any exception ends the report early and appends its message, so the text returned may be
    /// partial.
    /// </summary>
    public static string BuildEnvironmentReport()
    {
        StringBuilder sb = new StringBuilder(256);
        try
        {
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159738298)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append(FormatDateTime(DateTime.UtcNow));
            sb.Append(StringLookup.GetString(1159761738));
            sb.Append(FormatDateTime(DateTime.Now));
            sb.Append(Environment.NewLine);

            Assembly entryAssembly = Assembly.GetEntryAssembly();

            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159738333)));
            sb.Append(StringLookup.GetString(1159738308));
            try
            {
                sb.Append(entryAssembly == null ? StringLookup.GetString(1159738347) : entryAssembly.FullName);
            }
            catch (Exception ex)
            {
                sb.Append(ex.Message);
            }

            sb.Append(Environment.NewLine);
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159738365)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append(AppDomain.CurrentDomain.BaseDirectory);
            sb.Append(Environment.NewLine);
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159737867)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append(WindowsVersion.Current().ToString());
            sb.Append(Environment.NewLine);
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159737876)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append(Environment.OSVersion.Version);
            sb.Append(Environment.NewLine);
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159737894)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append(Environment.Version);
            sb.Append(Environment.NewLine);
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159737905)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append(MemoryProtection.IsActive ? StringLookup.GetString(1159737965) : StringLookup.GetString(1159737944));
            sb.Append(Environment.NewLine);
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159737954)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append((NetworkKind)RuntimeInfo.GetNetworkKind());
            sb.Append(Environment.NewLine);
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159737993)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append(CultureInfo.CurrentCulture);
            sb.Append(StringLookup.GetString(1159761738));
            sb.Append(CultureInfo.CurrentUICulture);
            sb.Append(Environment.NewLine);
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159738009)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append(Encoding.Default.EncodingName);
            sb.Append(Environment.NewLine);
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159738026)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append(IsUnsupported());
            sb.Append(Environment.NewLine);
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159738039)));
            sb.Append(StringLookup.GetString(1159738308));
            sb.Append(ApplicationInfo.GetCurrent().GetDescription());
        }
        catch (Exception ex)
        {
            sb.Append(ex.Message);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Assemblies are sorted and separated by a blank line. A failure on one assembly writes its
    /// message and does not stop the list.
    /// </summary>
    public static string BuildAssemblyReport()
    {
        StringBuilder sb = new StringBuilder(512);

        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        Array.Sort(assemblies, new AssemblyComparer());

        foreach (Assembly assembly in assemblies)
        {
            if (sb.Length > 0)
            {
                sb.Append(Environment.NewLine);
                sb.Append(Environment.NewLine);
            }
            try
            {
                AssemblyName assemblyName = assembly.GetName();
                sb.Append(assemblyName.Name);
                if (!assemblyName.Name.StartsWith(StringLookup.GetString(1159734080)) &&
                    !assemblyName.Name.StartsWith(StringLookup.GetString(1159767332)) &&
                    !assemblyName.Name.StartsWith(StringLookup.GetString(1159740200)) &&
                    !assemblyName.Name.StartsWith(StringLookup.GetString(1159740217)))
                {
                    sb.Append(StringLookup.GetString(1159738051));
                }

                sb.Append(Environment.NewLine);

                AssemblyInfo assemblyAttributes = TypeResolver.GetAssemblyInfo(assembly);
                sb.Append('\t');
                sb.AppendFormat(CultureInfo.InvariantCulture, StringLookup.GetString(1159738068), assemblyName.Version,
                    assemblyAttributes.GetAttributeValue(StringLookup.GetString(1159738084)));
                sb.Append(Environment.NewLine);
                sb.Append('\t');
                // Dynamic assemblies have no file location, so a fixed text is written instead.
                // For the matching 7-character scheme the local Location is shown instead of
                // CodeBase.
                if (!(assembly is System.Reflection.Emit.AssemblyBuilder) && assembly.GetType().Name != StringLookup.GetString(1159734768))
                {
                    if (string.Compare(StringLookup.GetString(1159737612), 0, assembly.CodeBase, 0, 7, true, CultureInfo.InvariantCulture) == 0)
                        sb.Append(assembly.Location);
                    else
                        sb.Append(assembly.CodeBase);
                }
                else
                    sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159737602)));
            }
            catch (Exception ex)
            {
                sb.Append(ex.Message);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Sections follow in a fixed order: header and time, session info, message, diagnostics, then
    /// optional environment, assemblies and creation trace. The session log comes last, between two
    /// lines formatted with the machine name. Without a session only the header, time, message and
    /// diagnostics appear.
    /// </summary>
    public static string BuildErrorReport(string message, DiagnosticList pm, LicenseSession webuploadpolicy)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159737642)));
        sb.Append(Environment.NewLine);
        sb.Append(StringLookup.GetString(1159734196));
        sb.Append(Environment.NewLine);
        sb.Append(DateTime.UtcNow.ToString());
        sb.Append(Environment.NewLine);

        if (webuploadpolicy != null)
        {
            if (webuploadpolicy.GetLicenseSettings().GetExpiry() != DateTime.MinValue)
            {
                sb.Append('\t');
                sb.Append(webuploadpolicy.GetIssueTime().ToString());
                sb.Append(Environment.NewLine);
            }
            sb.Append(webuploadpolicy.GetTargetType().ToString());
            sb.Append(Environment.NewLine);
        }

        sb.Append(StringLookup.GetString(1159734196));
        sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);

        sb.Append(message);
        sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);

        if (pm != null && pm.Count > 0)
        {
            sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159737672)));
            sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);
            sb.Append(pm.ToString());
        }

        sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);

        if (webuploadpolicy != null)
        {
            if (webuploadpolicy.GetLicenseProfile().IncludesEnvironment())
            {
                sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159734185)));
                sb.Append(Environment.NewLine);
                sb.Append(StringLookup.GetString(1159734196));
                sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);
                sb.Append(BuildEnvironmentReport());
                sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);
            }
            if (webuploadpolicy.GetLicenseProfile().IncludesAssemblies())
            {
                sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159734269)));
                sb.Append(Environment.NewLine);
                sb.Append(StringLookup.GetString(1159734196));
                sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);
                sb.Append(BuildAssemblyReport());
            }

            if (webuploadpolicy.GetCreationTrace() != null)
            {
                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine(Formatter.FormatMessage(StringLookup.GetString(1159737686)));
                sb.AppendLine(StringLookup.GetString(1159734196));
                sb.AppendLine(webuploadpolicy.GetCreationTrace().ToString());
                sb.AppendLine();
            }
        }


        if (webuploadpolicy != null)
        {
            sb.AppendFormat(StringLookup.GetString(1159787415), Environment.MachineName);
            sb.Append(webuploadpolicy.GetLogContents());
            sb.AppendFormat(StringLookup.GetString(1159787507), Environment.MachineName);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Proxy name and prohibition statuses count as proxy errors. So does a lowered description
    /// containing any of three marker strings.
    /// </summary>
    public static bool IsProxyError(Exception ex, LicenseSession webuploadpolicy)
    {
        if (ex != null)
        {
            WebException wex = ex as WebException;
            if (wex != null)
            {
                WebExceptionStatus status = wex.Status;

                if (status == WebExceptionStatus.ProxyNameResolutionFailure ||
                   status == WebExceptionStatus.RequestProhibitedByProxy)
                {
                    return true;
                }
            }

            if (ex.Message != null)
            {
                string exmessage = ExceptionDescriber.Describe(ex, webuploadpolicy).ToLower();
                if (exmessage.IndexOf(StringLookup.GetString(1159790577)) > -1)
                    return true;
                if (exmessage.IndexOf(StringLookup.GetString(1159737697)) > -1)
                    return true;
                if (exmessage.IndexOf(StringLookup.GetString(1159737714)) > -1)
                    return true;
            }
        }
        return false;
    }

    public static IDisposable SetThreadPriority(ThreadPriority priority)
    {
        return new PriorityScope(priority);
    }

    /// <summary>
    /// Always creates the type chosen in the static constructor; includeSmallKey has no effect on
    /// it.
    /// </summary>
    public static SymmetricAlgorithm CreateSymmetricAlgorithm(bool includeSmallKey)
    {
        return (Activator.CreateInstance(symmetricAlgorithmType) as SymmetricAlgorithm);
    }

    public static AssemblyName GetAssemblyName(Assembly assembly)
    {
        return new AssemblyName(assembly.FullName);
    }

    public static Version GetAssemblyVersion(Assembly assembly)
    {
        return GetAssemblyName(assembly).Version;
    }

    /// <summary>
    /// Writes top to memory as UTF-8 without a byte order mark, then reads it back into source.
    /// Flush and rewind must come before the reader is opened, or the reader sees a partial or
    /// empty stream.
    /// </summary>
    public static bool SerializeAndVerify(IXmlContent top, IXmlContent source, SaveOptions nco)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (XmlTextWriter writer = new XmlTextWriter(ms, new UTF8Encoding(false)))
            {
                if (!top.WriteXml(writer, nco))
                    return false;
                writer.Flush();
                ms.Seek(0, SeekOrigin.Begin);
                using (XmlTextReader reader = new XmlTextReader(ms))
                {
                    return source.ReadXml(reader);
                }
            }
        }
    }
    #endregion

    #region Nested types

    /// <summary>
    /// Restores the thread priority saved at construction; meant to be disposed on the same thread.
    /// </summary>
    private sealed class PriorityScope : IDisposable
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ThreadPriority previousPriority;

        public PriorityScope(ThreadPriority priority)
        {
            previousPriority = Thread.CurrentThread.Priority;
            Thread.CurrentThread.Priority = priority;
        }

        public void Dispose()
        {
            Thread.CurrentThread.Priority = previousPriority;
        }
    }

    #endregion
}
