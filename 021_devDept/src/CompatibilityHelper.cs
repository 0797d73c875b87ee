/// <summary>
/// Holds static helpers for environment probes, resource and URI loading, registry and
/// file-permission access, value formatting and parsing, and text reports for diagnostics. Some
/// probes cache their answer in static int fields: serviceState and windowsCeState start at -1 for
/// unchecked, while rijndaelState and doubleBufferState start at 0. The static constructor picks,
/// once, the symmetric algorithm type that CreateSymmetricAlgorithm creates. Stream loading runs
/// from LoadImage or ReadAllBytes through OpenLocalizedStream, which builds a URI with
/// BuildResourceUri and tries culture-specific variants before OpenUriStream opens each candidate.
/// CaptureControlBitmap uses the reflected style methods stored by TryEnableDoubleBuffer, so that
/// method must run first.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal static class CompatibilityHelper {
    /// <summary>
    /// Type that CreateSymmetricAlgorithm creates through Activator on each call. The static
    /// constructor sets it, first from a type found in a loaded assembly and otherwise from the
    /// CanUseRijndael result.
    /// </summary>
    static System.Type symmetricAlgorithmType;
    /// <summary>
    /// Cached IsRunningAsService answer: -1 means not checked yet (set by the static constructor),
    /// 0 means interactive and 1 means not interactive.
    /// </summary>
    static int serviceState;
    /// <summary>
    /// Cached IsWindowsCe answer with the same -1, 0, 1 meaning. Only IsWindowsCe writes it, under
    /// a lock.
    /// </summary>
    static int windowsCeState;
    /// <summary>
    /// Cached CanUseRijndael answer. 0, the field default, means not checked yet. -1 means
    /// RijndaelManaged could be constructed. 1 means its constructor threw
    /// InvalidOperationException.
    /// </summary>
    static int rijndaelState;
    /// <summary>
    /// True when demanding SkipVerification threw a SecurityException while the type initialized.
    /// CanSkipVerification returns this value as it stands.
    /// </summary>
    static readonly bool verificationDenied;
    /// <summary>
    /// Non-public Control instance method found by reflection in TryEnableDoubleBuffer. It is null
    /// until that method has run, and both DisableDoubleBuffering and CaptureControlBitmap call it
    /// without a null check.
    /// </summary>
    static System.Reflection.MethodInfo setStyleMethod;
    /// <summary>
    /// Reflected partner of setStyleMethod. It reads whether a control has the doubleBufferStyles
    /// bits and is null until TryEnableDoubleBuffer runs.
    /// </summary>
    static System.Reflection.MethodInfo getStyleMethod;
    /// <summary>
    /// Style mask that is turned off during capture and restored afterwards. On runtime major
    /// version 2 or later it also includes OptimizedDoubleBuffer, so a control must carry both bits
    /// to count as double buffered.
    /// </summary>
    static readonly System.Windows.Forms.ControlStyles doubleBufferStyles;
    /// <summary>
    /// Cached TryEnableDoubleBuffer result: 0 means not tried, 1 means the lookup block finished,
    /// -1 means it threw.
    /// </summary>
    static int doubleBufferState;
    /// <summary>
    /// Runs once before any member is used. IsSkipVerificationDenied is evaluated here, so its
    /// SecurityException handling happens during type initialization.
    /// </summary>
    static CompatibilityHelper() {
        serviceState = -1;
        windowsCeState = -1;
        verificationDenied = IsSkipVerificationDenied();
        // Example: on a runtime whose Environment.Version.Major is 4 the mask is DoubleBuffer |
        // OptimizedDoubleBuffer. On version 1 it is DoubleBuffer alone.
        doubleBufferStyles = System.Environment.Version.Major >= 2 ? System.Windows.Forms.ControlStyles.DoubleBuffer | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer : System.Windows.Forms.ControlStyles.DoubleBuffer;
        try {
            // A missing or invalid assembly file is swallowed by the two catches below. Any other
            // exception escapes the static constructor and makes the type unusable. GetType
            // returns null when the assembly loads but lacks the type, which the null check below
            // handles.
            symmetricAlgorithmType = System.Reflection.Assembly.Load(StringResolver.Lookup(966133534)).GetType(StringResolver.Lookup(966133411));
        } catch (System.IO.FileNotFoundException) {
        } catch (System.BadImageFormatException) {
        }
        if (symmetricAlgorithmType == null) {
            // Fallback choice: RandomKeyRijndael when constructing RijndaelManaged threw
            // InvalidOperationException, and RijndaelManaged otherwise.
            symmetricAlgorithmType = CanUseRijndael() ? typeof(RandomKeyRijndael) : typeof(System.Security.Cryptography.RijndaelManaged);
        }
    }

    /// <summary>
    /// Constant false. Callers branching on it never take the legacy path.
    /// </summary>
    public static bool IsLegacyPlatform() {
        return false;
    }

    public static bool IsUnsupportedHost() {
        return false;
    }

    /// <summary>
    /// Computed lazily on the first call. A non-interactive process (UserInteractive false) stores
    /// 1 and reports true from then on.
    /// </summary>
    public static bool IsRunningAsService() {
        if (serviceState == -1) {
            serviceState = System.Environment.UserInteractive ? 0 : 1;
        }
        return serviceState == 1;
    }

    /// <summary>
    /// Reading CursorSize needs a console handle. When none is attached the property throws
    /// IOException, which is mapped to false. Other exception types propagate.
    /// </summary>
    public static bool IsConsoleAvailable() {
        try {
            return System.Console.CursorSize > 0;
        } catch (System.IO.IOException) {
            return false;
        }
    }

    /// <summary>
    /// Constant false. BuildEnvironmentReport prints this value, so that report line always reads
    /// False.
    /// </summary>
    public static bool IsHeadlessHost() {
        return false;
    }

    /// <summary>
    /// Double-checked lock on ContextRegistry.fii. The outer test skips locking once a value is
    /// cached, and the inner test stops a second thread from recomputing after waiting on the lock.
    /// </summary>
    public static bool IsWindowsCe() {
        if (windowsCeState == -1) {
            lock (ContextRegistry.fii) {
                if (windowsCeState == -1) {
                    // When the platform bitwise-ANDed with WinCE is non-zero, the result comes
                    // from NativeMethods.jaf(4096) being non-zero. Otherwise 0 is cached with no
                    // native call.
                    if ((System.Environment.OSVersion.Platform & System.PlatformID.WinCE) != 0) {
                        windowsCeState = (NativeMethods.jaf(4096) == 0) ? 0 : 1;
                    } else {
                        windowsCeState = 0;
                    }
                }
            }
        }
        return windowsCeState == 1;
    }

    /// <summary>
    /// Probes once. It returns true only when the RijndaelManaged constructor threw
    /// InvalidOperationException. A successful construction stores -1, which is also non-zero, so
    /// later calls skip the probe and return false.
    /// </summary>
    public static bool CanUseRijndael() {
        if (rijndaelState == 0) {
            try {
                new System.Security.Cryptography.RijndaelManaged();
                rijndaelState = -1;
            } catch (System.InvalidOperationException) {
                rijndaelState = 1;
            }
        }
        return rijndaelState == 1;
    }

    /// <summary>
    /// Returns the field captured at type initialization, which is true when the SkipVerification
    /// demand failed.
    /// </summary>
    public static bool CanSkipVerification() {
        return verificationDenied;
    }

    /// <summary>
    /// Called only from the static constructor. Only SecurityException is mapped to true, and other
    /// exceptions from the demand propagate.
    /// </summary>
    private static bool IsSkipVerificationDenied() {
        try {
            var permission = new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.SkipVerification);
            permission.Demand();
            return false;
        } catch (System.Security.SecurityException) {
            return true;
        }
    }

    /// <summary>
    /// A null uri is replaced by a built-in address. Any failure, whether in creating the request,
    /// timing out or getting an error response, yields false, and the response is disposed at once
    /// because only success matters.
    /// </summary>
    public static bool IsUriReachable(System.Uri uri) {
        if (uri == null) {
            uri = new System.Uri(StringResolver.Lookup(966173443));
        }
        try {
            System.Net.WebRequest request = System.Net.WebRequest.Create(uri);
            // The timeout in milliseconds is whatever NetworkSettings.GetMaxConnections returns.
            request.Timeout = NetworkSettings.GetMaxConnections();
            using (var response = request.GetResponse()) {
            }
            return true;
        } catch {
            return false;
        }
    }

    /// <summary>
    /// Builds a proxy that bypasses local addresses, has an empty bypass list, and sends the same
    /// credential for four authentication schemes.
    /// </summary>
    public static System.Net.WebProxy CreateProxy(string address, string userName, string password, string domain) {
        // A null or empty address throws ArgumentNullException in both cases.
        if (address == null || address.Length == 0) {
            throw new System.ArgumentNullException(StringResolver.Lookup(966173423));
        }
        System.Net.CredentialCache credentials = new System.Net.CredentialCache();
        System.Net.NetworkCredential credential = new System.Net.NetworkCredential(userName, password, domain);
        // If the address matches neither of two looked-up 7-character prefixes (compared
        // case-insensitively) and does not contain a third looked-up marker, the first prefix is
        // prepended before the Uri is parsed.
        if (string.Compare(address, 0, StringResolver.Lookup(966140949), 0, 7, true) != 0 && string.Compare(address, 0, StringResolver.Lookup(966141923), 0, 7, true) != 0 && address.IndexOf(StringResolver.Lookup(966140955)) == -1) {
            address = StringResolver.Lookup(966140949) + address;
        }
        // Throws UriFormatException if the address, even after the prefix was added, is not a
        // valid absolute URI.
        System.Uri proxyUri = new System.Uri(address);
        // The four looked-up scheme names share one NetworkCredential. A null userName, password
        // or domain is passed through as given.
        credentials.Add(proxyUri, StringResolver.Lookup(966157037), credential);
        credentials.Add(proxyUri, StringResolver.Lookup(966173434), credential);
        credentials.Add(proxyUri, StringResolver.Lookup(966173429), credential);
        credentials.Add(proxyUri, StringResolver.Lookup(966173378), credential);
        return new System.Net.WebProxy(address, true, new string[0], credentials);
    }

    /// <summary>
    /// A backslash is checked before '@', so "a\b@c" gives domain "a" and user "b@c". "user@corp"
    /// gives user "user" and domain "corp". Text with neither character gives the whole text as
    /// user and a null domain.
    /// </summary>
    public static void SplitDomainUser(string account, out string user, out string domain) {
        CallerGuard.ThrowIfNull(account, StringResolver.Lookup(966173393));
        user = null;
        domain = null;
        int index = account.IndexOf('\\');
        if (index > -1) {
            domain = account.Substring(0, index);
            user = account.Substring(index + 1);
            return;
        }
        index = account.IndexOf('@');
        if (index > -1) {
            user = account.Substring(0, index);
            domain = account.Substring(index + 1);
            return;
        }
        user = account;
    }

    /// <summary>
    /// Returns the UI culture that was current before the call, so a caller can restore it. The
    /// early return passes back the argument itself, which is then the same object as the current
    /// culture.
    /// </summary>
    public static System.Globalization.CultureInfo SetUiCultureFor(System.Globalization.CultureInfo culture) {
        CallerGuard.ThrowIfNull(culture, StringResolver.Lookup(966156379));
        // This is a reference comparison. An equal but separate CultureInfo instance continues to
        // the code below.
        if (System.Threading.Thread.CurrentThread.CurrentUICulture == culture) {
            return culture;
        }
        System.Globalization.CultureInfo previous = System.Threading.Thread.CurrentThread.CurrentUICulture;
        // A neutral culture cannot be assigned here, so it is replaced by the first specific
        // culture whose name starts with the neutral name. For "de", the first "de-…" entry in
        // GetCultures order is used.
        if (culture.IsNeutralCulture) {
            foreach (var current in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures)) {
                if (current.Name.StartsWith(culture.Name)) {
                    culture = current;
                    break;
                }
            }
            // No specific culture matched. The thread culture stays unchanged and the previous one
            // is returned.
            if (culture.IsNeutralCulture) {
                return previous;
            }
        }
        System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
        return previous;
    }

    /// <summary>
    /// Search order: the namespace-qualified name, then shorter namespace prefixes, then the bare
    /// name, and then a scan of every manifest resource name by suffix. resourceName reports the
    /// resource whose stream is returned.
    /// </summary>
    internal static System.IO.Stream OpenResourceStream(System.Type type, string name, bool ignoreCase, out string resourceName) {
        string ns = (type == null) ? string.Empty : type.Namespace;
        System.IO.Stream fallback;
        string candidate = name;
        resourceName = null;
        if (ns == null) {
            ns = string.Empty;
        }
        System.IO.Stream result;
        string extension;
        // Example: namespace "A.B.C" and name "x.png" try "A.B.C"+sep+"x.png", then
        // "A"+sep+"x.png", then "x.png". Truncation keeps the part before the first dot, not the
        // last, and the loop ends after the empty-namespace attempt.
        while (true) {
            if (ns.Length > 0) {
                candidate = ns + StringResolver.Lookup(966134216) + name;
            } else {
                candidate = name;
            }
            System.IO.Stream manifestResourceStream = type.Assembly.GetManifestResourceStream(candidate);
            if (manifestResourceStream != null) {
                resourceName = candidate;
                return manifestResourceStream;
            }
            if (ns.Length == 0) {
                break;
            }
            int index = ns.IndexOf('.');
            if (index > -1) {
                ns = ns.Substring(0, index);
            } else {
                ns = string.Empty;
            }
        }
        fallback = null;
        result = null;
        // A name with no extension gives an empty extension. Every resource name ends with "", so
        // every resource in the scan becomes a fallback candidate.
        extension = System.IO.Path.GetExtension(name);
        if (ignoreCase) {
            extension = extension.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        }

        try {
            string searchName = ignoreCase ? name.ToLower(System.Globalization.CultureInfo.InvariantCulture) : name;
            // A resource ending in the full name is returned at once. Otherwise the last resource
            // ending in the extension is kept as the fallback, and the streams of earlier
            // extension matches are replaced without being closed here.
            foreach (string resource in ManifestResourceLister.cos(type.Assembly)) {
                string compared = ignoreCase ? resource.ToLower(System.Globalization.CultureInfo.InvariantCulture) : resource;
                if (compared.EndsWith(searchName)) {
                    result = type.Assembly.GetManifestResourceStream(resource);
                    resourceName = resource;
                    return result;
                }
                if (compared.EndsWith(extension)) {
                    fallback = type.Assembly.GetManifestResourceStream(resource);
                    result = fallback;
                    resourceName = resource;
                }
            }
        } finally {
            // Closes a pending extension match when an exact match was returned instead. When the
            // fallback itself is returned, result equals fallback and it stays open.
            if (fallback != null && fallback != result) {
                fallback.Close();
            }
        }
        // Null when nothing matched. resourceName then keeps null, or the name of the last
        // extension match.
        return fallback;
    }

    internal static System.IO.Stream OpenResourceStream(System.Type type, string name, out string resourceName) {
        return OpenResourceStream(type, name, false, out resourceName);
    }

    public static bool IsRemoteLocation(string location) {
        if (location == null || location.Length == 0) {
            return false;
        }
        if (string.Compare(location, 0, System.Uri.UriSchemeHttp, 0, System.Uri.UriSchemeHttp.Length, true, System.Globalization.CultureInfo.InvariantCulture) == 0 || string.Compare(location, 0, System.Uri.UriSchemeHttps, 0, System.Uri.UriSchemeHttps.Length, true, System.Globalization.CultureInfo.InvariantCulture) == 0 || string.Compare(location, 0, System.Uri.UriSchemeFtp, 0, System.Uri.UriSchemeFtp.Length, true, System.Globalization.CultureInfo.InvariantCulture) == 0 || string.Compare(location, 0, System.Uri.UriSchemeFile, 0, System.Uri.UriSchemeFile.Length, true, System.Globalization.CultureInfo.InvariantCulture) == 0 || IsNetworkPrefixed(location)) {
            return true;
        }
        return false;
    }

    public static bool IsNetworkPrefixed(string location) {
        if (location == null || location.Length == 0) {
            return false;
        }
        // Three looked-up prefixes, compared case-insensitively over their first 9, 9 and 7
        // characters.
        if (string.Compare(location, 0, StringResolver.Lookup(966173347), 0, 9, true, System.Globalization.CultureInfo.InvariantCulture) == 0 || string.Compare(location, 0, StringResolver.Lookup(966155607), 0, 9, true, System.Globalization.CultureInfo.InvariantCulture) == 0 || string.Compare(location, 0, StringResolver.Lookup(966176013), 0, 7, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Every failure becomes null, including resolution errors and decoding errors. The stream is
    /// always closed here, which the overload below allows because it copies the pixels.
    /// </summary>
    public static System.Drawing.Image LoadImage(string location, LicenseValidator2 validator) {
        System.IO.Stream stream = null;
        try {
            // location is passed by reference, so it is rewritten to the last URI tried, but that
            // value is discarded here.
            stream = OpenLocalizedStream(ref location, validator);
            if (stream == null) {
                return null;
            }
            return LoadImage(stream);
        } catch (System.Exception) {
            return null;
        } finally {
            if (stream != null) {
                stream.Close();
            }
        }
    }

    public static System.Drawing.Image LoadImage(System.IO.Stream stream) {
        try {
            System.Drawing.Image result = null;
            if (stream == null) {
                return null;
            }
            // An image created from a stream depends on that stream for its lifetime. Copying into
            // a new Bitmap and disposing the original lets the caller close the stream.
            result = System.Drawing.Image.FromStream(stream);
            if (result == null) {
                return null;
            }
            try {
                return new System.Drawing.Bitmap(result, result.Size);
            } finally {
                result.Dispose();
            }
        } catch (System.Exception) {
            return null;
        }
    }

    /// <summary>
    /// For each entry that FeatureList.wwe yields from location, a URI is built. The current UI
    /// culture chain is then walked: "/img/logo.png" under de-DE tries "/img/logo.de-DE.png", then
    /// "/img/logo.de.png", then the plain URI at the invariant culture.
    /// </summary>
    public static System.IO.Stream OpenLocalizedStream(ref string location, LicenseValidator2 validator) {
        if (location == null || location.Length == 0) {
            return null;
        }
        System.Uri uri = null;
        try {
            if (validator == null) {
                validator = LicenseValidator2.GetThreadInstance();
            }
            // When the validator options report jml(), nothing is opened and null is returned
            // without touching location.
            if (validator != null && validator.GetOptions().jml()) {
                return null;
            }
            foreach (string value in FeatureList.wwe(location)) {
                uri = null;
                try {
                    // Any exception while building or opening the candidates for this entry is
                    // swallowed by the outer catch, and the next entry is tried.
                    uri = BuildResourceUri(value, validator);
                    System.Uri originalUri = uri;
                    string extension = System.IO.Path.GetExtension(uri.AbsolutePath);
                    var uriBuilder = new System.UriBuilder(uri);
                    for (var currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture; currentUICulture != null; currentUICulture = currentUICulture.Parent) {
                        try {
                            if (currentUICulture == System.Globalization.CultureInfo.InvariantCulture) {
                                // Reaching the invariant culture returns whatever the plain URI
                                // gives, even null, so later entries from the list are not tried
                                // in that case.
                                return OpenUriStream(validator, originalUri);
                            }
                            uriBuilder.Path = System.IO.Path.ChangeExtension(uri.AbsolutePath, currentUICulture.Name + extension);
                            System.IO.Stream stream = OpenUriStream(validator, uriBuilder.Uri);
                            if (stream != null) {
                                return stream;
                            }
                        } catch (System.Net.WebException) {
                            if (currentUICulture == System.Globalization.CultureInfo.InvariantCulture) {
                                throw;
                            }
                        }
                    }
                } catch (System.Exception) {
                }
            }
        } finally {
            // Hands the caller the last URI built, which is the plain URI and not a culture
            // variant. It is written whether the method succeeds, fails or returns early after a
            // URI was built.
            if (uri != null) {
                location = uri.ToString();
            }
        }
        return null;
    }

    /// <summary>
    /// Two looked-up schemes go to dedicated resolvers, and the second of them needs a validator,
    /// returning null otherwise. Every other scheme uses WebRequest with a 5000 ms timeout, and a
    /// failure there throws WebException to the caller's culture loop.
    /// </summary>
    private static System.IO.Stream OpenUriStream(LicenseValidator2 validator, System.Uri uri) {
        if (string.Compare(uri.Scheme, StringResolver.Lookup(966145041), true) == 0) {
            var streamResolver = new ResourceStreamResolver();
            return streamResolver.Resolve(uri);
        }
        if (string.Compare(uri.Scheme, StringResolver.Lookup(966155273), true) == 0) {
            if (validator == null) {
                return null;
            }
            var resourceResolver = new ResourceResolver();
            return resourceResolver.OpenStream(uri, validator);
        }
        var webRequest = System.Net.WebRequest.Create(uri);
        webRequest.Timeout = 5000;
        return webRequest.GetResponse().GetResponseStream();
    }

    public static System.IO.Stream OpenLocalizedStream(string location) {
        return OpenLocalizedStream(ref location, null);
    }

    /// <summary>
    /// Returns null when nothing could be opened. The stream is disposed by the using block on
    /// every path.
    /// </summary>
    public static byte[] ReadAllBytes(string location) {
        using (System.IO.Stream stream = OpenLocalizedStream(location)) {
            if (stream == null) {
                return null;
            }
            var result = default(byte[]);
            try {
                // Reading Length on a stream that cannot seek throws. The exception is ignored so
                // the chunked copy below handles that case.
                result = new byte[stream.Length];
            } catch { }
            if (result == null) {
                // Copies in 1024-byte chunks until Read returns 0. An example 2500-byte stream is
                // read in parts of 1024, 1024 and 452 bytes.
                int bufferSize = 1024;
                byte[] buffer = new byte[bufferSize];
                var memoryStream = new System.IO.MemoryStream();
                try {
                    int read = stream.Read(buffer, 0, bufferSize);
                    while (read > 0) {
                        memoryStream.Write(buffer, 0, read);
                        read = stream.Read(buffer, 0, bufferSize);
                    }
                    return memoryStream.ToArray();
                } finally {
                    memoryStream.Dispose();
                }
            }
            // A single Read into a buffer sized from Length, returned as filled.
            stream.Read(result, 0, result.Length);
            return result;
        }
    }

    /// <summary>
    /// Fills in the thread's validator when none is given. With no validator at all, null product
    /// info, component and target type are passed to ClipboardHelper.dzo.
    /// </summary>
    public static System.Uri BuildResourceUri(string location, LicenseValidator2 validator) {
        if (validator == null) {
            validator = LicenseValidator2.GetThreadInstance();
        }
        return ClipboardHelper.dzo(location, (validator == null) ? null : validator.GetProductInfo(), (validator == null) ? null : validator.GetActiveComponent(), (validator == null) ? null : validator.GetTargetType());
    }

    /// <summary>
    /// Returns null for a null control, a disposed control, or a control whose form is disposed.
    /// Calls from another thread are re-run on the control's UI thread through Invoke, and that
    /// nested call does the capture.
    /// </summary>
    public static System.Drawing.Bitmap CaptureControlBitmap(System.Windows.Forms.Control control) {
        if (control == null) {
            return null;
        }
        if (control.IsDisposed || (control.FindForm() != null && control.FindForm().IsDisposed)) {
            return null;
        }
        if (control.InvokeRequired) {
            return control.Invoke(new BitmapControlFunc(CaptureControlBitmap), new object[] {
                control
            }) as System.Drawing.Bitmap;
        }
        // The thread priority is raised to Highest only for the capture and restored when the
        // scope is disposed.
        using (var priorityScope = TemporaryThreadPriority(System.Threading.ThreadPriority.Highest)) {
            if (!control.IsHandleCreated) {
                // A control without a window handle is created here, because the native call below
                // needs control.Handle.
                control.CreateControl();
            }
            // The bitmap size is the control's current Width and Height. Format32bppRgb has no
            // alpha channel.
            var image = new System.Drawing.Bitmap(control.Width, control.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image)) {
                System.IntPtr hdc = graphics.GetHdc();
                var disabledControls = new System.Collections.ArrayList();
                try {
                    // Double buffering is switched off on the control and all its descendants
                    // before the native paint call into hdc, and every control it was removed from
                    // is recorded for the restore in finally.
                    DisableDoubleBuffering(control, disabledControls);
                    NativeMethods.izu(control.Handle, 791u, hdc, new System.IntPtr(23));
                    return image;
                } finally {
                    // The device context must be released before the Graphics is disposed, and the
                    // styles are restored even if the native call throws.
                    graphics.ReleaseHdc(hdc);
                    foreach (System.Windows.Forms.Control disabled in disabledControls) {
                        setStyleMethod.Invoke(disabled, new object[] {
                            doubleBufferStyles,
                            true
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// disabledControls serves both as the restore list and as the visited set, so a control
    /// already in it is skipped. Only controls that actually had every doubleBufferStyles bit are
    /// added and changed.
    /// </summary>
    private static void DisableDoubleBuffering(System.Windows.Forms.Control control, System.Collections.ArrayList disabledControls) {
        if (disabledControls.Contains(control)) {
            return;
        }
        if ((bool)getStyleMethod.Invoke(control, new object[] { doubleBufferStyles })) {
            disabledControls.Add(control);
            setStyleMethod.Invoke(control, new object[] {
                doubleBufferStyles,
                false
            });
        }
        if (control.HasChildren) {
            foreach (object obj in control.Controls) {
                System.Windows.Forms.Control child = (System.Windows.Forms.Control)obj;
                DisableDoubleBuffering(child, disabledControls);
            }
        }
    }

    /// <summary>
    /// Looks up two non-public Control methods by looked-up names and sets DoubleBuffer on a
    /// scratch control to exercise the setter. The first outcome is cached. A missing method still
    /// stores 1, because only an exception stores -1.
    /// </summary>
    public static bool TryEnableDoubleBuffer() {
        if (doubleBufferState == 0) {
            try {
                var control = new System.Windows.Forms.Control();
                getStyleMethod = typeof(System.Windows.Forms.Control).GetMethod(StringResolver.Lookup(966173363), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                setStyleMethod = typeof(System.Windows.Forms.Control).GetMethod(StringResolver.Lookup(966173314), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (getStyleMethod != null && setStyleMethod != null) {
                    setStyleMethod.Invoke(control, new object[] {
                        System.Windows.Forms.ControlStyles.DoubleBuffer,
                        true
                    });
                }
                doubleBufferState = 1;
            } catch {
                doubleBufferState = -1;
            }
        }
        return doubleBufferState == 1;
    }

    /// <summary>
    /// An optional 9-character looked-up prefix sets offset 9. A 4-character hive token follows and
    /// is matched case-insensitively, then one separator character, then the subkey. Example with
    /// no prefix: "ABCD\Software\X" gives subkey "Software\X".
    /// </summary>
    public static Microsoft.Win32.RegistryKey OpenRegistryKey(string keyName, bool writable) {
        CallerGuard.ThrowIfNull(keyName, StringResolver.Lookup(966173329));
        int offset = keyName.StartsWith(StringResolver.Lookup(966154032)) ? 9 : 0;
        // Minimum lengths 5 and 14 are the token plus separator, with or without the 9-character
        // prefix.
        if ((offset == 0 && keyName.Length < 5) || (offset == 9 && keyName.Length < 14)) {
            throw new System.ArgumentException(Translator.Translate(StringResolver.Lookup(966173291), new object[] {
                keyName
            }), StringResolver.Lookup(966165394));
        }
        Microsoft.Win32.RegistryKey registryKey = null;
        bool tryOtherHive = false;
        if (string.Compare(keyName, offset, StringResolver.Lookup(966173302), 0, 4, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
            registryKey = Microsoft.Win32.Registry.LocalMachine;
        } else if (string.Compare(keyName, offset, StringResolver.Lookup(966173249), 0, 4, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
            registryKey = Microsoft.Win32.Registry.CurrentUser;
        } else if (string.Compare(keyName, offset, StringResolver.Lookup(966173276), 0, 4, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
            registryKey = Microsoft.Win32.Registry.ClassesRoot;
        } else if (string.Compare(keyName, offset, StringResolver.Lookup(966173271), 0, 4, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
            // These last two tokens search CurrentUser and then LocalMachine, or LocalMachine and
            // then CurrentUser. The first three tokens search one hive only.
            registryKey = Microsoft.Win32.Registry.CurrentUser;
            tryOtherHive = true;
        } else if (string.Compare(keyName, offset, StringResolver.Lookup(966173218), 0, 4, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
            registryKey = Microsoft.Win32.Registry.LocalMachine;
            tryOtherHive = true;
        } else {
            throw new System.ArgumentException(Translator.Translate(StringResolver.Lookup(966173291), new object[] {
                keyName
            }), StringResolver.Lookup(966165394));
        }
        // Returns null when the subkey is missing in every hive tried. The returned key is the
        // caller's to dispose.
        string subKeyName = keyName.Substring(offset + 5);
        Microsoft.Win32.RegistryKey subKey = registryKey.OpenSubKey(subKeyName, writable);
        if (tryOtherHive && subKey == null) {
            if (registryKey == Microsoft.Win32.Registry.CurrentUser) {
                subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyName, writable);
            } else {
                subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKeyName, writable);
            }
        }
        return subKey;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static string GetConfigFilePath(string fileName) {
        if (System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile == null) {
            return null;
        }
        return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile), fileName);
    }

    /// <summary>
    /// Despite its name, this method rewrites the security descriptor of the path. It returns
    /// quietly for an empty path and for a non-redirected path that is neither an existing file nor
    /// directory.
    /// </summary>
    public static void OpenFileOrFolder(string path) {
        if (path == null || path.Length == 0) {
            return;
        }
        int status = 0;
        bool redirected = path.StartsWith(StringResolver.Lookup(966173245));
        try {
            // Runs NativeMethods.iys on a separate thread and waits for it. Errors from it, and
            // from starting the thread, are ignored.
            var thread = new System.Threading.Thread(() => {
                try {
                    NativeMethods.iys(StringResolver.Lookup(966173489), System.IntPtr.Zero, 0u);
                    System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                } catch {
                }
            });
            thread.Start();
            thread.Join();
        } catch {
        }
        System.IntPtr newAcl = System.IntPtr.Zero;
        using (var guard = new StaThreadGuard()) {
            // Redirected paths start with a looked-up prefix. Each branch removes a known-length
            // prefix and may add a replacement; for example, the last branch drops the first 5
            // characters.
            if (redirected) {
                if (path.StartsWith(StringResolver.Lookup(966173193))) {
                    path = path.Substring(10);
                } else if (path.StartsWith(StringResolver.Lookup(966173206))) {
                    path = StringResolver.Lookup(966180326) + path.Substring(9);
                } else if (path.StartsWith(StringResolver.Lookup(966180297))) {
                    path = StringResolver.Lookup(966180311) + path.Substring(24);
                } else if (path.StartsWith(StringResolver.Lookup(966180261))) {
                    path = StringResolver.Lookup(966180311) + path.Substring(9);
                } else if (path.StartsWith(StringResolver.Lookup(966180277))) {
                    path = path.Substring(9);
                } else if (path.StartsWith(StringResolver.Lookup(966180242))) {
                    path = StringResolver.Lookup(966180194) + path.Substring(9);
                } else if (path.StartsWith(StringResolver.Lookup(966180213))) {
                    path = path.Substring(10);
                } else if (path.StartsWith(StringResolver.Lookup(966180187))) {
                    path = StringResolver.Lookup(966180138) + path.Substring(8);
                } else {
                    path = path.Substring(5);
                }
            } else if (!System.IO.File.Exists(path) && !System.IO.Directory.Exists(path)) {
                return;
            }
            var existingAcl = new System.IntPtr(0);
            var securityDescriptor = new System.IntPtr(0);
            newAcl = new System.IntPtr(0);
            // Embedded NUL characters are removed before the path reaches native code.
            if (path.IndexOf('\0') > -1) {
                path = path.Replace(StringResolver.Lookup(966167844), string.Empty);
            }
            try {
                // Reads the existing ACL and security descriptor. The object type is 4 for
                // redirected paths and 1 otherwise, and a non-zero status becomes a
                // Win32Exception.
                status = NativeMethods.izf(path, redirected ? 4 : 1, 4, new System.IntPtr(0), new System.IntPtr(0), out existingAcl, new System.IntPtr(0), out securityDescriptor);
                if (status != 0) {
                    throw new System.ComponentModel.Win32Exception(status);
                }
                var access = new NativeMethods.NativeFileOperation();
                access.jbb = 2097151;
                access.jbc = 1;
                access.jbd = 0;
                // Fills the trustee part of access from a looked-up string. On failure the last
                // Win32 error is thrown as an exception.
                if (!NativeMethods.izt(StringResolver.Lookup(966180134), ref access.jbe.jba)) {
                    System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
                }
                access.jbe.jaw = new System.IntPtr(0);
                access.jbe.jay = 0;
                access.jbe.jaz = 5;
                // Calls NativeMethods.ize on existingAcl with index 0 repeatedly until it returns
                // false.
                do {
                } while (NativeMethods.ize(existingAcl, 0));
                // Builds newAcl from access and the existing ACL, then applies it to the path with
                // the same object type. Each non-zero status throws.
                status = NativeMethods.izc(1, ref access, existingAcl, out newAcl);
                if (status != 0) {
                    throw new System.ComponentModel.Win32Exception(status);
                }
                status = NativeMethods.izd(path, redirected ? 4 : 1, 536870916u, new System.IntPtr(0), new System.IntPtr(0), newAcl, new System.IntPtr(0));
                if (status != 0) {
                    throw new System.ComponentModel.Win32Exception(status);
                }
            } finally {
                // Both native buffers are freed with FreeHGlobal even when an earlier step threw.
                if (securityDescriptor != System.IntPtr.Zero) {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(securityDescriptor);
                }
                if (newAcl != System.IntPtr.Zero) {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(newAcl);
                }
            }
        }
    }

    /// <summary>
    /// scale picks the unit and value is rounded up into it. Example: scale 100000 and value 90000
    /// give 90000/86400 = 1.04, rounded up to 2 in the largest unit. A scale of exactly 86400 falls
    /// into the next unit down, because the tests use &gt;.
    /// </summary>
    public static string FormatDuration(long value, long scale, bool withUnit) {
        string unit = null;
        if (scale > 86400L) {
            unit = StringResolver.Lookup(966180148);
            value = (int)System.Math.Ceiling((double)(value / 86400f));
        } else if (scale > 3600L) {
            unit = StringResolver.Lookup(966180097);
            value = (int)System.Math.Ceiling((double)(value / 3600f));
        } else if (scale > 60L) {
            unit = StringResolver.Lookup(966180127);
            value = (int)System.Math.Ceiling((double)(value / 60f));
        } else {
            unit = StringResolver.Lookup(966180079);
        }
        if (withUnit) {
            // A value of exactly 1 drops the last character of the unit text before translation.
            if (value == 1L) {
                unit = unit.Substring(0, unit.Length - 1);
            }
            return string.Format(StringResolver.Lookup(966134241), value, Translator.Translate(unit, new object[0]));
        }
        return value.ToString();
    }

    public static string FormatTimestamp(System.DateTime time) {
        return string.Format(StringResolver.Lookup(966180095), time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
    }

    /// <summary>
    /// Expects exactly 19 characters with fixed fields: year at 0-3, month at 5-6, day at 8-9, hour
    /// at 11-12, minute at 14-15 and second at 17-18. The characters between fields are not
    /// checked, and the result is always marked Utc.
    /// </summary>
    public static System.DateTime ParseTimestamp(string value) {
        CallerGuard.ThrowIfNull(value, StringResolver.Lookup(966153336));
        if (value.Length != 19) {
            throw new System.ArgumentException(StringResolver.Lookup(966180001), StringResolver.Lookup(966180020));
        }
        return new System.DateTime(ParseDigits(value, 0, 4), ParseDigits(value, 5, 2), ParseDigits(value, 8, 2), ParseDigits(value, 11, 2), ParseDigits(value, 14, 2), ParseDigits(value, 17, 2), System.DateTimeKind.Utc);
    }

    /// <summary>
    /// Accumulates result*10 + (character - '0') over length characters from start, with no digit
    /// validation. Example: "0427" gives 427.
    /// </summary>
    public static int ParseDigits(string text, int start, int length) {
        if (text == null) {
            return 0;
        }
        int result = 0;
        int index = start;
        bool negative = false;
        if (text[0] == '-') {
            index++;
            negative = true;
        }
        for (int end = start + length; index < end; index++) {
            result = result * 10 + (text[index] - '0');
        }
        if (!negative) {
            return result;
        }
        return -result;
    }

    /// <summary>
    /// Parses the whole text. "-12" skips the sign, reads "12" and returns -12.
    /// </summary>
    public static int ParseDigits(string text) {
        if (text == null) {
            return 0;
        }
        return ParseDigits(text, 0, text.Length);
    }

    /// <summary>
    /// Unboxing to int works only for enums backed by int; other backing types throw
    /// InvalidCastException. A zero value returns the name of the zero member.
    /// </summary>
    public static string FormatEnumFlags(object value, string separator) {
        if (!(value is System.Enum)) {
            throw new System.InvalidCastException(StringResolver.Lookup(966179983));
        }
        if (separator == null) {
            separator = StringResolver.Lookup(966134271);
        }
        int bit = 1;
        int flags = (int)value;
        System.Type type = value.GetType();
        if (flags == 0) {
            return System.Enum.GetName(type, value);
        }
        var stringBuilder = new System.Text.StringBuilder();
        // Tests bits 1, 2, 4 and so on. Once the shift makes bit negative at the sign bit, the
        // loop stops. Example: flags 5 append the names for 1 and 4, joined by separator.
        while (bit > 0) {
            int set = bit & flags;
            if (set != 0) {
                if (stringBuilder.Length > 0) {
                    stringBuilder.Append(separator);
                }
                stringBuilder.Append(System.Enum.GetName(type, set));
            }
            bit <<= 1;
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Identity function; returns the argument unchanged, including null.
    /// </summary>
    public static string ReturnAsIs(string text) {
        return text;
    }

    public static string ReturnUnchanged(string text) {
        return text;
    }

    /// <summary>
    /// Each line is a translated label, a looked-up separator and a value. An exception anywhere
    /// appends its message and ends the report at that point, while an entry-assembly name failure
    /// only replaces that one value.
    /// </summary>
    public static string BuildEnvironmentReport() {
        var stringBuilder = new System.Text.StringBuilder(256);
        try {
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966179987), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(FormatTimestamp(System.DateTime.UtcNow));
            stringBuilder.Append(StringResolver.Lookup(966179966));
            stringBuilder.Append(FormatTimestamp(System.DateTime.Now));
            stringBuilder.Append(System.Environment.NewLine);
            System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966179912), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            try {
                // The entry assembly is null when the process was started from unmanaged code, and
                // a looked-up placeholder is printed instead.
                stringBuilder.Append((entryAssembly == null) ? StringResolver.Lookup(966179934) : entryAssembly.FullName);
            } catch (System.Exception ex) {
                stringBuilder.Append(ex.Message);
            }
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966179880), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(System.AppDomain.CurrentDomain.BaseDirectory);
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966179902), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(OperatingSystemInfo.GetCurrent().ToString());
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966179855), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(System.Environment.OSVersion.Version);
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966179857), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(System.Environment.Version);
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966180836), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(NativeMethods.iyp ? StringResolver.Lookup(966180824) : StringResolver.Lookup(966180811));
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966180821), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(EnvironmentProvider.hex());
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966180796), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(System.Globalization.CultureInfo.CurrentCulture);
            stringBuilder.Append(StringResolver.Lookup(966179966));
            stringBuilder.Append(System.Globalization.CultureInfo.CurrentUICulture);
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966180748), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(System.Text.Encoding.Default.EncodingName);
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966180765), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(IsHeadlessHost());
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966180706), new object[0]));
            stringBuilder.Append(StringResolver.Lookup(966179941));
            stringBuilder.Append(HostInfoProvider.gux().guy());
        } catch (System.Exception ex2) {
            stringBuilder.Append(ex2.Message);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Assemblies are ordered by AssemblyComparer and separated by a blank line. An exception for
    /// one assembly appends its message and moves on to the next.
    /// </summary>
    public static string BuildAssemblyReport() {
        var stringBuilder = new System.Text.StringBuilder(512);
        var array = System.AppDomain.CurrentDomain.GetAssemblies();
        System.Array.Sort(array, new AssemblyComparer());
        foreach (System.Reflection.Assembly assembly in array) {
            if (stringBuilder.Length > 0) {
                stringBuilder.Append(System.Environment.NewLine);
                stringBuilder.Append(System.Environment.NewLine);
            }
            try {
                System.Reflection.AssemblyName assemblyName = assembly.GetName();
                stringBuilder.Append(assemblyName.Name);
                // A looked-up marker follows the name unless it starts with one of four looked-up
                // prefixes.
                if (!assemblyName.Name.StartsWith(StringResolver.Lookup(966150626)) && !assemblyName.Name.StartsWith(StringResolver.Lookup(966132795)) && !assemblyName.Name.StartsWith(StringResolver.Lookup(966150641)) && !assemblyName.Name.StartsWith(StringResolver.Lookup(966150594))) {
                    stringBuilder.Append(StringResolver.Lookup(966180726));
                }
                stringBuilder.Append(System.Environment.NewLine);
                VersionInfo versionInfo = AssemblyTypeHelper.GetAssemblyVersion(assembly);
                stringBuilder.Append('\t');
                stringBuilder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, StringResolver.Lookup(966180687), assemblyName.Version, versionInfo.ToFormattedString(StringResolver.Lookup(966180703)));
                stringBuilder.Append(System.Environment.NewLine);
                stringBuilder.Append('\t');
                // Dynamic assemblies, detected as an AssemblyBuilder or by a looked-up runtime
                // type name, get translated text because they have no file. Otherwise the Location
                // is used when the CodeBase matches a looked-up 7-character prefix, and the
                // CodeBase itself otherwise.
                if (!(assembly is System.Reflection.Emit.AssemblyBuilder) && assembly.GetType().Name != StringResolver.Lookup(966150615)) {
                    if (string.Compare(StringResolver.Lookup(966150543), 0, assembly.CodeBase, 0, 7, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
                        stringBuilder.Append(assembly.Location);
                    } else {
                        stringBuilder.Append(assembly.CodeBase);
                    }
                } else {
                    stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966150557), new object[0]));
                }
            } catch (System.Exception ex) {
                stringBuilder.Append(ex.Message);
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Header, UTC time, description and details are always written. The time-check line, target
    /// type, environment and assembly sections, creation trace and log text appear only with a
    /// validator, some of them only when its product settings say so.
    /// </summary>
    public static string BuildErrorReport(string description, ActivationRequest details, LicenseValidator2 validator) {
        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966180647), new object[0]));
        stringBuilder.Append(System.Environment.NewLine);
        stringBuilder.Append(StringResolver.Lookup(966170600));
        stringBuilder.Append(System.Environment.NewLine);
        stringBuilder.Append(System.DateTime.UtcNow.ToString());
        stringBuilder.Append(System.Environment.NewLine);
        if (validator != null) {
            // The trusted time is printed only when the option value is not DateTime.MinValue.
            if (validator.GetOptions().jng() != System.DateTime.MinValue) {
                stringBuilder.Append('\t');
                stringBuilder.Append(validator.GetTrustedTime().ToString());
                stringBuilder.Append(System.Environment.NewLine);
            }
            stringBuilder.Append(validator.GetTargetType().ToString());
            stringBuilder.Append(System.Environment.NewLine);
        }
        stringBuilder.Append(StringResolver.Lookup(966170600));
        stringBuilder.Append(System.Environment.NewLine);
        stringBuilder.Append(System.Environment.NewLine);
        stringBuilder.Append(description);
        stringBuilder.Append(System.Environment.NewLine);
        stringBuilder.Append(System.Environment.NewLine);
        // The details section is skipped when details is null or empty.
        if (details != null && details.Count > 0) {
            stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966180613), new object[0]));
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(System.Environment.NewLine);
            stringBuilder.Append(details.ToString());
        }
        stringBuilder.Append(System.Environment.NewLine);
        stringBuilder.Append(System.Environment.NewLine);
        if (validator != null) {
            if (validator.GetProductInfo().fmy()) {
                stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966169605), new object[0]));
                stringBuilder.Append(System.Environment.NewLine);
                stringBuilder.Append(StringResolver.Lookup(966170600));
                stringBuilder.Append(System.Environment.NewLine);
                stringBuilder.Append(System.Environment.NewLine);
                stringBuilder.Append(BuildEnvironmentReport());
                stringBuilder.Append(System.Environment.NewLine);
                stringBuilder.Append(System.Environment.NewLine);
            }
            if (validator.GetProductInfo().fmw()) {
                stringBuilder.Append(Translator.Translate(StringResolver.Lookup(966170577), new object[0]));
                stringBuilder.Append(System.Environment.NewLine);
                stringBuilder.Append(StringResolver.Lookup(966170600));
                stringBuilder.Append(System.Environment.NewLine);
                stringBuilder.Append(System.Environment.NewLine);
                stringBuilder.Append(BuildAssemblyReport());
            }
            if (validator.GetCreationTrace() != null) {
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();
                stringBuilder.AppendLine(Translator.Translate(StringResolver.Lookup(966180587), new object[0]));
                stringBuilder.AppendLine(StringResolver.Lookup(966170600));
                stringBuilder.AppendLine(validator.GetCreationTrace().ToString());
                stringBuilder.AppendLine();
            }
        }
        if (validator != null) {
            // The log text is wrapped between two formatted lines that each contain the machine
            // name.
            stringBuilder.AppendFormat(StringResolver.Lookup(966157635), System.Environment.MachineName);
            stringBuilder.Append(validator.GetLogText());
            stringBuilder.AppendFormat(StringResolver.Lookup(966157543), System.Environment.MachineName);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// A WebException with a proxy resolution or proxy prohibition status counts as a proxy error.
    /// Otherwise the lower-cased text from BuildMessage is searched for three looked-up fragments,
    /// and a null exception gives false.
    /// </summary>
    public static bool IsProxyError(System.Exception exception, LicenseValidator2 validator) {
        if (exception != null) {
            var ex = exception as System.Net.WebException;
            if (ex != null) {
                var status = ex.Status;
                var webExceptionStatus = System.Net.WebExceptionStatus.ProxyNameResolutionFailure;
                if (status == webExceptionStatus || status == System.Net.WebExceptionStatus.RequestProhibitedByProxy) {
                    return true;
                }
            }
            if (exception.Message != null) {
                string message = dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd.BuildMessage(exception, validator).ToLower();
                if (message.IndexOf(StringResolver.Lookup(966154192)) > -1 || message.IndexOf(StringResolver.Lookup(966180606)) > -1 || message.IndexOf(StringResolver.Lookup(966180559)) > -1) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The caller must dispose the result on the same thread to restore the old priority. Nested
    /// scopes restore in reverse order.
    /// </summary>
    public static System.IDisposable TemporaryThreadPriority(System.Threading.ThreadPriority priority) {
        return new ThreadPriorityScope(priority);
    }

    /// <summary>
    /// Returns a new instance of the type chosen in the static constructor; the argument is not
    /// read.
    /// </summary>
    public static System.Security.Cryptography.SymmetricAlgorithm CreateSymmetricAlgorithm(bool reserved) {
        return System.Activator.CreateInstance(symmetricAlgorithmType) as System.Security.Cryptography.SymmetricAlgorithm;
    }

    /// <summary>
    /// Parses FullName into a new AssemblyName; GetAssemblyVersion reads its Version.
    /// </summary>
    public static System.Reflection.AssemblyName GetAssemblyName(System.Reflection.Assembly assembly) {
        return new System.Reflection.AssemblyName(assembly.FullName);
    }

    public static System.Version GetAssemblyVersion(System.Reflection.Assembly assembly) {
        return GetAssemblyName(assembly).Version;
    }

    /// <summary>
    /// source writes XML into memory, and target then reads it back. Returns false when the writer
    /// step reports false, in which case target is not called.
    /// </summary>
    public static bool RoundTripXml(IXmlPersistable source, IXmlPersistable target, SerializationContext context) {
        using (var memoryStream = new System.IO.MemoryStream()) {
            // UTF8Encoding(false) writes no byte-order mark at the start of the buffer.
            using (var xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, new System.Text.UTF8Encoding(false))) {
                if (!source.__nef9f98225edf1cd0e136bc97(xmlTextWriter, context)) {
                    return false;
                }
                // XmlTextWriter buffers its output, so it must be flushed before rewinding.
                // Without the flush the reader could see a truncated document.
                xmlTextWriter.Flush();
                memoryStream.Seek(0L, System.IO.SeekOrigin.Begin);
                using (var xmlTextReader = new System.Xml.XmlTextReader(memoryStream)) {
                    return target.__n925d5c94e0c0798ce5b59fc6(xmlTextReader);
                }
            }
        }
    }

    /// <summary>
    /// Saves the current thread's priority when created and puts it back in Dispose.
    /// </summary>
    private sealed class ThreadPriorityScope : System.IDisposable {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Threading.ThreadPriority previousPriority;

        public ThreadPriorityScope(System.Threading.ThreadPriority priority) {
            previousPriority = System.Threading.Thread.CurrentThread.Priority;
            System.Threading.Thread.CurrentThread.Priority = priority;
        }

        public void Dispose() {
            System.Threading.Thread.CurrentThread.Priority = previousPriority;
        }
    }

    /// <summary>
    /// Signature used to marshal CaptureControlBitmap onto the control's thread through
    /// Control.Invoke.
    /// </summary>
    private delegate System.Drawing.Bitmap BitmapControlFunc(System.Windows.Forms.Control control);
}
