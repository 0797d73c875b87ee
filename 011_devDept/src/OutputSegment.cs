/*
 * Holds a graphics leaf built on GfxLeafBase that carries six coefficients, an order, a closed
 * flag and two scale values. CreateSwapped returns a reversed copy: it exchanges the two
 * coefficient triples and the two scales and passes attributes, order, leaf, level and closed
 * through unchanged.
 */
using devDept.Eyeshot;
using static devDept.Eyeshot.Environment;

internal class OutputSegment : GfxLeafBase {
    #region Class variables
    double scaleA, scaleB;
    bool closed;

    /// <summary>
    /// The getters and CreateSwapped read indexes 0 to 5, so the array needs at least six entries.
    /// The parameterless constructor leaves it null.
    /// </summary>
    public double[] Coefficients;
    int order;
    #endregion

    internal OutputSegment() { }

    internal OutputSegment(double[] coefficients, GfxAttributesWire attributes, int order, AssemblyLeaf leaf, int level, bool closed) : base(attributes, leaf, level) {
        Coefficients = coefficients;
        SetOrder(order);
        SetClosed(closed);
    }

    internal double GetScaleA() {
        return scaleA;
    }
    internal void SetScaleA(double value) {
        scaleA = value;
    }
    internal double GetScaleB() {
        return scaleB;
    }
    internal void SetScaleB(double value) {
        scaleB = value;
    }
    public bool IsClosed() {
        return closed;
    }
    public void SetClosed(bool value) {
        closed = value;
    }
    public int GetOrder() {
        return order;
    }
    /// <summary>
    /// Private, so order can be set only through the constructor.
    /// </summary>
    void SetOrder(int value) {
        order = value;
    }
    public double GetCoefficient0() {
        return Coefficients[0];
    }
    public double GetCoefficient1() {
        return Coefficients[1];
    }
    public double GetCoefficient2() {
        return Coefficients[2];
    }
    public double GetCoefficient3() {
        return Coefficients[3];
    }
    public double GetCoefficient4() {
        return Coefficients[4];
    }
    public double GetCoefficient5() {
        return Coefficients[5];
    }
    public override string ToString() {
        return string.Format(StringResources.GetString(923207274), GetCoefficient0(), GetCoefficient1(), GetCoefficient3(), GetCoefficient4());
    }

    /// <summary>
    /// Coefficients 3 to 5 move to the front, 0 to 2 move to the back, and scale A and scale B
    /// trade places. Swapping twice therefore gives back the original values in a new object.
    /// </summary>
    public OutputSegment CreateSwapped() {
        OutputSegment swapped = new OutputSegment(
            new [] { Coefficients[3], Coefficients[4], Coefficients[5], Coefficients[0], Coefficients[1], Coefficients[2] },
            GetAttributes(),
            GetOrder(),
            GetLeaf(),
            GetLevel(),
            IsClosed());

        double scale = GetScaleA();
        swapped.SetScaleA(GetScaleB());
        swapped.SetScaleB(scale);
        
        return swapped;
    }
}
