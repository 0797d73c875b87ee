/*
 * Static helpers shared across the program: cached environment probes, proxy and registry access,
 * localized resource loading over several URI schemes, control bitmap capture, ACL rewriting, and
 * plain-text diagnostic reports. The static constructor picks the symmetric algorithm type once,
 * before any member runs, and CreateSymmetricAlgorithm later instantiates that type. Resource
 * loading flows from LoadImage or ReadAllBytes into OpenResourceStream, which resolves each
 * candidate through BuildResourceUri and opens it with OpenUriStream. CaptureControlBitmap depends
 * on InitializeDoubleBuffering having first filled the two reflected style methods.
 * BuildDiagnosticReport assembles the environment and assembly reports according to the context's
 * properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

[EditorBrowsable(EditorBrowsableState.Never)]
internal static class SupportUtilities
{
    /// <summary>
    /// Concrete SymmetricAlgorithm type fixed by the static constructor; CreateSymmetricAlgorithm
    /// instantiates it on every call.
    /// </summary>
    private static Type symmetricAlgorithmType;
    /// <summary>
    /// Tri-state cache for IsNonInteractive: -1 means not yet computed, 0 interactive, 1
    /// non-interactive.
    /// </summary>
    private static int nonInteractiveState = -1;
    /// <summary>
    /// Tri-state cache for IsWindowsCe, using the same -1/0/1 convention and filled under a lock.
    /// </summary>
    private static int windowsCeState = -1;
    /// <summary>
    /// Unlike the other caches, 0 means unknown here; -1 means RijndaelManaged could be constructed
    /// and 1 means construction threw.
    /// </summary>
    private static int rijndaelBlockedState = 0;
    private static readonly bool skipVerificationDenied;
    /// <summary>
    /// Non-public Control methods found by InitializeDoubleBuffering; both stay null until it runs,
    /// and CaptureControlBitmap and DisableDoubleBuffering invoke them without a null check.
    /// </summary>
    private static MethodInfo setStyleMethod;
    private static MethodInfo getStyleMethod;
    /// <summary>
    /// Style mask toggled during capture; on runtime major version 2 and later it also includes
    /// OptimizedDoubleBuffer.
    /// </summary>
    private static readonly ControlStyles doubleBufferStyles;
    /// <summary>
    /// Result of InitializeDoubleBuffering: 0 not tried, 1 succeeded, -1 threw.
    /// </summary>
    private static int doubleBufferingState = 0;

    static SupportUtilities()
    {
        // Runs first so the permission demand is made once, here, and IsSkipVerificationDenied
        // only reads the stored answer.
        skipVerificationDenied = CheckSkipVerificationDenied();
        doubleBufferStyles = Environment.Version.Major >= 2 ? (ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer) : ControlStyles.DoubleBuffer;
        try
        {
            // Loads an assembly and type named by table strings; a missing or invalid assembly is
            // swallowed below and leaves the field null.
            symmetricAlgorithmType = Assembly.Load(StringTable.Get(-908942902)).GetType(StringTable.Get(-908943241));
        }
        catch (FileNotFoundException)
        {
        }
        catch (BadImageFormatException)
        {
        }
        // A null here can also come from GetType returning null for an unknown type name, not only
        // from the caught load failures.
        if (symmetricAlgorithmType == null)
        {
            // Fallback choice: when constructing RijndaelManaged throws, AlternateCryptoAlgorithm
            // is used instead.
            symmetricAlgorithmType = IsRijndaelBlocked() ? typeof(AlternateCryptoAlgorithm) : typeof(RijndaelManaged);
        }
    }

    public static bool IsDisabledFeature()
    {
        return false;
    }

    public static bool IsDisabledHost()
    {
        return false;
    }

    public static bool IsNonInteractive()
    {
        // The check is not locked, but concurrent callers compute the same value, so a race only
        // repeats the read.
        if (nonInteractiveState == -1)
        {
            nonInteractiveState = Environment.UserInteractive ? 0 : 1;
        }
        return (nonInteractiveState == 1);
    }

    public static bool HasConsoleCursor()
    {
        try
        {
            // A console cursor size above zero means a usable console; an IOException from the
            // property is reported as false.
            return (Console.CursorSize > 0);
        }
        catch (IOException)
        {
            return false;
        }
    }

    public static bool IsSandboxed()
    {
        return false;
    }

    public static bool IsWindowsCe()
    {
        // Double-checked locking: the outer test avoids taking the shared lock once the value is
        // known, and the inner test stops a second thread from recomputing.
        if (windowsCeState == -1)
        {
            lock (CachingLicenseProvider.syncRoot)
            {
                if (windowsCeState == -1)
                {
                    // Win32S is 0, so this tests whether the platform ID shares any bit with WinCE
                    // (3); for example Win32NT (2) & 3 = 2 passes and goes on to the native query.
                    if ((Environment.OSVersion.Platform & PlatformID.WinCE) != PlatformID.Win32S)
                    {
                        // The cached result is 1 only when the native system-metrics query for
                        // this index returns non-zero.
                        windowsCeState = (NativeMethods.GetSystemMetrics(0x1000) != 0) ? 1 : 0;
                    }
                    else
                    {
                        windowsCeState = 0;
                    }
                }
            }
        }
        return (windowsCeState == 1);
    }

    public static bool IsRijndaelBlocked()
    {
        // Only the unknown state probes; after one attempt the state is -1 or 1 and never probed
        // again.
        if (rijndaelBlockedState == 0)
        {
            try
            {
                // The instance is created only to see whether the constructor throws; it is
                // discarded right away.
                new RijndaelManaged();
                rijndaelBlockedState = -1;
            }
            catch (InvalidOperationException)
            {
                rijndaelBlockedState = 1;
            }
        }
        return (rijndaelBlockedState == 1);
    }

    public static bool IsSkipVerificationDenied()
    {
        return skipVerificationDenied;
    }

    private static bool CheckSkipVerificationDenied()
    {
        try
        {
            // Demand walks the call stack; a SecurityException means some caller lacks the
            // permission, stored as true.
            new SecurityPermission(SecurityPermissionFlag.SkipVerification).Demand();
            return false;
        }
        catch (SecurityException)
        {
            return true;
        }
    }

    public static bool CanReachUri(Uri uri)
    {
        if (uri == null)
        {
            // A null argument is replaced by a fixed default URI from the string table.
            uri = new Uri(StringTable.Get(-908982845));
        }
        try
        {
            WebRequest request = WebRequest.Create(uri);
            // Timeout comes from DirectoryLocator rather than the fixed 5000 ms used by
            // OpenUriStream.
            request.Timeout = DirectoryLocator.GetRequestTimeout();
            // The response is disposed at once; only getting it without an exception matters, and
            // any exception of any kind yields false.
            using (request.GetResponse())
            {
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    public static WebProxy CreateWebProxy(string url, string user, string password, string domain)
    {
        // An empty string also raises ArgumentNullException, not ArgumentException.
        if ((url == null) || (url.Length == 0))
        {
            throw new ArgumentNullException(StringTable.Get(-908983257));
        }
        CredentialCache cache = new CredentialCache();
        NetworkCredential credential = new NetworkCredential(user, password, domain);
        // If the URL begins with neither of two table prefixes (compared over 7 characters,
        // ignoring case) and does not contain a third table string, the first prefix is prepended
        // so Uri can parse it.
        if (((string.Compare(url, 0, StringTable.Get(-908950847), 0, 7, true) != 0) && (string.Compare(url, 0, StringTable.Get(-908951241), 0, 7, true) != 0)) && (url.IndexOf(StringTable.Get(-908950833)) == -1))
        {
            url = StringTable.Get(-908950847) + url;
        }
        Uri proxyUri = new Uri(url);
        // The same credential is registered for the proxy URI under four authentication type
        // names, so whichever scheme the proxy asks for finds it.
        cache.Add(proxyUri, StringTable.Get(-908933751), credential);
        cache.Add(proxyUri, StringTable.Get(-908983270), credential);
        cache.Add(proxyUri, StringTable.Get(-908983283), credential);
        cache.Add(proxyUri, StringTable.Get(-908983294), credential);
        // Bypass-on-local is true and the bypass list is empty, so only local addresses skip the
        // proxy.
        return new WebProxy(url, true, new string[0], cache);
    }

    public static void SplitDomainUser(string account, out string user, out string domain)
    {
        ArgumentGuard.NotNull(account, StringTable.Get(-908983183));
        user = null;
        domain = null;
        int index = account.IndexOf('\\');
        if (index > -1)
        {
            domain = account.Substring(0, index);
            user = account.Substring(index + 1);
        }
        else
        {
            // Only without a backslash is the '@' form used: "usr@dom" gives user "usr" and domain
            // "dom".
            index = account.IndexOf('@');
            if (index > -1)
            {
                user = account.Substring(0, index);
                domain = account.Substring(index + 1);
            }
            else
            {
                // No separator: the whole string is the user and domain stays null.
                user = account;
            }
        }
    }

    public static CultureInfo SwapUICulture(CultureInfo culture)
    {
        ArgumentGuard.NotNull(culture, StringTable.Get(-908933537));
        // Reference comparison: an equal but distinct CultureInfo instance still goes through the
        // swap.
        if (Thread.CurrentThread.CurrentUICulture == culture)
        {
            // Returning the argument here equals the current culture, so callers can always pass
            // the return value back to restore.
            return culture;
        }
        CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
        if (culture.IsNeutralCulture)
        {
            // A neutral culture cannot be assigned usefully here, so the first specific culture
            // whose name starts with the neutral name is used; "de" might become "de-DE",
            // depending on enumeration order.
            foreach (CultureInfo specific in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                if (specific.Name.StartsWith(culture.Name))
                {
                    culture = specific;
                    break;
                }
            }
            if (culture.IsNeutralCulture)
            {
                // No specific match: the thread culture is left unchanged and the previous one is
                // returned.
                return previous;
            }
        }
        Thread.CurrentThread.CurrentUICulture = culture;
        return previous;
    }

    internal static Stream FindManifestResource(Type type, string resourceName, out string path)
    {
        return FindManifestResource(type, resourceName, false, out path);
    }

    internal static Stream FindManifestResource(Type type, string resourceName, bool lowerCase, out string foundResourceLocation)
    {
        string text = (type == null) ? string.Empty : type.Namespace;
        Stream stream;
        string text2 = resourceName;
        foundResourceLocation = null;
        if (text == null)
        {
            text = string.Empty;
        }
        // Tries the resource name qualified by the type's namespace, then by shorter namespaces;
        // for namespace "A.B.C" and "x.png" it tries "A.B.C"+separator+"x.png", then
        // "A"+separator+"x.png", then "x.png".
        while (true)
        {
            if (text.Length > 0)
            {
                text2 = text + StringTable.Get(-908939513) + resourceName;
            }
            else
            {
                text2 = resourceName;
            }
            // type is dereferenced here regardless of the null check above, so a null type throws.
            Stream manifestResourceStream = type.Assembly.GetManifestResourceStream(text2);
            if (manifestResourceStream != null)
            {
                foundResourceLocation = text2;
                return manifestResourceStream;
            }
            if (text.Length == 0)
            {
                break;
            }
            // Cuts at the first dot, not the last, so intermediate namespaces such as "A.B" are
            // never tried.
            int index = text.IndexOf('.');
            if (index > -1)
            {
                text = text.Substring(0, index);
            }
            else
            {
                text = string.Empty;
            }
        }
        // Second pass over all manifest names: a name ending with the requested name returns at
        // once; otherwise the last name ending with the same extension is kept as the fallback
        // result.
        stream = null;
        Stream stream2 = null;
        // For a resource name without an extension this is empty, and every name then ends with
        // it, so the last name enumerated wins the fallback.
        string extension = Path.GetExtension(resourceName);
        if (lowerCase)
        {
            extension = extension.ToLower(CultureInfo.InvariantCulture);
        }
        try
        {
            // With lowerCase set, both sides are lowered with the invariant culture so the suffix
            // tests ignore case.
            string str3 = lowerCase ? resourceName.ToLower(CultureInfo.InvariantCulture) : resourceName;
            foreach (string str4 in ResourceNames.GetResourceNames(type.Assembly))
            {
                string text3 = lowerCase ? str4.ToLower(CultureInfo.InvariantCulture) : str4;
                if (text3.EndsWith(str3))
                {
                    // Exact-suffix match: stream2 becomes this new stream while stream still holds
                    // any earlier extension match, so the finally block closes that earlier one.
                    stream2 = type.Assembly.GetManifestResourceStream(str4);
                    foundResourceLocation = str4;
                    return stream2;
                }
                if (text3.EndsWith(extension))
                {
                    stream = type.Assembly.GetManifestResourceStream(str4);
                    stream2 = stream;
                    foundResourceLocation = str4;
                }
            }
        }
        finally
        {
            // The fallback stream is closed only when a different stream is being returned; when
            // it is the result, stream and stream2 are the same object.
            if ((stream != null) && (stream != stream2))
            {
                stream.Close();
            }
        }
        return stream;
    }

    public static bool IsUrl(string url)
    {
        if ((url != null) && (url.Length != 0))
        {
            // Each scheme name is compared over its own length without "://", ignoring case, so
            // "HTTP:" and "https:" both match; otherwise the three extra prefixes in
            // IsAbsoluteResourceUri decide.
            return (((string.Compare(url, 0, Uri.UriSchemeHttp, 0, Uri.UriSchemeHttp.Length, true, CultureInfo.InvariantCulture) == 0) || (string.Compare(url, 0, Uri.UriSchemeHttps, 0, Uri.UriSchemeHttps.Length, true, CultureInfo.InvariantCulture) == 0)) || (((string.Compare(url, 0, Uri.UriSchemeFtp, 0, Uri.UriSchemeFtp.Length, true, CultureInfo.InvariantCulture) == 0) || (string.Compare(url, 0, Uri.UriSchemeFile, 0, Uri.UriSchemeFile.Length, true, CultureInfo.InvariantCulture) == 0)) || IsAbsoluteResourceUri(url)));
        }
        return false;
    }

    public static bool IsAbsoluteResourceUri(string url)
    {
        if ((url != null) && (url.Length != 0))
        {
            // Three table prefixes compared case-insensitively over 9, 9 and 7 characters; null or
            // empty input returns false.
            return (((string.Compare(url, 0, StringTable.Get(-908983197), 0, 9, true, CultureInfo.InvariantCulture) == 0) || (string.Compare(url, 0, StringTable.Get(-908919933), 0, 9, true, CultureInfo.InvariantCulture) == 0)) || (string.Compare(url, 0, StringTable.Get(-908981335), 0, 7, true, CultureInfo.InvariantCulture) == 0));
        }
        return false;
    }

    public static Image LoadImage(string url, LicenseValidator rootContext)
    {
        Stream stream = null;
        try
        {
            // url is passed by ref, so the resolved URI written back by OpenResourceStream lands
            // in this local copy only.
            stream = OpenResourceStream(ref url, rootContext);
            if (stream == null)
            {
                return null;
            }
            return LoadImage(stream);
        }
        catch (Exception)
        {
            // Any failure, including from OpenResourceStream or image decoding, yields null; the
            // stream is closed in either case.
            return null;
        }
        finally
        {
            if (stream != null)
            {
                stream.Close();
            }
        }
    }

    public static Image LoadImage(Stream st)
    {
        try
        {
            Image image = null;
            if (st == null)
            {
                return null;
            }
            image = Image.FromStream(st);
            if (image == null)
            {
                return null;
            }
            try
            {
                // The image is copied into a new Bitmap and the decoded one disposed, so the
                // result no longer depends on the source stream and the caller may close it.
                return new Bitmap(image, image.Size);
            }
            finally
            {
                image.Dispose();
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static Stream OpenResourceStream(string url)
    {
        // Uses the current validator, since the overload below replaces a null context with
        // LicenseValidator.GetCurrent.
        return OpenResourceStream(ref url, (LicenseValidator) null);
    }

    public static Stream OpenResourceStream(ref string url, LicenseValidator rootContext)
    {
        if ((url == null) || (url.Length == 0))
        {
            return null;
        }
        Uri uri2 = null;
        try
        {
            Uri uri;
            Stream stream;
            if (rootContext == null)
            {
                // A null context is replaced by the current one, and that value also reaches
                // BuildResourceUri and OpenUriStream.
                rootContext = LicenseValidator.GetCurrent();
            }
            // In offline mode nothing is opened and url is left unchanged, since uri2 is still
            // null.
            if ((rootContext != null) && rootContext.GetOptions().IsOffline())
            {
                return null;
            }
            // The input may list several locations; each is tried in order until one yields a
            // stream.
            foreach (string str in DelimitedStringList.FromDelimitedString(url))
            {
                // Reset per candidate so the finally block writes back the last URI that was
                // actually built.
                uri2 = null;
                try
                {
                    uri = uri2 = BuildResourceUri(str, rootContext);
                    string extension = Path.GetExtension(uri2.AbsolutePath);
                    UriBuilder builder = new UriBuilder(uri2);
                    // Walks the UI culture chain; the InvariantCulture return below is what ends
                    // the loop, since its Parent is itself.
                    for (CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture; currentUICulture != null; currentUICulture = currentUICulture.Parent)
                    {
                        try
                        {
                            if (currentUICulture == CultureInfo.InvariantCulture)
                            {
                                // The invariant step opens the unlocalized URI; if that returns
                                // null, null is returned at once and later candidates are not
                                // tried.
                                return OpenUriStream(rootContext, uri);
                            }
                            // Inserts the culture name before the extension: "img.png" under
                            // "de-DE" becomes "img.de-DE.png", then "img.de.png" for the parent.
                            builder.Path = Path.ChangeExtension(uri2.AbsolutePath, currentUICulture.Name + extension);
                            stream = OpenUriStream(rootContext, builder.Uri);
                            if (stream != null)
                            {
                                return stream;
                            }
                        }
                        catch (WebException)
                        {
                            // Web errors for localized variants are skipped; for the unlocalized
                            // URI the rethrow is caught by the handler below, which moves on to
                            // the next candidate.
                            if (currentUICulture == CultureInfo.InvariantCulture)
                            {
                                throw;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
        finally
        {
            if (uri2 != null)
            {
                // Hands the last resolved URI back to the caller even when no stream was found, so
                // url may change despite a null result.
                url = uri2.ToString();
            }
        }
    }

    private static Stream OpenUriStream(LicenseValidator rootContext, Uri uri)
    {
        // The scheme is compared with a table string, ignoring case; a match goes to
        // PackResourceLoader.
        if (string.Compare(uri.Scheme, StringTable.Get(-908946747), true) == 0)
        {
            PackResourceLoader loader = new PackResourceLoader();
            return loader.OpenStream(uri);
        }
        // A second table scheme needs a context; without one the result is null rather than an
        // exception.
        if (string.Compare(uri.Scheme, StringTable.Get(-908920099), true) == 0)
        {
            if (rootContext == null)
            {
                return null;
            }
            ProjectResourceHandler handler = new ProjectResourceHandler();
            return handler.OpenStream(uri, rootContext);
        }
        WebRequest request = WebRequest.Create(uri);
        // Other schemes use a plain WebRequest with a 5000 ms timeout; the response stream is
        // returned and the caller must close it.
        request.Timeout = 0x1388;
        return request.GetResponse().GetResponseStream();
    }

    public static byte[] ReadAllBytes(string url)
    {
        // The whole read is inside using, so the stream is closed on every return path.
        using (Stream stream = OpenResourceStream(url))
        {
            if (stream == null)
            {
                return null;
            }
            byte[] buffer = null;
            try
            {
                // Length throws on streams that cannot report it; the catch leaves buffer null and
                // selects the chunked path.
                buffer = new byte[stream.Length];
            }
            catch
            {
            }
            if (buffer == null)
            {
                byte[] buffer2 = new byte[0x400];
                using (MemoryStream stream2 = new MemoryStream())
                {
                    // Copies in 1024-byte chunks and stops at the first read shorter than a full
                    // chunk.
                    int count = stream.Read(buffer2, 0, buffer2.Length);
                    while (count > 0)
                    {
                        stream2.Write(buffer2, 0, count);
                        if (count < buffer2.Length)
                        {
                            break;
                        }
                        count = stream.Read(buffer2, 0, buffer2.Length);
                    }
                    return stream2.ToArray();
                }
            }
            // Known length: a single Read fills the buffer allocated to that size.
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }
    }

    public static Uri BuildResourceUri(string location, LicenseValidator context)
    {
        if (context == null)
        {
            context = LicenseValidator.GetCurrent();
        }
        // Each context-derived argument falls back to null when neither a context is given nor one
        // is current.
        return ClipboardHelper.ResolveUri(location, (context == null) ? null : context.GetProperties(), (context == null) ? null : context.GetBaseUri(), (context == null) ? null : context.GetTargetType());
    }

    public static Bitmap CaptureControlBitmap(Control control)
    {
        if (control == null)
        {
            return null;
        }
        Form form = control.FindForm();
        // A disposed control, or one on a disposed form, gives null instead of throwing.
        if (control.IsDisposed || ((form != null) && form.IsDisposed))
        {
            return null;
        }
        if (control.InvokeRequired)
        {
            // Calls are marshalled to the control's UI thread, where this method runs again and
            // does the capture.
            return (control.Invoke(new BitmapCaptureDelegate(CaptureControlBitmap), new object[] { control }) as Bitmap);
        }
        // Priority is raised for the capture and restored when the scope is disposed.
        using (TemporaryThreadPriority(ThreadPriority.Highest))
        {
            if (!control.IsHandleCreated)
            {
                // A window handle is needed for the message sent below, so one is created first.
                control.CreateControl();
            }
            Bitmap image = new Bitmap(control.Width, control.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                IntPtr hdc = graphics.GetHdc();
                ArrayList list = new ArrayList();
                try
                {
                    // Double buffering is turned off on the whole child tree so painting goes into
                    // the supplied device context; the reflected methods must already be set by
                    // InitializeDoubleBuffering.
                    DisableDoubleBuffering(control, list);
                    // Asks the control to paint itself into the bitmap's device context; the
                    // message and flag values are passed as they stand.
                    NativeMethods.SendMessage(control.Handle, 0x317, hdc, (IntPtr) 0x17);
                    return image;
                }
                finally
                {
                    // The device context must be released before the bitmap is used, and each
                    // control whose style was on gets it back.
                    graphics.ReleaseHdc(hdc);
                    foreach (Control control2 in list)
                    {
                        setStyleMethod.Invoke(control2, new object[] { doubleBufferStyles, true });
                    }
                }
            }
        }
    }

    public static bool InitializeDoubleBuffering()
    {
        if (doubleBufferingState == 0)
        {
            try
            {
                Control control = new Control();
                // Both Control methods are found by table-string names through non-public instance
                // reflection.
                getStyleMethod = typeof(Control).GetMethod(StringTable.Get(-908983213), BindingFlags.NonPublic | BindingFlags.Instance);
                setStyleMethod = typeof(Control).GetMethod(StringTable.Get(-908983230), BindingFlags.NonPublic | BindingFlags.Instance);
                if ((getStyleMethod != null) && (setStyleMethod != null))
                {
                    // A trial call on a throwaway control; if it throws, the state becomes -1.
                    setStyleMethod.Invoke(control, new object[] { ControlStyles.DoubleBuffer, true });
                }
                // State becomes 1 whenever no exception is thrown, even if either lookup returned
                // null.
                doubleBufferingState = 1;
            }
            catch
            {
                doubleBufferingState = -1;
            }
        }
        return (doubleBufferingState == 1);
    }

    private static void DisableDoubleBuffering(Control control, ArrayList controls)
    {
        // The list doubles as the restore list: only controls that had the style are added and
        // switched off.
        if (!controls.Contains(control))
        {
            if ((bool) getStyleMethod.Invoke(control, new object[] { doubleBufferStyles }))
            {
                controls.Add(control);
                setStyleMethod.Invoke(control, new object[] { doubleBufferStyles, false });
            }
            if (control.HasChildren)
            {
                foreach (object obj2 in control.Controls)
                {
                    // Recurses into every child so nested controls also stop buffering during
                    // capture.
                    DisableDoubleBuffering((Control) obj2, controls);
                }
            }
        }
    }

    public static Microsoft.Win32.RegistryKey OpenRegistryKey(string keyName, bool writable)
    {
        ArgumentGuard.NotNull(keyName, StringTable.Get(-908983119));
        // An optional 9-character table prefix shifts all later offsets by 9; the minimum lengths
        // 5 and 14 cover the 4-character hive code, one separator and the prefix.
        int num = keyName.StartsWith(StringTable.Get(-908922396)) ? 9 : 0;
        if (((num == 0) && (keyName.Length < 5)) || ((num == 9) && (keyName.Length < 14)))
        {
            throw new ArgumentException(ResourceFormatter.Format(StringTable.Get(-908983125), new object[] { keyName }), StringTable.Get(-908974826));
        }
        Microsoft.Win32.RegistryKey localMachine = null;
        Microsoft.Win32.RegistryKey key2;
        bool flag = false;
        // The hive is chosen by a 4-character code compared at the offset, ignoring case; five
        // codes are recognized.
        if (string.Compare(keyName, num, StringTable.Get(-908983154), 0, 4, true, CultureInfo.InvariantCulture) == 0)
        {
            localMachine = Microsoft.Win32.Registry.LocalMachine;
        }
        else if (string.Compare(keyName, num, StringTable.Get(-908983167), 0, 4, true, CultureInfo.InvariantCulture) == 0)
        {
            localMachine = Microsoft.Win32.Registry.CurrentUser;
        }
        else if (string.Compare(keyName, num, StringTable.Get(-908983052), 0, 4, true, CultureInfo.InvariantCulture) == 0)
        {
            localMachine = Microsoft.Win32.Registry.ClassesRoot;
        }
        else if (string.Compare(keyName, num, StringTable.Get(-908983057), 0, 4, true, CultureInfo.InvariantCulture) == 0)
        {
            localMachine = Microsoft.Win32.Registry.CurrentUser;
            // For the last two codes, flag allows falling back to the other of CurrentUser and
            // LocalMachine when the key is missing.
            flag = true;
        }
        else if (string.Compare(keyName, num, StringTable.Get(-908983070), 0, 4, true, CultureInfo.InvariantCulture) == 0)
        {
            localMachine = Microsoft.Win32.Registry.LocalMachine;
            flag = true;
        }
        // No recognized code: the same ArgumentException as for too-short names.
        if (localMachine == null)
        {
            throw new ArgumentException(ResourceFormatter.Format(StringTable.Get(-908983125), new object[] { keyName }), StringTable.Get(-908974826));
        }
        // Skips the code and its separator: "ABCD\Soft\X" with offset 0 gives subkey "Soft\X".
        string subKeyName = keyName.Substring(num + 5);
        key2 = localMachine.OpenSubKey(subKeyName, writable);
        if (flag && (key2 == null))
        {
            // Falls back only for flagged codes and only when the first hive lacked the key; the
            // result may still be null.
            key2 = (localMachine == Microsoft.Win32.Registry.CurrentUser) ? Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyName, writable) : Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKeyName, writable);
        }
        return key2;
    }

    [ComVisible(false)]
    public static string GetConfigRelativePath(string fileName)
    {
        // With no configuration file there is no directory to resolve against, so null is
        // returned.
        if (AppDomain.CurrentDomain.SetupInformation.ConfigurationFile == null)
        {
            return null;
        }
        return Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile), fileName);
    }

    public static void ShellDeletePath(string path)
    {
        if ((path != null) && (path.Length != 0))
        {
            int num;
            // flag marks paths that begin with a table prefix; these are rewritten below and are
            // not checked for existence.
            bool flag = path.StartsWith(StringTable.Get(-908983083));
            try
            {
                // A native library is loaded on a separate thread and joined, so loading completes
                // before continuing; all failures are ignored.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        NativeMethods.LoadLibraryEx(StringTable.Get(-908982831), IntPtr.Zero, 0);
                        Marshal.GetLastWin32Error();
                    }
                    catch
                    {
                    }
                });
                thread.Start();
                thread.Join();
            }
            catch
            {
            }
            using (new DisposableGuard())
            {
                // Each table prefix is stripped by a fixed length and sometimes replaced by
                // another table string; unmatched flagged paths lose their first 5 characters.
                if (flag)
                {
                    if (path.StartsWith(StringTable.Get(-908983095)))
                    {
                        path = path.Substring(10);
                    }
                    else if (path.StartsWith(StringTable.Get(-908977362)))
                    {
                        path = StringTable.Get(-908977378) + path.Substring(9);
                    }
                    else if (path.StartsWith(StringTable.Get(-908977399)))
                    {
                        path = StringTable.Get(-908977297) + path.Substring(0x18);
                    }
                    else if (path.StartsWith(StringTable.Get(-908977315)))
                    {
                        path = StringTable.Get(-908977297) + path.Substring(9);
                    }
                    else if (path.StartsWith(StringTable.Get(-908977331)))
                    {
                        path = path.Substring(9);
                    }
                    else if (path.StartsWith(StringTable.Get(-908977230)))
                    {
                        path = StringTable.Get(-908977246) + path.Substring(9);
                    }
                    else if (path.StartsWith(StringTable.Get(-908977267)))
                    {
                        path = path.Substring(10);
                    }
                    else if (path.StartsWith(StringTable.Get(-908977157)))
                    {
                        path = StringTable.Get(-908977174) + path.Substring(8);
                    }
                    else
                    {
                        path = path.Substring(5);
                    }
                }
                else if (!File.Exists(path) && !Directory.Exists(path))
                {
                    return;
                }
                IntPtr dacl = IntPtr.Zero;
                IntPtr securityDescriptor = IntPtr.Zero;
                IntPtr newAcl = IntPtr.Zero;
                // Embedded NUL characters are removed before the path reaches the native calls.
                if (path.IndexOf('\0') > -1)
                {
                    path = path.Replace(StringTable.Get(-908973248), string.Empty);
                }
                try
                {
                    // Reads the object's current DACL; the object type code depends on flag, and a
                    // non-zero status becomes a Win32Exception.
                    if ((num = NativeMethods.GetNamedSecurityInfo(path, flag ? 4 : 1, 4, IntPtr.Zero, IntPtr.Zero, out dacl, IntPtr.Zero, out securityDescriptor)) != 0)
                    {
                        throw new Win32Exception(num);
                    }
                    // Builds one explicit access entry for a SID converted from a table string,
                    // using the given permission, mode and trustee values.
                    NativeMethods.NativeRecord access = new NativeMethods.NativeRecord();
                    access.AccessPermissions = 0x1fffff;
                    access.AccessMode = 1;
                    access.Inheritance = 0;
                    if (!NativeMethods.ConvertStringSidToSid(StringTable.Get(-908977186), ref access.Trustee.Name))
                    {
                        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                    }
                    access.Trustee.MultipleTrustee = IntPtr.Zero;
                    access.Trustee.MultipleTrusteeOperation = 0;
                    access.Trustee.TrusteeType = 5;
                    // Deletes ACE 0 repeatedly until DeleteAce fails, which empties the existing
                    // DACL before the single new entry is merged.
                    do
                    {
                    }
                    while (NativeMethods.DeleteAce(dacl, 0));
                    // SetEntriesInAcl returns a new ACL in newAcl; it is freed in the finally
                    // block.
                    if ((num = NativeMethods.SetEntriesInAcl(1, ref access, dacl, out newAcl)) != 0)
                    {
                        throw new Win32Exception(num);
                    }
                    // Writes the new DACL back with the given security-information flags.
                    if ((num = NativeMethods.SetNamedSecurityInfo(path, flag ? 4 : 1, 0x20000004, IntPtr.Zero, IntPtr.Zero, newAcl, IntPtr.Zero)) != 0)
                    {
                        throw new Win32Exception(num);
                    }
                }
                finally
                {
                    // dacl points inside the security descriptor, so only the descriptor and the
                    // new ACL are freed.
                    if (securityDescriptor != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(securityDescriptor);
                    }
                    if (newAcl != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(newAcl);
                    }
                }
            }
        }
    }

    public static string FormatDuration(long num, long den, bool appendUnit)
    {
        string s = null;
        // den, not num, picks the scale: num=5400 with den=5400 goes to the 3600 branch, 5400/3600
        // = 1.5, and Math.Ceiling gives 2.
        if (den > 0x15180L)
        {
            s = StringTable.Get(-908977204);
            num = (int) Math.Ceiling((double) (((float) num) / ((float) 0x15180L)));
        }
        else if (den > 0xe10L)
        {
            s = StringTable.Get(-908977215);
            num = (int) Math.Ceiling((double) (((float) num) / ((float) 0xe10L)));
        }
        else if (den > 60L)
        {
            s = StringTable.Get(-908977609);
            num = (int) Math.Ceiling((double) (((float) num) / ((float) 60L)));
        }
        else
        {
            // At 60 or below num is left unscaled.
            s = StringTable.Get(-908977625);
        }
        if (appendUnit)
        {
            // A count of 1 drops the last character of the unit string before it is formatted.
            if (num == 1L)
            {
                s = s.Substring(0, s.Length - 1);
            }
            return string.Format(StringTable.Get(-908942817), num, ResourceFormatter.Format(s, new object[0]));
        }
        // Without a unit only the scaled number is returned.
        return num.ToString();
    }

    public static string FormatTimestamp(DateTime dt)
    {
        // Formats six components with a table format string; the result is not tied to dt's Kind.
        return string.Format(StringTable.Get(-908977641), new object[] { dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second });
    }

    public static DateTime ParseUtcTimestamp(string ts)
    {
        ArgumentGuard.NotNull(ts, StringTable.Get(-908922196));
        // Exactly 19 characters; fields are read at offsets 0 (4 digits), 5, 8, 11, 14 and 17 (2
        // digits each), and the characters between them are never checked.
        if (ts.Length != 0x13)
        {
            throw new ArgumentException(StringTable.Get(-908977567), StringTable.Get(-908977588));
        }
        // The result is marked UTC whatever the input represents.
        return new DateTime(ParseDigits(ts, 0, 4), ParseDigits(ts, 5, 2), ParseDigits(ts, 8, 2), ParseDigits(ts, 11, 2), ParseDigits(ts, 14, 2), ParseDigits(ts, 0x11, 2), DateTimeKind.Utc);
    }

    public static int ParseDigits(string s, int offset, int length)
    {
        if (s == null)
        {
            return 0;
        }
        // No digit or overflow checks: each character adds its code minus '0', so "-12" gives -12
        // but "1a" gives 10 + 49 = 59.
        int num2 = 0;
        int num3 = offset;
        bool flag = false;
        // A leading '-' is skipped and negates the result; length 0 returns 0.
        if ((length > 0) && (s[offset] == '-'))
        {
            num3++;
            flag = true;
        }
        for (int i = offset + length; num3 < i; num3++)
        {
            num2 = (num2 * 10) + (s[num3] - '0');
        }
        return (flag ? -num2 : num2);
    }

    public static int ParseDigits(string s)
    {
        if (s == null)
        {
            return 0;
        }
        // Null gives 0 and an empty string also gives 0, since the loop never runs.
        return ParseDigits(s, 0, s.Length);
    }

    public static string EnumToFlagNames(object value, string separator)
    {
        // Non-enum values are rejected here; the int unbox below also requires an int-based enum.
        if (!(value is System.Enum))
        {
            throw new InvalidCastException(StringTable.Get(-908977593));
        }
        if (separator == null)
        {
            // A null separator is replaced by a table default.
            separator = StringTable.Get(-908939506);
        }
        int num = 1;
        int num2 = (int) value;
        Type enumType = value.GetType();
        // Zero has no set bits, so the name of the zero value is returned, which may be null.
        if (num2 == 0)
        {
            return Enum.GetName(enumType, value);
        }
        StringBuilder builder = new StringBuilder();
        // Tests bits 1, 2, 4 and so on; shifting 1<<30 gives a negative value and ends the loop,
        // so bit 31 is never examined. Value 5 yields the names for 1 and 4 joined by the
        // separator.
        for (; num > 0; num = num << 1)
        {
            int num3 = num & num2;
            if (num3 != 0)
            {
                if (builder.Length > 0)
                {
                    builder.Append(separator);
                }
                builder.Append(Enum.GetName(enumType, num3));
            }
        }
        return builder.ToString();
    }

    public static string IdentityText(string text)
    {
        return text;
    }

    public static string IdentityTextCopy(string text)
    {
        return text;
    }

    public static string BuildEnvironmentReport()
    {
        StringBuilder builder = new StringBuilder(0x100);
        try
        {
            // Each line is a formatted label, a table separator, then a value; any exception
            // appends its message and returns the partial text.
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977485), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            builder.Append(FormatTimestamp(DateTime.UtcNow));
            builder.Append(StringTable.Get(-908977514));
            builder.Append(FormatTimestamp(DateTime.Now));
            builder.Append(Environment.NewLine);
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977528), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            try
            {
                // A null entry assembly, as in some hosts, prints a table placeholder instead.
                builder.Append((entryAssembly == null) ? StringTable.Get(-908977418) : entryAssembly.FullName);
            }
            catch (Exception exception)
            {
                builder.Append(exception.Message);
            }
            builder.Append(Environment.NewLine);
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977432), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            builder.Append(AppDomain.CurrentDomain.BaseDirectory);
            builder.Append(Environment.NewLine);
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977450), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            builder.Append(OperatingSystemInfo.GetCurrent().ToString());
            builder.Append(Environment.NewLine);
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977465), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            builder.Append(Environment.OSVersion.Version);
            builder.Append(Environment.NewLine);
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977871), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            builder.Append(Environment.Version);
            builder.Append(Environment.NewLine);
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977892), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            // Reports process bitness by choosing one of two table strings.
            builder.Append(NativeMethods.Is64BitProcess ? StringTable.Get(-908977800) : StringTable.Get(-908977909));
            builder.Append(Environment.NewLine);
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977811), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            builder.Append((MemoryKind) EnvironmentProbe.GetMemoryKind());
            builder.Append(Environment.NewLine);
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977836), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            builder.Append(CultureInfo.CurrentCulture);
            builder.Append(StringTable.Get(-908977514));
            builder.Append(CultureInfo.CurrentUICulture);
            builder.Append(Environment.NewLine);
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977852), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            builder.Append(Encoding.Default.EncodingName);
            builder.Append(Environment.NewLine);
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977739), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            builder.Append(IsSandboxed());
            builder.Append(Environment.NewLine);
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908977758), new object[0]));
            builder.Append(StringTable.Get(-908977507));
            // The extended diagnostics block is last, with no trailing newline.
            builder.Append(ExtendedDiagnostics.GetCurrent().BuildReport());
            return builder.ToString();
        }
        catch (Exception exception2)
        {
            builder.Append(exception2.Message);
        }
        return builder.ToString();
    }

    public static string BuildAssemblyReport()
    {
        StringBuilder builder = new StringBuilder(0x200);
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        // Sorted by AssemblyNameComparer so the report order is stable.
        Array.Sort(assemblies, new AssemblyNameComparer());
        foreach (Assembly assembly in assemblies)
        {
            // Entries are separated by one blank line; the first entry has none before it.
            if (builder.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(Environment.NewLine);
            }
            try
            {
                AssemblyName aname = assembly.GetName();
                builder.Append(aname.Name);
                // A table marker is appended unless the name starts with one of four table
                // prefixes.
                if ((!aname.Name.StartsWith(StringTable.Get(-908923082)) && !aname.Name.StartsWith(StringTable.Get(-908942609))) && (!aname.Name.StartsWith(StringTable.Get(-908923099)) && !aname.Name.StartsWith(StringTable.Get(-908923114))))
                {
                    builder.Append(StringTable.Get(-908977778));
                }
                builder.Append(Environment.NewLine);
                RuntimeVersion version = TypeNameResolver.GetAssemblyVersion(assembly);
                builder.Append('\t');
                // The second line shows the assembly name's version and the version from
                // TypeNameResolver formatted with a table format.
                builder.AppendFormat(CultureInfo.InvariantCulture, StringTable.Get(-908977785), new object[] { aname.Version, version.FormatWith(StringTable.Get(-908977673)) });
                builder.Append(Environment.NewLine);
                builder.Append('\t');
                // Dynamic assemblies, identified as AssemblyBuilder or by a runtime type name
                // matching a table string, get a placeholder because they have no location.
                if (!(assembly is AssemblyBuilder) && (assembly.GetType().Name != StringTable.Get(-908923133)))
                {
                    // CodeBase beginning with a 7-character table prefix prints Location; any
                    // other CodeBase is printed as it stands.
                    if (string.Compare(StringTable.Get(-908923045), 0, assembly.CodeBase, 0, 7, true, CultureInfo.InvariantCulture) == 0)
                    {
                        builder.Append(assembly.Location);
                    }
                    else
                    {
                        builder.Append(assembly.CodeBase);
                    }
                }
                else
                {
                    builder.Append(ResourceFormatter.Format(StringTable.Get(-908923063), new object[0]));
                }
            }
            catch (Exception exception)
            {
                // A failure for one assembly appends its message and the loop goes on to the next.
                builder.Append(exception.Message);
            }
        }
        return builder.ToString();
    }

    public static string BuildDiagnosticReport(string title, ErrorList errors, LicenseValidator context)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(ResourceFormatter.Format(StringTable.Get(-908977697), new object[0]));
        builder.Append(Environment.NewLine);
        builder.Append(StringTable.Get(-908971380));
        builder.Append(Environment.NewLine);
        builder.Append(DateTime.UtcNow.ToString());
        builder.Append(Environment.NewLine);
        if (context != null)
        {
            // The expiry line is written only when the options hold a real expiry date; the
            // printed value comes from GetExpiryTime.
            if (context.GetOptions().GetExpiryDate() != DateTime.MinValue)
            {
                builder.Append('\t');
                builder.Append(context.GetExpiryTime().ToString());
                builder.Append(Environment.NewLine);
            }
            builder.Append(context.GetTargetType().ToString());
            builder.Append(Environment.NewLine);
        }
        builder.Append(StringTable.Get(-908971380));
        builder.Append(Environment.NewLine);
        builder.Append(Environment.NewLine);
        builder.Append(title);
        builder.Append(Environment.NewLine);
        builder.Append(Environment.NewLine);
        // The error section appears only for a non-empty list.
        if ((errors != null) && (errors.Count > 0))
        {
            builder.Append(ResourceFormatter.Format(StringTable.Get(-908978115), new object[0]));
            builder.Append(Environment.NewLine);
            builder.Append(Environment.NewLine);
            builder.Append(errors.ToString());
        }
        builder.Append(Environment.NewLine);
        builder.Append(Environment.NewLine);
        if (context != null)
        {
            // Environment and assembly reports are included only when the context's properties
            // request them, so a null context omits both.
            if (context.GetProperties().IncludeEnvironmentReport())
            {
                builder.Append(ResourceFormatter.Format(StringTable.Get(-908971359), new object[0]));
                builder.Append(Environment.NewLine);
                builder.Append(StringTable.Get(-908971380));
                builder.Append(Environment.NewLine);
                builder.Append(Environment.NewLine);
                builder.Append(BuildEnvironmentReport());
                builder.Append(Environment.NewLine);
                builder.Append(Environment.NewLine);
            }
            if (context.GetProperties().IncludeAssemblyReport())
            {
                builder.Append(ResourceFormatter.Format(StringTable.Get(-908971307), new object[0]));
                builder.Append(Environment.NewLine);
                builder.Append(StringTable.Get(-908971380));
                builder.Append(Environment.NewLine);
                builder.Append(Environment.NewLine);
                builder.Append(BuildAssemblyReport());
            }
            // The last exception is written after four blank lines, under a heading and rule line.
            if (context.GetLastException() != null)
            {
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine(ResourceFormatter.Format(StringTable.Get(-908978133), new object[0]));
                builder.AppendLine(StringTable.Get(-908971380));
                builder.AppendLine(context.GetLastException().ToString());
                builder.AppendLine();
            }
        }
        if (context != null)
        {
            // The log text is wrapped between two format strings that both include the machine
            // name.
            builder.AppendFormat(StringTable.Get(-908934297), Environment.MachineName);
            builder.Append(context.GetLogText());
            builder.AppendFormat(StringTable.Get(-908934269), Environment.MachineName);
        }
        return builder.ToString();
    }

    public static bool IsProxyError(Exception error, LicenseValidator context)
    {
        if (error != null)
        {
            WebException exception = error as WebException;
            if (exception != null)
            {
                WebExceptionStatus status = exception.Status;
                // Two WebException statuses count as proxy errors without inspecting the message.
                if ((status == WebExceptionStatus.ProxyNameResolutionFailure) || (status == WebExceptionStatus.RequestProhibitedByProxy))
                {
                    return true;
                }
            }
            if (error.Message != null)
            {
                // Otherwise the formatted message is lowercased and searched for any of three
                // table substrings.
                string str = ExceptionFormatter.GetExceptionMessage(error, context).ToLower();
                if (((str.IndexOf(StringTable.Get(-908922620)) > -1) || (str.IndexOf(StringTable.Get(-908978154)) > -1)) || (str.IndexOf(StringTable.Get(-908978169)) > -1))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static IDisposable TemporaryThreadPriority(ThreadPriority priority)
    {
        // Dispose the result on the same thread, since the scope sets Thread.CurrentThread on both
        // ends.
        return new ThreadPriorityScope(priority);
    }

    public static SymmetricAlgorithm CreateSymmetricAlgorithm(bool aes)
    {
        // A new instance of the type chosen in the static constructor; the argument is not
        // consulted.
        return (Activator.CreateInstance(symmetricAlgorithmType) as SymmetricAlgorithm);
    }

    public static AssemblyName GetAssemblyName(Assembly asm)
    {
        // Parses the display name into a new AssemblyName rather than calling Assembly.GetName.
        return new AssemblyName(asm.FullName);
    }

    public static Version GetAssemblyVersion(Assembly asm)
    {
        return GetAssemblyName(asm).Version;
    }

    public static bool RoundTripXml(IXmlPersistable source, IXmlPersistable target, IXmlContext context)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            XmlTextWriter writer;
            bool result;
            // UTF-8 without a byte order mark; a false from WriteXml returns false before any
            // reading.
            using (writer = new XmlTextWriter(stream, new UTF8Encoding(false)))
            {
                if (!source.WriteXml(writer, context))
                {
                    return false;
                }
                // Flush then rewind so the reader sees the complete document from its start.
                writer.Flush();
                stream.Seek(0L, SeekOrigin.Begin);
                using (XmlTextReader reader = new XmlTextReader(stream))
                {
                    result = target.ReadXml(reader);
                }
            }
            return result;
        }
    }

    private sealed class ThreadPriorityScope : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the old priority is captured
        /// before it is changed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ThreadPriority previousPriority = Thread.CurrentThread.Priority;

        public ThreadPriorityScope(ThreadPriority priority)
        {
            Thread.CurrentThread.Priority = priority;
        }

        public void Dispose()
        {
            Thread.CurrentThread.Priority = this.previousPriority;
        }
    }

    /// <summary>
    /// Delegate type passed to Control.Invoke to re-run CaptureControlBitmap on the UI thread.
    /// </summary>
    private delegate Bitmap BitmapCaptureDelegate(Control control);
}
