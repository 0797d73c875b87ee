/*
 * Lazily resolves process-wide network settings and keeps each result in a static field.
 * GetOptions reads a configuration section once, falling back to a default HttpRequestOptions. The
 * other getters derive the data path, proxy, proxy-enabled flag and header values from those
 * options. Each first computation runs under a lock on the class's Type object. Later calls return
 * the stored value without locking.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;

internal sealed class NetworkSettings
{
    private static HttpRequestOptions options;
    private static string dataPath;
    private static object cachedProxy;

    private NetworkSettings()
    {
    }

    /// <summary>
    /// If the section is absent or of another type, the as-cast yields null and a default instance
    /// is used, so callers never get null options.
    /// </summary>
    private static HttpRequestOptions GetOptions()
    {
        if (options == null)
        {
            lock (typeof(NetworkSettings))
            {
                options = ConfigurationManager.GetSection(StringResolver.Lookup(966145559)) as HttpRequestOptions;
                if (options == null)
                {
                    options = new HttpRequestOptions();
                }
            }
        }
        return options;
    }

    public static string GetDataPath()
    {
        if (dataPath == null)
        {
            lock (typeof(NetworkSettings))
            {
                if (dataPath == null)
                {
                    // A configured Endpoint wins. Otherwise the path is built under the common
                    // application data folder from the two strings GetProductInfo returns, joined
                    // by a looked-up string. Either way it passes through
                    // CompatibilityHelper.GetConfigFilePath and then stays fixed.
                    string str = GetOptions().Endpoint;
                    string str3;
                    string str2 = GetProductInfo(out str3);
                    if (str == null)
                    {
                        str = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), str3 + StringResolver.Lookup(966141729) + str2);
                    }
                    str = CompatibilityHelper.GetConfigFilePath(str);
                    dataPath = str;
                }
            }
        }
        return dataPath;
    }

    internal static string GetProductInfo(out string a) =>
        global::devDept.Eyeshot.Environment.GetVersionInfo(out a);

    public static IWebProxy GetProxy()
    {
        if (cachedProxy == null)
        {
            lock (typeof(NetworkSettings))
            {
                if (cachedProxy == null)
                {
                    IWebProxy proxy = GetOptions().Proxy;
                    if (proxy == null)
                    {
                        Microsoft.Win32.RegistryKey key = null;
                        try
                        {
                            using (StaThreadGuard guard = new StaThreadGuard())
                            {
                                // The current user's registry key is tried before the local
                                // machine's.
                                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StringResolver.Lookup(966144487));
                                if (key == null)
                                {
                                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringResolver.Lookup(966144487));
                                }
                                if (key != null)
                                {
                                    string s = key.GetValue(StringResolver.Lookup(966144477)) as string;
                                    string str2 = key.GetValue(StringResolver.Lookup(966144417)) as string;
                                    string str3 = key.GetValue(StringResolver.Lookup(966144435)) as string;
                                    string str4 = key.GetValue(StringResolver.Lookup(966144391)) as string;
                                    // When the second value is missing but the first is present,
                                    // the first is split into two parts that fill both.
                                    if ((str2 == null) && (s != null))
                                    {
                                        CompatibilityHelper.SplitDomainUser(s, out s, out str2);
                                    }
                                    // This returned proxy is not stored in cachedProxy, so the
                                    // next call reads the registry again; the finally block still
                                    // closes the key.
                                    if (str4 != null)
                                    {
                                        return CompatibilityHelper.CreateProxy(str4, s, str3, str2);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (key != null)
                            {
                                key.Close();
                            }
                        }
                    }
                    // A plain object marks "looked up, nothing found": it is non-null so the
                    // lookup is not repeated, and the as-cast below turns it into a null result.
                    cachedProxy = proxy ?? new object();
                }
            }
        }
        return (cachedProxy as IWebProxy);
    }

    /// <summary>
    /// Replaces the stored proxy without taking the lock; passing null makes the next GetProxy run
    /// the lookup again.
    /// </summary>
    public static void SetProxy(IWebProxy a)
    {
        cachedProxy = a;
    }

    public static bool IsProxyEnabled()
    {
        // -1 means not yet read; after the first call the field holds 1 or 0 from UseProxy.
        if (proxyEnabled == -1)
        {
            lock (typeof(NetworkSettings))
            {
                if (proxyEnabled == -1)
                {
                    proxyEnabled = GetOptions().UseProxy ? 1 : 0;
                }
            }
        }
        return (proxyEnabled == 1);
    }

    /// <summary>
    /// Returns the options' TimeoutMs value.
    /// </summary>
    public static int GetMaxConnections() =>
        GetOptions().TimeoutMs;

    /// <summary>
    /// Same as SetProxy, but under the class lock.
    /// </summary>
    internal static void ApplyProxy(IWebProxy a)
    {
        lock (typeof(NetworkSettings))
        {
            cachedProxy = a;
        }
    }

    public static string[] GetHeaderValues(string a)
    {
        CallerGuard.ThrowIfNull(a, StringResolver.Lookup(966144362));
        // The name goes through CallerGuard.ThrowIfNull first; with no Headers collection in the
        // options the result is null rather than an empty array.
        if (GetOptions().Headers == null)
        {
            return null;
        }
        return GetOptions().Headers.GetValues(a);
    }

    private static int proxyEnabled = -1;
}
