/*
 * Finds the first embedded resource whose name ends with a fixed suffix, ignoring case, and
 * returns that resource's whole content as a byte array.
 */
using System;
using System.IO;
using System.Linq;

internal static class EmbeddedResourceReader {
    public static byte[] ReadResourceBytes() {
        // Only the first match counts, so if several resource names end with the suffix, the one
        // listed first wins.
        string resourceName = Enumerable.FirstOrDefault<string>(AssemblyInfoHelper.GetResourceNames(typeof (EmbeddedResourceReader).Assembly), name => name.EndsWith(ResourceStrings.GetString(984674978), StringComparison.InvariantCultureIgnoreCase));
        // No matching name means there is nothing to read, so this throws instead of returning an
        // empty array.
        if (resourceName == null)
            throw new InvalidOperationException(ResourceStrings.GetString(984675151));
        using (Stream manifestResourceStream = typeof (AssemblyMarker).Assembly.GetManifestResourceStream(resourceName)) {
            using (MemoryStream destination = new MemoryStream()) {
                // If the stream comes back null, nothing is copied and the method returns an empty
                // array.
                manifestResourceStream?.CopyTo(destination);
                return destination.ToArray();
            }
        }
    }
}
