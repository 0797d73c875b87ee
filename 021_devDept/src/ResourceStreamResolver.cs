/*
 * Maps a URI to an embedded resource stream: the host names the assembly and the path names the
 * resource. Resolve tries Assembly.Load, falls back to a case-insensitive name match among already
 * loaded assemblies, and returns null if neither finds one. It then tries the exact resource name,
 * then any resource whose name ends with it.
 */
using System;
using System.IO;
using System.Reflection;

internal sealed class ResourceStreamResolver : ResourceResolverBase
{
    public ResourceStreamResolver()
    {
    }

    public string GetName()
    {
        return StringResolver.Lookup(966145041);
    }

    public bool IsCacheable()
    {
        return true;
    }

    public bool CanResolve(Uri uri)
    {
        if (uri == null)
        {
            throw new ArgumentNullException(StringResolver.Lookup(966146030));
        }

        return true;
    }

    public Stream Resolve(Uri uri)
    {
        if (uri == null)
        {
            throw new ArgumentNullException(StringResolver.Lookup(966146041));
        }

        Assembly assembly = null;
        try
        {
            assembly = Assembly.Load(uri.Host);
            if (assembly == null)
            {
                return null;
            }
        }
        catch
        {
            // Assembly.Load throws for a name it cannot load, which sends control here.
            try
            {
                foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (string.Compare(uri.Host, loaded.GetName().Name, true) == 0)
                    {
                        assembly = loaded;
                        break;
                    }
                }

                if (assembly == null)
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        // skip leading separators of the path
        int start = 0;
        while (uri.PathAndQuery.Length > start && (uri.PathAndQuery[start] == '/' || uri.PathAndQuery[start] == '\\'))
        {
            start++;
        }

        string resourceName = uri.PathAndQuery.Substring(start);
        // Path separators become dots to match manifest names, e.g. /Images/icon.png gives
        // Images.icon.png.
        resourceName = resourceName.Replace('/', '.');
        resourceName = resourceName.Replace('\\', '.');

        Stream stream = assembly.GetManifestResourceStream(resourceName);
        if (stream != null)
        {
            return stream;
        }

        foreach (string name in ManifestResourceLister.cos(assembly))
        {
            // Case-insensitive suffix match, so Images.icon.png also finds a resource whose name
            // has a namespace prefix such as Lib.Images.icon.png.
            if (name.Length >= resourceName.Length && string.Compare(name, name.Length - resourceName.Length, resourceName, 0, resourceName.Length, true) == 0)
            {
                return assembly.GetManifestResourceStream(name);
            }
        }

        return null;
    }
}
