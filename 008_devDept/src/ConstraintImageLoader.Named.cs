using System.Drawing;

/// <summary>
/// The images the toolbar and the sketch constraints ask for by name. Each is read from the embedded
/// resources under its member name, like the generated members beside it; an image that is not
/// embedded gives null.
/// </summary>
internal sealed partial class ConstraintImageLoader {

    internal static Bitmap Pause() {
        return GetNamedBitmap(nameof(Pause));
    }

    internal static Bitmap Pause2() {
        return GetNamedBitmap(nameof(Pause2));
    }

    internal static Bitmap GetCollinearImage() {
        return GetNamedBitmap(nameof(GetCollinearImage));
    }

    internal static Bitmap GetEqualImage() {
        return GetNamedBitmap(nameof(GetEqualImage));
    }

    internal static Bitmap GetEqualRadiusImage() {
        return GetNamedBitmap(nameof(GetEqualRadiusImage));
    }

    internal static Bitmap GetFixImage() {
        return GetNamedBitmap(nameof(GetFixImage));
    }

    internal static Bitmap GetHorizontalImage() {
        return GetNamedBitmap(nameof(GetHorizontalImage));
    }

    internal static Bitmap GetJoinImage() {
        return GetNamedBitmap(nameof(GetJoinImage));
    }

    internal static Bitmap GetMirrorImage() {
        return GetNamedBitmap(nameof(GetMirrorImage));
    }

    internal static Bitmap GetParallelImage() {
        return GetNamedBitmap(nameof(GetParallelImage));
    }

    internal static Bitmap GetPerpendicularImage() {
        return GetNamedBitmap(nameof(GetPerpendicularImage));
    }

    internal static Bitmap GetPointAtImage() {
        return GetNamedBitmap(nameof(GetPointAtImage));
    }

    internal static Bitmap GetPointOnImage() {
        return GetNamedBitmap(nameof(GetPointOnImage));
    }

    internal static Bitmap GetPolygonImage() {
        return GetNamedBitmap(nameof(GetPolygonImage));
    }

    internal static Bitmap GetTangentImage() {
        return GetNamedBitmap(nameof(GetTangentImage));
    }

    internal static Bitmap GetVerticalImage() {
        return GetNamedBitmap(nameof(GetVerticalImage));
    }

    private static Bitmap GetNamedBitmap(string name) {
        return (Bitmap)GetResourceManager().GetObject(name, resourceCulture);
    }
}
