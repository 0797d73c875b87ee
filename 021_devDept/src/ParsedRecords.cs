using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Xml;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class LayerComparer : EqualityComparer<Layer>
{
    public override int GetHashCode(Layer a)
    {
        return a.GetHashCode();
    }

    public override bool Equals(Layer a, Layer b)
    {
        return EqualityComparer<Layer>.Default.Equals(a, b);
    }
}

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0"), DebuggerNonUserCode]
internal sealed class ImageResources3
{
    private static System.Resources.ResourceManager resourceManager;

    private static CultureInfo culture;

    internal ImageResources3()
    {
    }

    internal static System.Resources.ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceManager, null))
        {
            resourceManager = new System.Resources.ResourceManager(StringResolver.Lookup(965890496), typeof(ImageResources3).Assembly);
        }
        return resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return ImageResources3.culture;
    }

    internal static void SetCulture(CultureInfo a)
    {
        ImageResources3.culture = a;
    }

    internal static Bitmap GetBitmap01()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(966226050), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap02()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890523), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap03()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890474), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap04()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890470), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap05()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890443), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap06()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890450), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap07()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890401), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap08()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890418), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap09()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890370), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap10()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890388), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap11()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890360), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap12()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965886600), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap13()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890318), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap14()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890331), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap15()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890282), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap16()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965891498), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap17()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890299), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap18()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(966227166), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap19()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965891220), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap20()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890248), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap21()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965891815), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap22()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890244), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap23()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965891742), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap24()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890258), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap25()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890211), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap26()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890224), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap27()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890191), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap28()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890207), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap29()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965889006), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap30()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890145), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap31()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(966193056), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap32()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890175), ImageResources3.culture);
    }

    internal static string GetText01()
    {
        return GetResourceManager().GetString(StringResolver.Lookup(965890125), ImageResources3.culture);
    }

    internal static string GetText02()
    {
        return GetResourceManager().GetString(StringResolver.Lookup(965890130), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap33()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(966194997), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap34()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890104), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap35()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(966231717), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap36()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890101), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap37()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890053), ImageResources3.culture);
    }

    internal static Bitmap GetBitmap38()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.Lookup(965890070), ImageResources3.culture);
    }
}

internal sealed class ParsedSolidItem : Element2
{
    internal double Weight;
    internal CoordinateFrame Solid;
    internal ConfigLoader Surface;
    private int referenceId;

    internal ParsedSolidItem(int a, string b, string c, Hashtable d)
        : base(a, b, c, d)
    {
        this.referenceId = -1;
        this.Weight = 0.0;
        this.Solid = null;
        ResolveState();
    }

    public ParsedSolidItem(double[] a, double b, double[] c, double[] d)
    {
        double[] array = new double[] { c[1] * d[2] - c[2] * d[1], c[2] * d[0] - c[0] * d[2], c[0] * d[1] - c[1] * d[0] };
        this.Solid = new CoordinateFrame(a, array, c);
        this.Weight = b;
    }

    public ParsedSolidItem(double[] a, double[] b, double[] c, double d)
    {
        this.Solid = new CoordinateFrame(a, b, c);
        this.Weight = d;
    }

    internal override void ResolveState()
    {
        this.IsResolved = false;
        string text;
        string idText;
        string valueText;
        switch (this.State)
        {
            case ParseState.Initial:
                text = this.Source;
                while (text.IndexOf(StringResolver.Lookup(966134208)) > -1)
                {
                    text = text.Remove(0, 1);
                }
                while (text.IndexOf(StringResolver.Lookup(966134232)) > -1)
                {
                    text = text.Remove(text.IndexOf(StringResolver.Lookup(966134232)), 1);
                }
                idText = string.Empty;
                ValueTextHelper.SplitTopLevelComma(ref text, ref idText);
                idText = idText.Trim();
                idText = idText.Remove(0, 1);
                int id;
                if (int.TryParse(idText, out id))
                {
                    this.referenceId = id;
                }
                else
                {
                    this.referenceId = -1;
                }
                valueText = string.Empty;
                ValueTextHelper.SplitTopLevelComma(ref text, ref valueText);
                valueText = valueText.Trim();
                double value;
                if (devDept.Geometry.Utility.DoubleTryParse(valueText, out value))
                {
                    this.Weight = value;
                }
                else
                {
                    this.Weight = 0.0;
                }
                this.IsResolved = false;
                this.State = ParseState.Parsed;
                return;
            case ParseState.Parsed:
                this.Solid = (FindElement(this.referenceId, this.Elements) as CoordinateFrame);
                if (this.Solid == null)
                {
                    this.Surface = (FindElement(this.referenceId, this.Elements) as ConfigLoader);
                }
                if (this.Solid != null || this.Surface != null)
                {
                    this.IsResolved = true;
                    this.State = ParseState.Resolved;
                    return;
                }
                break;
            case ParseState.Resolved:
                this.IsResolved = true;
                break;
            default:
                return;
        }
    }

    internal int PrintSummary()
    {
        double weight = this.Weight;
        int num = -1;
        if (this.Solid != null)
        {
            num = this.Solid.WriteFrame();
        }
        else if (this.Surface != null)
        {
            num = this.Surface.Report();
        }
        string record = string.Empty;
        int iD = ModelExporter.BeginRecord(StringResolver.Lookup(966217588), ref record);
        string item = string.Format(StringResolver.Lookup(966217541), num, weight.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat));
        record += item;
        ModelExporter.GetOutput().WriteLine(record);
        return iD;
    }
}

internal sealed class GeometryRecord
{
    public string Label;
    internal int Code;
    public int Priority;

    #region Variables
    private double[] array1;
    private double[] array2;
    private double[] array3;
    private double[] array4;
    private double[] array5;
    private double[] array6;
    #endregion

    internal static int CreatedCount;

    private string tag;

    public linearUnitsType LinearUnits = linearUnitsType.Meters;

    public angularUnitsType AngularUnits = angularUnitsType.Radians;

    public GeometryRecord()
    {
        this.Label = string.Empty;
        this.Code = -1;
        this.SetTag(string.Empty);
    }

    public GeometryRecord(int a)
    {
        this.Label = string.Empty;
        this.Code = a;
        this.SetTag(string.Empty);
    }

    public void SetLabel(string a)
    {
        this.Label = a;
    }

    public bool TryGetLabel(ref string a)
    {
        if (this.Label != null)
        {
            a = this.Label;
            return true;
        }
        return false;
    }

    public bool TryGetCode(ref int a)
    {
        if (this.Code != -1)
        {
            a = this.Code;
            return true;
        }
        return false;
    }

    public bool SetGeometry(double[] a, double[] b, double[] c, double[] d, double[] e, double[] f)
    {
        this.array1 = a;
        this.array2 = b;
        this.array3 = c;
        this.array4 = d;
        this.array5 = e;
        this.array6 = f;
        return true;
    }

    public bool TryGetGeometry(ref string a, ref double[] b, ref double[] c, ref double[] d, ref double[] e, ref double[] f, ref double[] g)
    {
        b = this.array1;
        c = this.array2;
        d = this.array3;
        e = this.array4;
        f = this.array5;
        g = this.array6;
        a = this.Label;
        return true;
    }

    public string GetLabel()
    {
        return this.Label;
    }

    public string GetTag()
    {
        return this.tag;
    }

    public void SetTag(string a)
    {
        this.tag = a;
    }

    internal static int NextSerial()
    {
        GeometryRecord.CreatedCount++;
        return GeometryRecord.CreatedCount;
    }

    public override string ToString()
    {
        return this.Label ?? string.Empty;
    }
}

internal sealed class NativeMethods3
{
    [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetCurrentThreadId")]
    public static extern uint GetCurrentThreadId();
}

internal sealed class ParsedLineItem : Element2
{
    internal int StartIndex;

    private int endIndex;

    internal CompositeRecord Arc;

    internal LayerGroup Line;

    internal IndexedGroup Circle;

    internal NodeReferenceGroup Ellipse;

    internal BracketedListNode Spline;

    internal ReferenceEntry Text;

    internal GroupReference Dimension;

    internal ParsedLineItem(int a, string b, string c, Hashtable d)
        : base(a, b, c, d)
    {
        this.StartIndex = -1;
        this.endIndex = -1;
        this.Line = null;
        this.Arc = null;
        this.Circle = null;
        this.Text = null;

        ResolveState();
    }

    internal override void ResolveState()
    {
        this.IsResolved = false;
        string part;
        int value;
        switch (this.State)
        {
            case ParseState.Initial:
                {
                    string text = this.Source;
                    part = string.Empty;
                    value = -1;
                    ValueTextHelper.SplitTopLevelComma(ref text, ref part);
                    part = part.Trim();
                    part = part.Remove(0, 1);
                    ValueTextHelper.SplitTopLevelComma(ref text, ref part);
                    part = part.Trim();
                    part = part.Remove(0, 1);
                    int.TryParse(part, out value);
                    this.StartIndex = value;
                    ValueTextHelper.SplitTopLevelComma(ref text, ref part);
                    part = part.Trim();
                    part = part.Remove(0, 1);
                    int.TryParse(part, out value);
                    this.endIndex = value;
                    this.IsResolved = false;
                    this.State = ParseState.Parsed;
                    return;
                }
            case ParseState.Parsed:
                this.Line = (FindElement(this.StartIndex, this.Elements) as LayerGroup);
                if (this.Line == null)
                {
                    int h = this.endIndex;
                    this.endIndex = this.StartIndex;
                    this.StartIndex = h;
                }
                this.Arc = (FindElement(this.endIndex, this.Elements) as CompositeRecord);
                this.Circle = (FindElement(this.endIndex, this.Elements) as IndexedGroup);
                this.Ellipse = (FindElement(this.endIndex, this.Elements) as NodeReferenceGroup);
                this.Spline = (FindElement(this.endIndex, this.Elements) as BracketedListNode);
                this.Text = (FindElement(this.endIndex, this.Elements) as ReferenceEntry);
                this.Dimension = (FindElement(this.endIndex, this.Elements) as GroupReference);
                this.Line = (FindElement(this.StartIndex, this.Elements) as LayerGroup);
                if (this.Line != null && this.Arc != null)
                {
                    this.IsResolved = true;
                    this.State = ParseState.Resolved;
                    return;
                }
                if (this.Line != null && this.Circle != null)
                {
                    this.IsResolved = true;
                    this.State = ParseState.Resolved;
                    return;
                }
                break;
            case ParseState.Resolved:
                this.IsResolved = true;
                break;
            default:
                return;
        }
    }
}

internal sealed class ViewRenderParams : RenderParams
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Drawing.Size size;

    public ViewRenderParams(devDept.Eyeshot.Environment a, Viewport b)
        : base(a, b)
    {
    }

    public System.Drawing.Size GetSize()
    {
        return this.size;
    }

    public void SetSize(System.Drawing.Size a)
    {
        this.size = a;
    }
}


internal sealed class ParsedIndexList : Element2
{
    private List<int> indices;

    private List<Element2> items;

    public ParsedIndexList(int a, string b, string c, Hashtable d)
        : base(a, b, c, d)
    {
        this.indices = null;
        ResolveState();
    }

    internal override void ResolveState()
    {
        this.IsResolved = false;
        switch (this.State)
        {
            case ParseState.Initial:
                string text = this.Source;
                int start = text.IndexOf(StringResolver.Lookup(966134208));
                int end = text.IndexOf(StringResolver.Lookup(966134232));
                this.indices = new List<int>();
                string inner = text.Substring(start + 1, end - start - 1);
                string part = string.Empty;
                int value = -1;
                while (inner.Length > 0)
                {
                    ValueTextHelper.SplitTopLevelComma(ref inner, ref part);
                    part = part.Trim();
                    part = part.Remove(0, 1);
                    int index;
                    if (int.TryParse(part, out value))
                    {
                        index = value;
                    }
                    else
                    {
                        index = -1;
                    }
                    this.indices.Add(index);
                }
                this.IsResolved = false;
                this.State = ParseState.Parsed;
                return;
            case ParseState.Parsed:
                this.items = new List<Element2>();
                for (int i = 0; i < this.indices.Count; i++)
                {
                    Element2 element = FindElement(this.indices[i], this.Elements);
                    this.items.Add(element);
                }
                if (this.items.Count > 0)
                {
                    this.IsResolved = true;
                    this.State = ParseState.Resolved;
                    return;
                }
                break;
            case ParseState.Resolved:
                this.IsResolved = true;
                break;
            default:
                return;
        }
    }

    internal void GetItems(out ControlPoint[] a)
    {
        int count = this.items.Count;
        a = new ControlPoint[count];
        for (int i = 0; i < count; i++)
        {
            ControlPoint point = (object)this.items[i] as ControlPoint;
            a[i] = point;
        }
    }
}

internal sealed class NativeStubs
{
    internal static byte[] NativeStub = new byte[]
    {
        83, 72, 51, 192, 15, 162, 65, 137, 0, 65, 137, 88, 4, 65, 137, 72,
        8, 65, 137, 80, 12, 72, 51, 192, 72, 255, 192, 15, 162, 65, 137, 64,
        16, 72, 129, 227, 255, 255, 255, 0, 65, 137, 88, 20, 65, 137, 72, 24,
        65, 137, 80, 28, 72, 184, 0, 0, 0, 128, 0, 0, 0, 0, 15, 162,
        72, 61, 1, 0, 0, 128, 114, 28, 72, 184, 1, 0, 0, 128, 0, 0,
        0, 0, 15, 162, 65, 137, 64, 32, 65, 137, 88, 36, 65, 137, 72, 40,
        65, 137, 80, 44, 72, 51, 192, 72, 255, 192, 91, 195
    };
}

internal sealed class NativeStubs32
{
    internal static byte[] NativeStub32 = new byte[]
    {
        85, 139, 236, 96, 139, 125, 16, 51, 192, 15, 162, 137, 7, 137, 95, 4,
        137, 79, 8, 137, 87, 12, 51, 192, 64, 15, 162, 137, 71, 16, 129, 227,
        255, 255, 255, 0, 137, 95, 20, 137, 79, 24, 137, 87, 28, 184, 0, 0,
        0, 128, 15, 162, 61, 1, 0, 0, 128, 114, 19, 184, 1, 0, 0, 128,
        15, 162, 137, 71, 32, 137, 95, 36, 137, 79, 40, 137, 87, 44, 97, 51,
        192, 201, 194, 16, 0
    };
}
