/// <summary>
/// Mutable settings holder in which each field has a plain get/set pair that stores the value as
/// given, with no range or consistency checks. Defaults are -100 and 50 for the bounds,
/// PartKind.Type2, a matrix with 0.001 in its first and fourth entries and zeros elsewhere, a zero
/// rectangle, -1 for the three indices and a new TextState. Strings, arrays and the anchor start
/// null, flags start false and other numbers start at zero. Array setters and getters pass the same
/// reference, so a caller's later edits show through. GridPoint is an immutable row-and-column pair
/// formatted with a table string.
/// </summary>
internal sealed class SolverOptions
{
    private string label;
    private string description;
    private string unit;
    private string category;
    private string tag;
    private string source;
    private bool enabled;
    private decimal minimum;
    private decimal step;
    private decimal mean;
    private decimal deviation;
    private decimal[] weights;
    private GridPoint? anchor;
    private int count;
    private string formula;
    private string comment;
    private decimal[] bounds;
    private bool isFixed;
    private decimal lowerBound = -100m;
    private decimal upperBound = 50m;
    private PartKind kind = PartKind.Type2;
    private PdfMatrix tolerance = PdfMatrix.Create(0.001, 0d, 0d, 0.001, 0d, 0d);
    private PdfRectangle offset = new PdfRectangle((short)0, (short)0, (short)0, (short)0);
    private int firstIndex = -1;
    private int secondIndex = -1;
    private int thirdIndex = -1;
    private TextState options = new TextState();

    public SolverOptions() { }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public string GetDescription()
    {
        return description;
    }

    public void SetDescription(string value)
    {
        description = value;
    }

    public string GetUnit()
    {
        return unit;
    }

    public void SetUnit(string value)
    {
        unit = value;
    }

    public string GetCategory()
    {
        return category;
    }

    public void SetCategory(string value)
    {
        category = value;
    }

    public string GetTag()
    {
        return tag;
    }

    public void SetTag(string value)
    {
        tag = value;
    }

    public string GetSource()
    {
        return source;
    }

    public void SetSource(string value)
    {
        source = value;
    }

    public bool GetEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    public decimal GetMinimum()
    {
        return minimum;
    }

    public void SetMinimum(decimal value)
    {
        minimum = value;
    }

    public decimal GetLowerBound()
    {
        return lowerBound;
    }

    public void SetLowerBound(decimal value)
    {
        lowerBound = value;
    }

    public decimal GetUpperBound()
    {
        return upperBound;
    }

    public void SetUpperBound(decimal value)
    {
        upperBound = value;
    }

    public decimal GetStep()
    {
        return step;
    }

    public void SetStep(decimal value)
    {
        step = value;
    }

    public PartKind GetKind()
    {
        return kind;
    }

    public void SetKind(PartKind value)
    {
        kind = value;
    }

    public PdfMatrix GetTolerance()
    {
        return tolerance;
    }

    public void SetTolerance(PdfMatrix value)
    {
        tolerance = value;
    }

    public decimal GetMean()
    {
        return mean;
    }

    public void SetMean(decimal value)
    {
        mean = value;
    }

    public decimal GetDeviation()
    {
        return deviation;
    }

    public void SetDeviation(decimal value)
    {
        deviation = value;
    }

    public PdfRectangle GetOffset()
    {
        return offset;
    }

    public void SetOffset(PdfRectangle value)
    {
        offset = value;
    }

    public decimal[] GetWeights()
    {
        return weights;
    }

    public void SetWeights(decimal[] value)
    {
        weights = value;
    }

    public int GetFirstIndex()
    {
        return firstIndex;
    }

    public void SetFirstIndex(int value)
    {
        firstIndex = value;
    }

    public int GetSecondIndex()
    {
        return secondIndex;
    }

    public void SetSecondIndex(int value)
    {
        secondIndex = value;
    }

    public GridPoint? GetAnchor()
    {
        return anchor;
    }

    public void SetAnchor(GridPoint? value)
    {
        anchor = value;
    }

    public int GetThirdIndex()
    {
        return thirdIndex;
    }

    public void SetThirdIndex(int value)
    {
        thirdIndex = value;
    }

    public int GetCount()
    {
        return count;
    }

    public void SetCount(int value)
    {
        count = value;
    }

    public string GetFormula()
    {
        return formula;
    }

    public void SetFormula(string value)
    {
        formula = value;
    }

    public string GetComment()
    {
        return comment;
    }

    public void SetComment(string value)
    {
        comment = value;
    }

    public decimal[] GetBounds()
    {
        return bounds;
    }

    public void SetBounds(decimal[] value)
    {
        bounds = value;
    }

    public bool GetFixed()
    {
        return isFixed;
    }

    public void SetFixed(bool value)
    {
        isFixed = value;
    }

    public TextState GetOptions()
    {
        return options;
    }

    public void SetOptions(TextState value)
    {
        options = value;
    }

    public struct GridPoint
    {
        private readonly int row;
        private readonly int column;

        public GridPoint(int row, int column)
        {
            this.row = row;
            this.column = column;
        }

        public int GetRow()
        {
            return row;
        }

        public int GetColumn()
        {
            return column;
        }

        public override string ToString()
        {
            return string.Format(StringTable.plg(-908893639), GetRow(), GetColumn());
        }
    }
}
