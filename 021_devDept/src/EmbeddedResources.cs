/*
 * Lazily builds shared objects: one DescriptorTable reused by every ILInterpreter handed out, and
 * a per-thread stream that CipherStreamFactory builds from an embedded manifest resource and the
 * looked-up key.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

internal static class EmbeddedResources
{
    private static readonly byte[] ResourceKeyPlaceholder = new byte[] { 0x00 };

    private static DescriptorTable descriptorTable;
    /// <summary>
    /// ThreadStatic, so each thread creates and keeps its own stream instance.
    /// </summary>
    [ThreadStatic]
    private static Stream resourceStream;

    /// <summary>
    /// Synchronized, so concurrent first calls still create only one DescriptorTable.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static ILInterpreter GetSharedSource()
    {
        if (descriptorTable == null)
        {
            descriptorTable = new DescriptorTable();
        }
        return new ILInterpreter(descriptorTable);
    }

    public static string GetResourceKey()
    {
        return StringResolver.Lookup(966134907);
    }

    public static Stream GetResourceStream()
    {
        if (resourceStream == null)
            resourceStream = CipherStreamFactory.CreateCipherStream(typeof(EmbeddedResources).Assembly.GetManifestResourceStream("e4dac6e6445b4811875d284c63654f8b"), ResourceKeyPlaceholder, GetResourceKey());
        return resourceStream;
    }
}
