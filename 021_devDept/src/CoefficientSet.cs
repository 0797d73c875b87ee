/*
 * Holds six coefficients for a graphics element, together with a minimum, a maximum, a reversed
 * flag and a layer number. Flip builds a copy with the first and last three coefficients
 * exchanged, and the minimum and maximum are exchanged along with them.
 */
using System;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Environment;
using devDept.Geometry;

internal class CoefficientSet : EnvironmentElement {
    private double fThisY;
    private double fOtherY;
    private Boolean bIsYReverse;
    /// <summary>
    /// Stored by reference from the constructor, not copied. The coefficient getters throw
    /// IndexOutOfRangeException when it holds fewer than six values.
    /// </summary>
    public double[] coefficients;
    private int objectId;

    internal CoefficientSet() {
    }

    /// <summary>
    /// objectId becomes the layer returned by GetLayer and offset becomes the reversed flag; the
    /// minimum and maximum start at 0.
    /// </summary>
    internal CoefficientSet(double[] startEnd, GfxAttributesWire gfxAttributes, int objectId, BlockPathKey editMode, int gfxDataId, Boolean offset = false)
        : base(gfxAttributes, editMode, gfxDataId) {
        this.coefficients = startEnd;
        this.SetLayer(objectId);
        this.SetReversed(offset);
    }

    internal double GetMinimum() {
        return this.fThisY;
    }

    internal void SetMinimum(double aY) {
        this.fThisY = aY;
    }

    internal double GetMaximum() {
        return this.fOtherY;
    }

    internal void SetMaximum(double aZ) {
        this.fOtherY = aZ;
    }

    public Boolean IsReversed() {
        return this.bIsYReverse;
    }

    public void SetReversed(Boolean value) {
        this.bIsYReverse = value;
    }

    public int GetLayer() {
        return this.objectId;
    }

    private void SetLayer(int value) {
        this.objectId = value;
    }

    public double GetCoefficient0() {
        return coefficients[0];
    }

    public double GetCoefficient1() {
        return coefficients[1];
    }

    public double GetCoefficient2() {
        return coefficients[2];
    }

    public double GetCoefficient3() {
        return coefficients[3];
    }

    public double GetCoefficient4() {
        return coefficients[4];
    }

    public double GetCoefficient5() {
        return coefficients[5];
    }

    /// <summary>
    /// Only coefficients 0, 1, 3 and 4 are passed to the looked-up format; 2 and 5 are left out.
    /// </summary>
    public override string ToString() {
        return string.Format(StringResolver.Lookup(965890971), this.GetCoefficient0(), this.GetCoefficient1(), this.GetCoefficient3(), this.GetCoefficient4());
    }

    /// <summary>
    /// Example: coefficients {a,b,c,d,e,f} with minimum 1 and maximum 5 give a new set
    /// {d,e,f,a,b,c} with minimum 5 and maximum 1. Attributes, layer, parent, priority and the
    /// reversed flag carry over unchanged, and this instance is left as it was.
    /// </summary>
    public CoefficientSet Flip() {
        CoefficientSet dest = new CoefficientSet(new double[] { this.coefficients[3], this.coefficients[4], this.coefficients[5], this.coefficients[0], this.coefficients[1], this.coefficients[2] }, this.GetAttributes(), this.GetLayer(), this.GetParent(), this.GetPriority(), this.IsReversed());
        double fTmY = this.GetMinimum();
        dest.SetMinimum(this.GetMaximum());
        dest.SetMaximum(fTmY);
        return dest;
    }
}
