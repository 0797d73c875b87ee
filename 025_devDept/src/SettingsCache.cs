using System;
using System.IO;
using System.Net;
using System.Configuration;
using Microsoft.Win32;

/// <summary>
/// Process-wide cache of settings; every getter computes its value once under a lock on the type
/// and reuses it.
/// </summary>
internal sealed class SettingsCache {
#region constructors
private SettingsCache() { }
#endregion
#region private fields
private static RequestOptions config;
private static string licensePath;
private static object proxy;
private static int useProxyServer = -1;
#endregion
#region private methods
internal static string ReadLicenseKey(out string companyName)
{
  return devDept.LicenseManager.GetLicenseFilename(typeof(LicenseItem), out companyName);
}
#endregion
#region internal methods
/// <summary>
/// Apply proxy configuration.
/// </summary>
/// <param name="p">Web Proxy</param>
internal static void AssignProxy(IWebProxy p)
{
  lock (typeof(SettingsCache)) { proxy = p; }
}
#endregion
#region public methods
private static RequestOptions GetConfig()
{
  // Checked without the lock first; a racing thread may rebuild the section, which yields an equal
  // result.
  if (config == null)
  {
    lock (typeof(SettingsCache))
    {
      config = ConfigurationManager.GetSection(StringLookup.GetString(1159762513)) as RequestOptions;
      // A missing or differently typed section falls back to default options, so callers never get
      // null.
      if (config == null)
        config = new RequestOptions();
    }
  }

  return config;
}

/// <summary>
/// Gets the path of the Velsadex license file.
/// </summary>
/// <returns>The path of the Velsadex license file.</returns>
public static string GetStoragePath()
{
  // Double-checked: the second test inside the lock stops two threads from resolving the path
  // twice.
  if (licensePath == null)
  {
    lock (typeof(SettingsCache))
    {
      if (licensePath == null)
      {
        string path = GetConfig().UserAgent;

        string filename;
        {
          string companyName;
          filename = ReadLicenseKey(out companyName);
          // Only when no path is configured is it built under the common application data folder,
          // company name, then licence file name.
          if (path == null)
            path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), companyName, filename);
        }

        path = SecurityConfig.GetConfigRelativePath(path);
        licensePath = path;
      }
    }
  }

  return licensePath;
}

/// <summary>
/// Gets the <see cref="WebProxy"/> defined in application configuration, if there is one, or the proxy
/// in Microsoft Windows Internet Options, if there is one; or <see langword="null"/>.
/// </summary>
/// <returns>The default <see cref="WebProxy"/>.</returns>
public static IWebProxy GetProxy()
{
  if (proxy == null)
  {
    lock (typeof(SettingsCache))
    {
      if (proxy == null)
      {
        RegistryKey key;

        // A proxy from configuration takes precedence; the registry is read only when none is
        // configured and on Windows.
        IWebProxy webProxy = GetConfig().Proxy;
        if ((webProxy == null) && PlatformInfo.IsWindows())
        {
          key = null;
          try
          {
            string userName;
            string domain;
            string address;
            using (ScopeGuard guard = new ScopeGuard())
            {
              // The current user key is tried before the machine key.
              key = Registry.CurrentUser.OpenSubKey(StringLookup.GetString(1159762529));
              if (key == null)
                key = Registry.LocalMachine.OpenSubKey(StringLookup.GetString(1159762529));

              if (key != null)
              {
                userName = key.GetValue(StringLookup.GetString(1159762591)) as string;
                domain = key.GetValue(StringLookup.GetString(1159762603)) as string;
                string password = key.GetValue(StringLookup.GetString(1159762613)) as string;
                address = key.GetValue(StringLookup.GetString(1159762625)) as string;
                // With a user name but no separate domain, the domain is split out of the user
                // name.
                if (domain == null && userName != null)
                  SecurityConfig.SplitDomainUser(userName, out userName, out domain);

                // A registry proxy is returned directly without being cached, so the registry is
                // read again on each call.
                if (address != null)
                  return SecurityConfig.CreateWebProxy(address, userName, password, domain);
              }
            }
          }
          finally
          {
            // Closed in finally so the key is released on both the early return and an exception.
            if (key != null)
              key.Close();
          }
        }

        // A plain object marks "looked up, none found" so a null proxy is not looked up again; the
        // "as" cast below turns it back into null.
        proxy = webProxy ?? new object();
      }
    }
  }

  return proxy as IWebProxy;
}

/// <summary>
/// Sets the <see cref="WebProxy"/> used for outgoing connections.
/// </summary>
/// <param name="p">Web Proxy</param>
public static void SetProxy(IWebProxy p)
{
  // Written without the lock, unlike AssignProxy.
  proxy = p;
}

/// <summary>
/// Returns true if the configured option is enabled.
/// </summary>
public static bool IsFlagEnabled()
{
  // -1 means not yet read; after the first read it holds 1 or 0.
  if (useProxyServer == -1)
  {
    lock (typeof(SettingsCache))
    {
        if (useProxyServer == -1)
          useProxyServer = GetConfig().Enabled ? 1 : 0;
    }
  }
  return useProxyServer == 1 ? true : false;
}

/// <summary>
/// Returns the configured limit.
/// </summary>
public static int GetLimit()
{
  return GetConfig().Timeout;
}

/// <summary>
/// Gets the values configured in the .config file for the given key.
/// </summary>
public static string[] GetHeaderValues(string source)
{
  CallerGuard.ThrowIfNull(source, StringLookup.GetString(1159762668));
  // Null when the configuration defines no headers, rather than an empty array.
  if (GetConfig().Headers == null)
    return null;

  return GetConfig().Headers.GetValues(source);
}
#endregion
}
