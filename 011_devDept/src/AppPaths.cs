/*
 * Holds the cache folder, cache file path and three timing values as static read-only fields. The
 * static constructor sets them once, on first use of the class.
 */
using System;
using System.IO;

internal sealed class AppPaths
{
    public static readonly string CacheDir;
    public static readonly string CacheFile;
    public static readonly TimeSpan RequestTimeout;
    public static readonly TimeSpan RetryInterval;
    public static readonly TimeSpan IdleTimeout;

    static AppPaths()
    {
        string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // The cache folder is two nested folder names, joined with the platform's directory
        // separator, under the local application data folder.
        CacheDir = Path.Combine(localAppData, $"{StringResources.GetString(922902952)}{Path.DirectorySeparatorChar}{StringResources.GetString(923194621)}");
        CacheFile = Path.Combine(CacheDir, StringResources.GetString(922902938));
        RequestTimeout = TimeSpan.FromSeconds(10);
        RetryInterval = TimeSpan.FromMinutes(5);
        IdleTimeout = TimeSpan.FromSeconds(120);
    }
}
