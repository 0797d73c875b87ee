/*
 * Builds a profile from an arc, a cone and a cylinder placed from the line height, radius, body
 * width and slope angle, then sets LineHeight to 30.
 */
using System;

internal sealed class ProfileBuilder : LayoutBase {

    public ProfileBuilder() {

    }

    /// <param name="firstLineHeight"></param>
    /// <param name="radius"></param>
    /// <param name="bodyWidth"></param>
    /// <param name="bodySlopeAngle"></param>
    public ProfileBuilder(double firstLineHeight, double radius, double bodyWidth, double bodySlopeAngle) :
        base() {
        double topNozzleCSHeight, topNozzleLengthX, sHeight;
        double topNozzlePosY, topNozzleBodyProjHeight;

        Cutter curLine = new ArcSegment(firstLineHeight, radius, 1.0);
        Cutter mainNozzleCurve = new ConeGeometry(bodyWidth, bodySlopeAngle, 10.0);
        Cutter mainNozzleTopRay = new Cylinder(bodyWidth, 20.0);

        // Angles are in radians. With height 10, radius 2, width 4 and π/6, CSHeight is 1, UpPos
        // ≈1.732, LengthX ≈4.732, sHeight ≈-7.196 and PosY ≈-3.732.
        topNozzleCSHeight = radius * Math.Sin(bodySlopeAngle);
        double topNozzleUpPos = Math.Sqrt(radius * radius - topNozzleCSHeight * topNozzleCSHeight);

        topNozzleLengthX = firstLineHeight / 2 - radius + topNozzleUpPos;
        sHeight = -(topNozzleLengthX / Math.Tan(bodySlopeAngle) - (radius - topNozzleCSHeight));
        topNozzleBodyProjHeight = radius - topNozzleCSHeight;
        topNozzlePosY = bodyWidth / 2 / Math.Tan(bodySlopeAngle) + sHeight;
        double zeroHeight = topNozzlePosY;

        AddElement(curLine, topNozzleLengthX, topNozzleBodyProjHeight, 0);

        AddElement(mainNozzleCurve, bodyWidth / 2, topNozzlePosY, sHeight);

        AddElement(mainNozzleTopRay, bodyWidth / 2, topNozzlePosY + 20, zeroHeight);

        LineHeight = 30;
    }
}
