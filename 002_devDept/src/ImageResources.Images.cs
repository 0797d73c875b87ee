/*
 * Lazily decodes embedded image and icon byte arrays into static, cached GDI+ objects. Each getter
 * checks its cache field, and only on the first call, or after a failed one, wraps its byte array
 * in a MemoryStream, decodes it and stores the result. Later calls return that same shared
 * instance, so callers must not dispose it. Images are copied into a new Bitmap before the stream
 * is disposed, because an Image from Image.FromStream needs its stream to stay open for its
 * lifetime. Cache field numbers do not always match the getter and data numbers.
 */
using System.Drawing;
using System.IO;

internal sealed partial class ImageResources
{
    /// <summary>
    /// A null ImageData01 makes the MemoryStream constructor throw ArgumentNullException, and
    /// undecodable bytes make Image.FromStream throw ArgumentException; in both cases CachedImage01
    /// stays null, so the next call tries again.
    /// </summary>
    public static Image GetImage01()
    {
        if (CachedImage01 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData01);
            try
            {
                var image = Image.FromStream(stream);
                // The copy has the same pixel size as the decoded image and keeps no link to the
                // stream, so disposing the stream in finally leaves CachedImage01 usable.
                CachedImage01 = new Bitmap(image, image.Size);
            }
            finally
            {
                // Runs whether decoding succeeded or threw, so the stream is released on every
                // path.
                stream.Dispose();
            }
        }

        return CachedImage01;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData02 and caching in CachedImage02.
    /// </summary>
    public static Image GetImage02()
    {
        if (CachedImage02 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData02);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage02 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage02;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData03 and caching in CachedImage03.
    /// </summary>
    public static Image GetImage03()
    {
        if (CachedImage03 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData03);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage03 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage03;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData04 and caching in CachedImage04.
    /// </summary>
    public static Image GetImage04()
    {
        if (CachedImage04 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData04);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage04 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage04;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData05 and caching in CachedImage05.
    /// </summary>
    public static Image GetImage05()
    {
        if (CachedImage05 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData05);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage05 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage05;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData06 and caching in CachedImage06.
    /// </summary>
    public static Image GetImage06()
    {
        if (CachedImage06 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData06);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage06 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage06;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData07 and caching in CachedImage07.
    /// </summary>
    public static Image GetImage07()
    {
        if (CachedImage07 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData07);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage07 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage07;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData08 and caching in CachedImage08.
    /// </summary>
    public static Image GetImage08()
    {
        if (CachedImage08 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData08);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage08 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage08;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData09 and caching in CachedImage09.
    /// </summary>
    public static Image GetImage09()
    {
        if (CachedImage09 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData09);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage09 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage09;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData10 and caching in CachedImage10.
    /// </summary>
    public static Image GetImage10()
    {
        if (CachedImage10 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData10);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage10 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage10;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData11 and caching in CachedImage11.
    /// </summary>
    public static Image GetImage11()
    {
        if (CachedImage11 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData11);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage11 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage11;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData12 and caching in CachedImage12.
    /// </summary>
    public static Image GetImage12()
    {
        if (CachedImage12 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData12);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage12 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage12;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData13 and caching in CachedImage13.
    /// </summary>
    public static Image GetImage13()
    {
        if (CachedImage13 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData13);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage13 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage13;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData14 and caching in CachedImage14.
    /// </summary>
    public static Image GetImage14()
    {
        if (CachedImage14 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData14);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage14 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage14;
    }

    /// <summary>
    /// Same steps as GetImage01, reading ImageData15 and caching in CachedImage15.
    /// </summary>
    public static Image GetImage15()
    {
        if (CachedImage15 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData15);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage15 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage15;
    }

    /// <summary>
    /// Builds the Icon from IconData16 and caches it in CachedIcon; unlike the image getters, it
    /// keeps the Icon constructed from the stream rather than copying it into a Bitmap.
    /// </summary>
    public static Icon GetIcon16()
    {
        if (CachedIcon == null)
        {
            MemoryStream stream = new MemoryStream(IconData16);
            try
            {
                CachedIcon = new Icon(stream);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedIcon;
    }

    /// <summary>
    /// Reads ImageData17 but caches in CachedImage16, so from here on cache numbers run one below
    /// the getter number; keep each data field, cache field and getter matched when editing.
    /// </summary>
    public static Image GetImage17()
    {
        if (CachedImage16 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData17);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage16 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage16;
    }

    /// <summary>
    /// Reads ImageData18 and caches in CachedImage17, with the same offset as GetImage17.
    /// </summary>
    public static Image GetImage18()
    {
        if (CachedImage17 == null)
        {
            MemoryStream stream = new MemoryStream(ImageData18);
            try
            {
                var image = Image.FromStream(stream);
                CachedImage17 = new Bitmap(image, image.Size);
            }
            finally
            {
                stream.Dispose();
            }
        }

        return CachedImage17;
    }

    /// <summary>
    /// Raw encoded bytes per resource; being static readonly, each reference can only be assigned
    /// in a static initializer or static constructor, though the array contents stay writable.
    /// </summary>
    internal static readonly byte[] ImageData01;

    internal static readonly byte[] ImageData02;

    internal static readonly byte[] ImageData03;

    internal static readonly byte[] ImageData04;

    internal static readonly byte[] ImageData05;

    internal static readonly byte[] ImageData06;

    internal static readonly byte[] ImageData07;

    internal static readonly byte[] ImageData08;

    internal static readonly byte[] ImageData09;

    internal static readonly byte[] ImageData10;

    internal static readonly byte[] ImageData11;

    internal static readonly byte[] ImageData12;

    internal static readonly byte[] ImageData13;

    internal static readonly byte[] ImageData14;

    internal static readonly byte[] ImageData15;

    /// <summary>
    /// Icon bytes, decoded by GetIcon16 rather than by an image getter.
    /// </summary>
    internal static readonly byte[] IconData16;

    internal static readonly byte[] ImageData17;

    internal static readonly byte[] ImageData18;
    /// <summary>
    /// Cache slots start null and are filled by the first successful call of their getter; nothing
    /// in the getters clears them, so each decoded object is kept for reuse.
    /// </summary>
    private static Image CachedImage01;
    private static Image CachedImage02;
    private static Image CachedImage03;
    private static Image CachedImage04;
    private static Image CachedImage05;
    private static Image CachedImage06;
    private static Image CachedImage07;
    private static Image CachedImage08;
    private static Image CachedImage09;
    private static Image CachedImage10;
    private static Image CachedImage11;
    private static Image CachedImage12;
    private static Image CachedImage13;
    private static Image CachedImage14;
    private static Image CachedImage15;
    private static Icon CachedIcon;
    /// <summary>
    /// Filled by GetImage17, not by a getter numbered 16.
    /// </summary>
    private static Image CachedImage16;
    private static Image CachedImage17;
}
