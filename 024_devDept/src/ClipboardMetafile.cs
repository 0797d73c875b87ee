/*
 * Copies enhanced metafiles to and from the Windows clipboard through user32 and gdi32 calls, and
 * renders a clipboard metafile into a Bitmap. Clipboard format 14 is used in every clipboard call.
 * Both directions work on a copy made with CopyEnhMetaFile. The copy is what goes onto the
 * clipboard, and also what a returned Metafile wraps. RenderMetafileToBitmap builds on
 * GetMetafileFromClipboard.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing;

internal sealed class ClipboardMetafile
{
    #region P-Invoke
    [DllImport("user32.dll")]
    static extern bool OpenClipboard(IntPtr hWndNewOwner);

    [DllImport("user32.dll")]
    static extern bool EmptyClipboard();

    [DllImport("user32.dll")]
    static extern IntPtr SetClipboardData(uint uFormat, IntPtr data);

    [DllImport("user32.dll")]
    static extern bool CloseClipboard();

    [DllImport("gdi32.dll")]
    static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

    [DllImport("gdi32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool DeleteEnhMetaFile(IntPtr hemf);

    [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
    static extern IntPtr GetClipboardData(uint uFormat);

    [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
    static extern bool IsClipboardFormatAvailable(uint format);
    #endregion

    public static bool SetMetafileClipboard(IntPtr hWnd, Metafile mf)
    {
        var result = false;

        IntPtr hEmf = mf.GetHenhmetafile();    // invalidates mf
        if (!hEmf.Equals(new IntPtr(0)))
        {
            IntPtr hEmfClipboard = CopyEnhMetaFile(hEmf, new IntPtr(0));
            // The clipboard is opened only when the copy succeeded.
            if (!hEmfClipboard.Equals(new IntPtr(0)) && OpenClipboard(hWnd))
            {
                if (EmptyClipboard())
                {
                    // On success SetClipboardData returns the handle it was given, so result is
                    // true only when the returned handle equals the copy.
                    IntPtr hRes = SetClipboardData(14 /*CF_ENHMETAFILE*/, hEmfClipboard);
                    result = hRes.Equals(hEmfClipboard);
                }
                // Runs whenever OpenClipboard succeeded, even if EmptyClipboard failed.
                CloseClipboard();
            }
            // The handle taken from mf is deleted whether or not the clipboard took the copy.
            DeleteEnhMetaFile(hEmf);
        }
        return (result); 
    }
    /// <summary>
    /// Returns Metafile from clipboard if available, else null. You should dispose of the metafile after usage.
    /// </summary>
    public static Metafile? GetMetafileFromClipboard()
    {
        Metafile? mf = null;

        // IntPtr.Zero opens the clipboard without an owner window.
        if (OpenClipboard(IntPtr.Zero))
        {
            if (IsClipboardFormatAvailable(14/*CF_ENHMETAFILE*/))
            {
                var clipData = GetClipboardData(14/*CF_ENHMETAFILE*/);
                if (!clipData.Equals(IntPtr.Zero))
                {
                    // The clipboard keeps its own handle. The copy is wrapped with deleteEmf set
                    // to true, so disposing the returned Metafile deletes it.
                    mf = new Metafile(CopyEnhMetaFile(clipData, IntPtr.Zero), true);
                }
            }

            CloseClipboard();
        }
        return mf;
    }

    /// <summary>
    /// Returns bitmap from clipboard metafile if available, else null. You should dispose of the bitmap after usage.
    /// </summary>
    public static Bitmap? RenderMetafileToBitmap()
    {
        var mf = GetMetafileFromClipboard();

        if (mf == null) return null;

        // The bitmap takes the metafile's Width and Height, while drawing uses the pixel bounds
        // from GetBounds.
        var image = new Bitmap(mf.Width, mf.Height);

        using (var gp = Graphics.FromImage(image))
        {
            var nativeEMFPageUnits = GraphicsUnit.Pixel;
            var clipBounds = mf.GetBounds(ref nativeEMFPageUnits);
            // These are the upper-left, upper-right and lower-left corners of the target, so the
            // bounds are drawn unrotated at the origin at their own pixel size.
            var destPts = new PointF[]
            {
                new PointF(0,0),
                new PointF(clipBounds.Width, 0),
                new PointF(0, clipBounds.Height)
            };

            gp.DrawImage(mf, destPts, clipBounds, GraphicsUnit.Pixel);
        }

        return image;
    }
}
