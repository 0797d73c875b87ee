using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

internal sealed class WorkState
{
    private Viewport2 _context;
    private int _priority;
    private readonly Queue<ValueDictionary> _pendingItems = new Queue<ValueDictionary>();

    #region Property Methods

    /// <summary>
    /// Always returns null.
    /// </summary>
    public Drawable GetDrawable()
	{
	    return null;
	}

    public Viewport2 GetContext()
    {
        return _context;
    }

    public void SetContext(Viewport2 context)
    {
        _context = context;
    }

    public int GetPriority()
    {
        return _priority;
    }

    public void SetPriority(int priority)
    {
        _priority = priority;
    }

    public Queue<ValueDictionary> GetPendingItems()
    {
        return _pendingItems;
    }

    #endregion
}


internal static class ToolDefaults
{
    public static readonly byte DefaultCode = 14;
    public static readonly byte? DefaultOverride = default(byte?);
    private static readonly bool _legacyMode = false;
    private static readonly bool _defaultVisible = true;
    private static readonly NamedHandler _defaultBinding = new NamedHandler(ResourceStrings.GetString(984688132), ApplyDefaults);

    #region Property Methods

    public static bool IsLegacyMode()
	{
	    return _legacyMode;
	}

    public static bool IsDefaultVisible()
	{
	    return _defaultVisible;
	}

    public static NamedHandler GetDefaultBinding()
    {
        return _defaultBinding;
    }

    #endregion

    public static void ApplyDefaults(ItemIndex item)
    {
        item.GetPrimaryBuffer().jok();
    }
}


[Guid("a8be2ac4-199f-4946-b331-79599fb98de7")]
internal partial class NativeView : SharpDX.DXGI.SwapChain1
{
    #region Constructors and Destructors

    public NativeView(IntPtr handle) : base(handle)
    {
    }

    #endregion

    #region Explicit Operators

    /// <summary>
    /// A zero handle converts to null instead of to a wrapper.
    /// </summary>
    public static explicit operator NativeView(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new NativeView(handle);
        }

        return null;
    }

    #endregion

    #region Property Methods

    public int GetIndex()
    {
        int index;
        aahi(out index);
        return index;
    }

    public void SetIndex(int index)
    {
        aahh(index);
    }

    public IntPtr GetHandle()
    {
        return aahj();
    }

    public ColorValue2 GetColor()
    {
        ColorValue2 color;
        aahl(out color);
        return color;
    }

    public void SetColor(ColorValue2 color)
    {
        aahk(ref color);
    }

    public GridPosition GetBounds()
    {
        int x, y;
        aahg(out x, out y);
        return new GridPosition(x, y);
    }

    public void SetBounds(GridPosition bounds)
    {
        aahf(bounds.X, bounds.Y);
    }

    #endregion
}


[Guid("0CFBAF3A-9FF6-429a-99B3-A2796AF8B89B")]
internal sealed partial class NativeSurface2 : NativeComBase
{
    #region Constructors and Destructors

    public NativeSurface2(IntPtr handle) : base(handle)
    {
    }

    #endregion

    #region Explicit Operators

    public static explicit operator NativeSurface2(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new NativeSurface2(handle);
        }

        return null;
    }

    #endregion

    #region Property Methods

    public PipelineStageBindings GetHandle()
    {
        PipelineStageBindings bindings;
        aahq(out bindings);
        return bindings;
    }

    #endregion

    public static NativeSurface2 CreateShape(DocumentHandle3 document, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed)
    {
        return document.fnc(width, height, brush, pen, style, (RawBool)closed, IntPtr.Zero);
    }

    /// <summary>
    /// The pinned address of result is passed so the native call can write the created handle back
    /// into it; the pointer is valid only inside the fixed block.
    /// </summary>
    public static unsafe NativeSurface2 CreateShape(DocumentHandle3 document, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return document.fnc(width, height, brush, pen, style, (RawBool)closed, (IntPtr)resultPointer);
        }
    }

    public static NativeSurface2 CreateTextShape(TextFactory factory, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, BufferLayout layout)
    {
        return factory.jsx(width, height, brush, pen, style, (RawBool)closed, IntPtr.Zero, (int)layout);
    }

    public static unsafe NativeSurface2 CreateTextShape(TextFactory factory, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, BufferLayout layout, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return factory.jsx(width, height, brush, pen, style, (RawBool)closed, (IntPtr)resultPointer, (int)layout);
        }
    }

    public static NativeSurface2 CreateMarker(DocumentHandle3 document, int width, int height, Brush2 brush, ExtraData extra)
    {
        return document.fng(width, height, brush, extra, IntPtr.Zero);
    }

    public static unsafe NativeSurface2 CreateMarker(DocumentHandle3 document, int width, int height, Brush2 brush, ExtraData extra, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return document.fng(width, height, brush, extra, (IntPtr)resultPointer);
        }
    }

    public static NativeSurface2 CreateLabel(TextFactory factory, int width, int height, Brush2 brush, ExtraData extra, BufferLayout layout)
    {
        return factory.jsw(width, height, brush, extra, IntPtr.Zero, (int)layout);
    }

    public static unsafe NativeSurface2 CreateLabel(TextFactory factory, int width, int height, Brush2 brush, ExtraData extra, BufferLayout layout, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return factory.jsw(width, height, brush, extra, (IntPtr)resultPointer, (int)layout);
        }
    }

    public static NativeSurface2 CreateEdge(DocumentHandle3 document, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed)
    {
        return document.fnb(width, height, brush, pen, style, (RawBool)closed, IntPtr.Zero);
    }

    public static unsafe NativeSurface2 CreateEdge(DocumentHandle3 document, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return document.fnb(width, height, brush, pen, style, (RawBool)closed, (IntPtr)resultPointer);
        }
    }

    public static NativeSurface2 CreatePoint(TextFactory factory, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, BufferLayout layout)
    {
        return factory.jsv(width, height, brush, pen, style, (RawBool)closed, IntPtr.Zero, (int)layout);
    }

    public static unsafe NativeSurface2 CreatePoint(TextFactory factory, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, BufferLayout layout, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return factory.jsv(width, height, brush, pen, style, (RawBool)closed, (IntPtr)resultPointer, (int)layout);
        }
    }

    public static void WriteDocument(NativeSurface2 surface, string path, ImageFormat2 format, int quality)
    {
        NativeBridge.mfx(surface, null, IntPtr.Zero, path, IntPtr.Zero, format, quality, IntPtr.Zero);
    }

    /// <summary>
    /// The rectangles are passed by address from locals on the stack, so they stay valid only for
    /// the duration of the call.
    /// </summary>
    public static unsafe void WriteDocument(NativeSurface2 surface, string path, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect)
    {
        NativeBridge.mfx(surface, null, (IntPtr)(&targetRect), path, (IntPtr)(&sourceRect), format, quality, IntPtr.Zero);
    }

    public static void WriteDocument(NativeSurface2 surface, string path, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect, out OperationResult result)
    {
        WriteDocument(surface, path, format, quality, sourceRect, targetRect, (Color4Bytes[])null, out result);
    }

    public static void WriteBytes(NativeSurface2 surface, byte[] data, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect, out OperationResult result)
    {
        WriteBytes(surface, data, format, quality, sourceRect, targetRect, (Color4Bytes[])null, out result);
    }

    public static void WriteStream(NativeSurface2 surface, Stream stream, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect)
    {
        aaie(surface, stream, format, quality, sourceRect, targetRect, null, IntPtr.Zero);
    }

    public static void WriteStream(NativeSurface2 surface, Stream stream, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect, out OperationResult result)
    {
        WriteStream(surface, stream, format, quality, sourceRect, targetRect, (Color4Bytes[])null, out result);
    }

    public static void WriteBytesStyled(NativeSurface2 surface, byte[] data, ImageFormat2 format, int quality, Brush2 brush, int mode, NativeRect2 sourceRect)
    {
        WriteBytesStyled(surface, data, format, quality, brush, mode, sourceRect, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    public static void WriteBytesStyled(NativeSurface2 surface, byte[] data, ImageFormat2 format, int quality, Brush2 brush, int mode, NativeRect2 sourceRect, NativeRect2 targetRect)
    {
        WriteBytesStyled(surface, data, format, quality, brush, mode, sourceRect, targetRect, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    public static void WriteStreamStyled(NativeSurface2 surface, Stream stream, ImageFormat2 format, int quality, Brush2 brush, int mode, NativeRect2 sourceRect)
    {
        WriteStreamStyled(surface, stream, format, quality, brush, mode, sourceRect, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    public static void WriteStreamStyled(NativeSurface2 surface, Stream stream, ImageFormat2 format, int quality, Brush2 brush, int mode, NativeRect2 sourceRect, NativeRect2 targetRect)
    {
        WriteStreamStyled(surface, stream, format, quality, brush, mode, sourceRect, targetRect, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    public static void MergeDocuments(NativeSurface2 target, NativeSurface2 source, ImageFormat2 format, int quality)
    {
        NativeBridge.mje(target, null, IntPtr.Zero, source, null, IntPtr.Zero, format, quality);
    }

    public static void MergeDocuments(NativeSurface2 target, NativeSurface2 source, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect)
    {
        MergeDocuments(target, source, format, quality, sourceRect, targetRect, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    public static unsafe void MergeDocuments(NativeSurface2 target, NativeSurface2 source, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect, Color4Bytes[] targetColors, Color4Bytes[] sourceColors)
    {
        NativeBridge.mje(target, targetColors, (IntPtr)(&targetRect), source, sourceColors, (IntPtr)(&sourceRect), format, quality);
    }

    public HandleRange Measure(BufferFlags flags)
    {
        NativeSize size;
        Measure(out size, IntPtr.Zero, flags);
        return new HandleRange(size.vps, size.vpr);
    }

    public unsafe HandleRange Measure(NativeRect2 rect, BufferFlags flags)
    {
        NativeSize size;
        Measure(out size, (IntPtr)(&rect), flags);
        return new HandleRange(size.vps, size.vpr);
    }

    /// <summary>
    /// The view length is size.vpr multiplied by LastSlot, computed as an int multiplication before
    /// the cast to long, so it can overflow before widening. Flag bit 16 clears the last view
    /// argument.
    /// </summary>
    public HandleRange Measure(BufferFlags flags, out BufferView view)
    {
        NativeSize size;
        Measure(out size, IntPtr.Zero, flags);
        view = new BufferView(
                    size.vps, 
                    (long)(size.vpr * GetHandle().LastSlot), 
                    true, 
                    (flags & (BufferFlags)16) == 0);

        return new HandleRange(size.vps, size.vpr);
    }

    public unsafe HandleRange Measure(NativeRect2 rect, BufferFlags flags, out BufferView view)
    {
        NativeSize size;
        Measure(out size, (IntPtr)(&rect), flags);
        view = new BufferView(
                    size.vps, 
                    (long)(size.vpr * GetHandle().LastSlot), 
                    true, 
                    (flags & (BufferFlags)16) == 0);

        return new HandleRange(size.vps, size.vpr);
    }

    public static void RenderResource(NativeSurface2 surface, string name, MethodDescriptor method)
    {
        NativeBridge.mhx(
               name, 
               method, 
               surface, 
               null, 
               IntPtr.Zero);
    }

    public static void RenderResource(NativeSurface2 surface, string name, MethodDescriptor method, NativeRect2 rect)
    {
        RenderResource(surface: surface, name: name, method: method, rect: rect, colors: null);
    }

    public static unsafe void RenderResource(NativeSurface2 surface, string name, MethodDescriptor method, NativeRect2 rect, Color4Bytes[] colors)
    {
        NativeBridge.mhx(
               name, 
               method, 
               surface, 
               colors, 
               (IntPtr)(&rect));
    }

    public static BufferView LoadResource(NativeSurface2 surface, MethodDescriptor method)
    {
        SharpDX.Direct3D.Blob buffer;
        NativeBridge.mij(out buffer, method, surface, null, IntPtr.Zero);
        return new BufferView(buffer);
    }

    public static BufferView LoadResource(NativeSurface2 surface, MethodDescriptor method, NativeRect2 rect)
    {
        return LoadResource(surface: surface, method: method, rect: rect, colors: null);
    }

    public static unsafe BufferView LoadResource(NativeSurface2 surface, MethodDescriptor method, NativeRect2 rect, Color4Bytes[] colors)
    {
        SharpDX.Direct3D.Blob buffer;
        NativeBridge.mij(
               out buffer, 
               method, 
               surface, 
               colors, 
               (IntPtr)(&rect));
        return new BufferView(buffer);
    }
}


internal sealed class LabelInfo
{
    private NodeKey? _severity;
    private readonly string _caption;
    private readonly string _description;
    private readonly string _note;

    #region Constructors and Destructors

    public LabelInfo(NodeKey? severity, string caption, string description, string note)
    {
        SetSeverity(severity: severity);
        _caption = caption;
        _description = description;
        _note = note;
    }

    #endregion

    #region Property Methods

    public NodeKey? GetSeverity()
    {
        return _severity;
    }

    public void SetSeverity(NodeKey? severity)
    {
        _severity = severity;
    }

    [DisplayAttribute]
    public string Caption => _caption;

    [DisplayAttribute]
    public string Description => _description;

    [DisplayAttribute]
    public string Note => _note;

    #endregion

    #region Methods

    /// <summary>
    /// Each part is added only when its value is non-null, and a separator is placed between parts.
    /// </summary>
    public override string ToString()
    {
        var text = string.Empty;
        if (GetSeverity().HasValue)
        {
            text += string.Format(ResourceStrings.GetString(984740771), GetSeverity());
        }

        text = AppendPart(value: Caption, label: ResourceStrings.GetString(984740940), text: text);
        text = AppendPart(value: Description, label: ResourceStrings.GetString(984740985), text: text);
        text = AppendPart(value: Note, label: ResourceStrings.GetString(984740964), text: text);
        return text;
    }

    #endregion

    internal static string AppendPart(string value, string label, string text)
    {
        if (value == null)
        {
            return text;
        }

        // No separator goes before the first part.
        if (text.Length > 0)
        {
            text += ResourceStrings.GetString(984740881);
        }

        text = text + label + ResourceStrings.GetString(984740873) + value + ResourceStrings.GetString(984722594);
        return text;
    }
}


internal static class TextJoiner
{
    private static readonly HashSet<string> _gapLabels = new HashSet<string> {ResourceStrings.GetString(984733434), ResourceStrings.GetString(984733426), ResourceStrings.GetString(984733418)};

    public static string Join(ReportElement report, bool preserveLineBreaks)
    {
        var element = report;
        var options = new JoinOptions();
        options.SetPreserveLineBreaks(preserveLineBreaks);
        return Join(report: element, options: options);
    }

    /// <summary>
    /// Joins element labels from the report into text. Empty labels are skipped, one space is
    /// emitted for each run of space labels, and line breaks are inserted when the vertical
    /// position changes.
    /// </summary>
    public static string Join(ReportElement report, JoinOptions options)
    {
        // A null options value falls back to defaults, with both flags false.
        if (options == null)
        {
            options = new JoinOptions();
        }

        var builder = new StringBuilder();
        ShapeElement current;
        ShapeElement previous = null;
        var spaceAdded = false;
        for (var index = 0; index < report.GetElements().Count; index++)
        {
            current = report.GetElements()[index];
            if (string.IsNullOrEmpty(current.GetLabel()))
            {
                continue;
            }

            // Labels in the gap set are replaced with a space element that keeps the same
            // geometry, so they are handled by the space logic below.
            if (options.GetUseSpaceGaps() && _gapLabels.Contains(current.GetLabel()))
            {
                current = new ShapeElement(
                            ResourceStrings.GetString(984740881), 
                            current.GetBrush(), 
                            current.GetStartPoint(),
                            current.GetEndPoint(), 
                            current.GetWeight(), 
                            current.GetScale(), 
                            current.GetFont(), 
                            current.GetKind(), 
                            current.GetStrokeFill(),
                            current.GetSecondaryFill(), 
                            current.GetAngle(), 
                            current.GetLayer(),
                            null);
            }

            // Only the first space in a run is written; spaceAdded suppresses the spaces that
            // follow it until a non-space label resets the flag.
            if (current.GetLabel() == ResourceStrings.GetString(984740881) && !spaceAdded)
            {
                // A space that falls at a line break is dropped, because the line break itself
                // separates the words.
                if (previous == null || !IsLineBreak(
                                             first: previous, 
                                             second: current, 
                                             report: report, 
                                             isParagraph: out _))
                {
                    builder.Append(value: ' ');
                    previous = current;
                    spaceAdded = true;
                }
            }
            else
            {
                spaceAdded = false;
                if (previous != null && current.GetLabel() != ResourceStrings.GetString(984740881))
                {
                    // The comparison uses the nearest earlier non-whitespace element rather than
                    // previous, so a space element does not hide a change of line.
                    if (IsLineBreak(
                             first: FindPreviousVisible(report: report, index: index), 
                             second: current, 
                             report: report, 
                             isParagraph: out var isParagraph))
                    {
                        // A trailing space written just before the break is removed, so no line
                        // ends with a space.
                        if (previous.GetLabel() == ResourceStrings.GetString(984740881))
                        {
                            builder.Remove(
                                     startIndex: builder.Length - 1, 
                                     length: 1);
                        }

                        builder.AppendLine();
                        // The non-short-circuit & evaluates both operands; the extra blank line
                        // appears only when both are true.
                        if (options.GetPreserveLineBreaks() & isParagraph)
                        {
                            builder.AppendLine();
                        }

                        spaceAdded = true;
                    }
                    else if (previous.GetLabel() != ResourceStrings.GetString(984740881))
                    {
                        Point2D2 point;
                        point = current.GetStartPoint();
                        var startX = point.aaqg();
                        point = previous.GetEndPoint();
                        // On the same line, a space is inserted when the horizontal gap between
                        // the end of previous and the start of current passes the HitTest check
                        // against previous.
                        if (HitTest.IsAbove(startX - point.aaqg(), previous))
                        {
                            builder.Append(value: ' ');
                            spaceAdded = true;
                        }
                    }
                }

                builder.Append(value: current.GetLabel());
                previous = current;
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Returns null when nothing before index has visible text; IsLineBreak then returns false.
    /// </summary>
    private static ShapeElement FindPreviousVisible(ReportElement report, int index)
    {
        for (var position = index - 1; position >= 0; position--)
        {
            var element = report.GetElements()[position];
            if (!string.IsNullOrWhiteSpace(value: element.GetLabel()))
            {
                return element;
            }
        }

        return null;
    }

    /// <summary>
    /// Two elements count as being on different lines when their vertical start positions differ by
    /// more than 0.9 times the smaller rounded GetAngle value. A gap above 1.7 times that value,
    /// with the first element higher on the Y axis than the second, also marks a paragraph.
    /// Example: sizes 10 and 12 give size 10; a distance of 12 is a line break only, and a distance
    /// of 20 with the first Y greater is a paragraph.
    /// </summary>
    private static bool IsLineBreak(ShapeElement first, ShapeElement second, ReportElement report, out bool isParagraph)
    {
        isParagraph = false;
        // Without an earlier visible element no line break can be detected.
        if (first == null)
        {
            return false;
        }

        var firstSize = (int)Math.Round(value: first.GetAngle());
        var secondSize = (int)Math.Round(value: second.GetAngle());
        int size = secondSize < firstSize ? secondSize : firstSize;
        var distance = Math.Abs(value: first.GetStartPoint().aaqh() - second.GetStartPoint().aaqh());
        if (distance > size * 1.7)
        {
            if (first.GetStartPoint().aaqh() > second.GetStartPoint().aaqh())
            {
                isParagraph = true;
            }
        }

        return distance > size * 0.9;
    }

    public sealed class JoinOptions
    {
        private bool _preserveLineBreaks;
        private bool _useSpaceGaps;

        #region Property Methods

        public bool GetPreserveLineBreaks()
        {
            return _preserveLineBreaks;
        }

        public void SetPreserveLineBreaks(bool value)
        {
            _preserveLineBreaks = value;
        }

        public bool GetUseSpaceGaps()
        {
            return _useSpaceGaps;
        }

        public void SetUseSpaceGaps(bool value)
        {
            _useSpaceGaps = value;
        }

        #endregion
    }
}


internal sealed class EntityFilter
{
    private readonly IReadOnlyDictionary<NodeKey, DescriptorBase> _entries;
    private readonly ValueDictionary _document;
    private readonly Transform _context;
    private readonly bool _filtered;
    private readonly IReadOnlyList<DescriptorBase> _items;

    #region Constructors and Destructors

    internal EntityFilter(ValueDictionary document, Transform context, bool filtered, IReadOnlyDictionary<NodeKey, DescriptorBase> entries)
    {
        _document = document ?? throw new ArgumentNullException(paramName: ResourceStrings.GetString(984740051));
        _context = context;
        _filtered = filtered;
        _entries = entries ?? throw new ArgumentNullException(
                                                    paramName: ResourceStrings.GetString(984740036));

        // Takes a snapshot of the values when the filter is constructed, so later changes to the
        // dictionary do not appear in GetItems.
        _items = entries.Values.ToList();
    }

    #endregion

    #region Property Methods

    [PreserveAttribute]
    public ValueDictionary Document => _document;

    #endregion

    #region Methods

    public Transform GetContext()
    {
        return _context;
    }

    public bool IsFiltered()
    {
        return _filtered;
    }

    public IReadOnlyList<DescriptorBase> GetItems()
    {
        return _items;
    }

    /// <summary>
    /// Indexes are 1-based, so zero or negative values throw. An item is yielded when its own first
    /// index matches, or when it is a Container with a child whose first index matches; each item
    /// is yielded at most once.
    /// </summary>
    public IEnumerable<DescriptorBase> FindByIndex(int index)
    {
        if (index <= 0)
        {
            throw new ArgumentOutOfRangeException(
                paramName: ResourceStrings.GetString(984739856), 
                message: string.Format(ResourceStrings.GetString(984739843), index));
        }

        foreach (var item in GetItems())
        {
            if (item.GetFirstIndex() == index)
            {
                yield return item;
            }
            else if (item is Container container && container.glv().Any(predicate: child => child.GetFirstIndex() == index))
            {
                yield return item;
            }
        }
    }

    public override string ToString()
    {
        return Document.ToString();
    }

    #endregion
}


internal sealed class PathBuilder
{
    private double? _tolerance;
    private readonly Dictionary<int, double> _parameters = new Dictionary<int, double>();
    private readonly BufferQueue _pathCommands = new BufferQueue();
    private readonly List<ContentElement> _segments = new List<ContentElement>();
    private Point2D2 _currentPoint = new Point2D2(0, 0);

    #region Property Methods

    public BufferQueue GetPathCommands()
    {
        return _pathCommands;
    }

    public List<ContentElement> GetSegments()
    {
        return _segments;
    }

    public Point2D2 GetCurrentPoint()
    {
        return _currentPoint;
    }

    public void SetCurrentPoint(Point2D2 point)
    {
        _currentPoint = point;
    }

    public double? GetTolerance()
    {
        return _tolerance;
    }

    public void SetTolerance(double? tolerance)
    {
        _tolerance = tolerance;
    }

    #endregion

    #region Methods

    public void AddRelativeLineX(double dx)
    {
        AddRelativeLine(dx: dx, dy: 0);
    }

    public void AddRelativeLineY(double dy)
    {
        AddRelativeLine(dx: 0, dy: dy);
    }

    /// <summary>
    /// Starts a new segment at the point reached by applying the offset, and that point becomes the
    /// current point.
    /// </summary>
    public void AddRelativeSegment(double dx, double dy)
    {
        StartSegment();
        var point = new Point2D2(
                        GetCurrentPoint().aaqg() + dx, 
                        GetCurrentPoint().aaqh() + dy);

        GetSegments()[GetSegments().Count - 1].xns(
                                     point.aaqg(), 
                                     point.aaqh());

        SetCurrentPoint(point: point);
    }

    public void AddHorizontalLine(double dx)
    {
        StartSegment();
        GetSegments()[GetSegments().Count - 1].xns(
                                     GetCurrentPoint().aaqg() + dx, 
                                     GetCurrentPoint().aaqh());

        SetCurrentPoint(point: GetCurrentPoint().aaqi(dx));
    }

    public void AddVerticalLine(double dy)
    {
        StartSegment();
        GetSegments()[GetSegments().Count - 1].xns(
                                     GetCurrentPoint().aaqg(), 
                                     GetCurrentPoint().aaqh() + dy);

        SetCurrentPoint(point: GetCurrentPoint().aaqj(dy));
    }

    /// <summary>
    /// Each control offset is relative to the previous control point rather than to the start.
    /// Example: starting at (0,0) with offsets (1,0), (1,0) and (1,0), the curve ends at (3,0).
    /// Like AddRelativeLine, this needs an existing segment.
    /// </summary>
    public void AddRelativeCurve(double dx1, double dy1, double dx2, double dy2, double dx3, double dy3)
    {
        double x1 = GetCurrentPoint().aaqg() + dx1;
        double y1 = GetCurrentPoint().aaqh() + dy1;
        var x2 = x1 + dx2;
        var y2 = y1 + dy2;
        var x3 = x2 + dx3;
        var y3 = y2 + dy3;
        GetSegments()[GetSegments().Count - 1].xnv(
                                     x1, 
                                     y1, 
                                     x2, 
                                     y2, 
                                     x3, 
                                     y3);

        SetCurrentPoint(point: new Point2D2(x3, y3));
    }

    /// <summary>
    /// Requires at least one segment already started; with an empty list the index -1 throws.
    /// </summary>
    public void AddRelativeLine(double dx, double dy)
    {
        var point = new Point2D2(
                        GetCurrentPoint().aaqg() + dx, 
                        GetCurrentPoint().aaqh() + dy);

        GetSegments()[GetSegments().Count - 1].xnt(
                                     point.aaqg(), 
                                     point.aaqh());

        SetCurrentPoint(point: point);
    }

    public void AddPoints(IReadOnlyList<(double X, double Y)> points)
    {
    }

    public void AddPointPairs(IReadOnlyList<(double X, double Y)> points)
    {
    }

    public void SetParameter(double value, int key)
    {
        _parameters[key: key] = value;
    }

    /// <summary>
    /// Closes the last open segment, if there is one, before adding a new one, so only the newest
    /// segment is ever open.
    /// </summary>
    private void StartSegment()
    {
        if (GetSegments().Count > 0)
        {
            GetSegments()[GetSegments().Count - 1].xnw();
        }

        GetSegments().Add(item: new ContentElement());
    }

    /// <summary>
    /// Removes the value once it is read; a key that is missing or already taken throws
    /// KeyNotFoundException.
    /// </summary>
    public double TakeParameter(int key)
    {
        var value = _parameters[key: key];
        _parameters.Remove(key: key);
        return value;
    }

    /// <summary>
    /// Thresholds: fewer than 1240 gives 107, fewer than 33900 gives 1131, anything else gives
    /// 32768. Example: a count of 5000 gives 1131.
    /// </summary>
    public static int GetCurveSteps(int count) => count < 1240
        ? 107
        : count < 33900
            ? 1131
            : 32768;

    #endregion
}


internal sealed class PushButtonItem : DescriptorBase
{
    private readonly CommandTarget _command;

    #region Constructors and Destructors

    public PushButtonItem(
        ValueDictionary document, 
        string name, 
        CommandTarget command, 
        LabelInfo label, 
        int? index, 
        PdfRectangle? bounds) : base(document,
                       name,
                       (uint)command,
                       FormFieldKind.PushButton,
                       label,
                       index,
                       bounds) =>
                                    _command = command;

    #endregion

    #region Methods

    public CommandTarget GetCommand()
    {
        return _command;
    }

    #endregion
}


[Guid("0c733a30-2a1c-11ce-ade5-00aa0044773d")]
internal class NativeHandle : NativeObjectBase, IEventSink, IComCallback, IDisposable
{
    #region Constructors and Destructors

    public NativeHandle(IntPtr handle) : base(handle)
    {
    }

    #endregion

    #region Explicit Operators

    public static explicit operator NativeHandle(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new NativeHandle(handle);
        }

        return null;
    }

    #endregion
}


[Guid("dfdba067-0b8d-4865-875b-d7b4516cc164")]
internal partial class ComObjectHandle : ComHandleBase
{
    #region Constructors and Destructors

    public ComObjectHandle(IntPtr handle) : base(handle)
    {
    }

    public ComObjectHandle(Session session, Key2 key) : base(IntPtr.Zero)
    {
        session.ajbm(
               key, 
               null, 
               this);
    }

    public ComObjectHandle(Session session, Key2 key, ValueUnion3 value) : base(IntPtr.Zero)
    {
        session.ajbm(
               key, 
               value, 
               this);
    }

    #endregion

    #region Explicit Operators

    public static explicit operator ComObjectHandle(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComObjectHandle(handle);
        }

        return null;
    }

    #endregion

    #region Property Methods

    public ValueUnion3 GetValue()
    {
        ValueUnion3 value;
        aalb(out value);
        return value;
    }

    #endregion
}


[Guid("6fbd02fb-209f-46c4-b059-2ed15586a6ac")]
internal sealed partial class OptionsHandle : NativeBuffer3
{
    #region Constructors and Destructors

    public OptionsHandle(ContextHandle context, PipelineState state) : base(IntPtr.Zero)
    {
        context.xtv(
              ref state, 
              this);
    }

    public OptionsHandle(IntPtr handle) : base(handle)
    {
    }

    #endregion

    #region Explicit Operators

    public static explicit operator OptionsHandle(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new OptionsHandle(handle);
        }

        return null;
    }

    #endregion

    #region Property Methods

    public PipelineState GetOptions()
    {
        PipelineState state;
        aald(out state);
        return state;
    }

    #endregion
}


/// <summary>
/// Tracks key state for WinForms Keys codes 0-255 plus three extra slots (256 Control, 257 Shift,
/// 258 Alt) for modifiers, so both arrays hold 259 entries; _previous keeps the value each slot had
/// before its last change.
/// </summary>
internal sealed class KeyboardState
{
    public int Tag;
    private bool[] _current;
    private bool[] _previous;

    #region Constructors and Destructors

    public KeyboardState()
    {
        _current = new bool[259];
        _previous = new bool[259];
    }

    #endregion

    #region Methods

    public bool IsDown(Keys key)
    {
        if (IsOutOfRange(key: key))
        {
            return false;
        }

        // Keys.None is value 0, inside the range, and always counts as down.
        if (key == Keys.None)
        {
            return true;
        }

        return _current[(int)key];
    }

    public void PressKey(Keys key, Keys modifiers)
    {
        if (IsOutOfRange(key: key))
        {
            return;
        }

        // A key that is already down with all requested modifiers already down is a repeat, so it
        // is ignored and _previous is left as it was.
        if (_current[(int)key] && AreModifiersDown(modifiers: modifiers))
        {
            return;
        }

        // Copy the old state before overwriting so _previous reflects the value just before this
        // press.
        _previous[(int)key] = _current[(int)key];
        _current[(int)key] = true;
        // Only modifiers present in the mask are set down; modifiers absent from the mask keep
        // their current state.
        SetModifiers(
             modifiers: modifiers, 
             down: true);
    }

    private void SetModifiers(Keys modifiers, bool down)
    {
        if (down)
        {
            SetModifierIfPresent(
                 modifiers: modifiers, 
                 modifier: Keys.Alt);

            SetModifierIfPresent(
                 modifiers: modifiers, 
                 modifier: Keys.Shift);

            SetModifierIfPresent(
                 modifiers: modifiers, 
                 modifier: Keys.Control);
        }
        else
        {
            SetModifierState(
                 modifier: Keys.Alt, 
                 down: false);

            SetModifierState(
                 modifier: Keys.Shift, 
                 down: false);

            SetModifierState(
                 modifier: Keys.Control, 
                 down: false);
        }
    }

    private void SetModifierIfPresent(Keys modifiers, Keys modifier)
    {
        if ((modifiers & modifier) == modifier)
        {
            SetModifierState(
                 modifier: modifier, 
                 down: true);
        }
    }

    private void SetModifierState(Keys modifier, bool down)
    {
        var slot = GetModifierSlot(modifier: modifier);
        _previous[slot] = _current[slot];
        _current[slot] = down;
    }

    /// <summary>
    /// A modifier not requested by the mask counts as satisfied, so an empty mask returns true;
    /// this is why IsDown(modifierKeys.None) checks each modifier on its own.
    /// </summary>
    private bool AreModifiersDown(Keys modifiers)
    {
        if (!IsModifierSatisfied(modifiers: modifiers, modifier: Keys.Control))
        {
            return false;
        }

        if (!IsModifierSatisfied(modifiers: modifiers, modifier: Keys.Shift))
        {
            return false;
        }

        if (!IsModifierSatisfied(modifiers: modifiers, modifier: Keys.Alt))
        {
            return false;
        }

        return true;
    }

    private bool IsModifierSatisfied(Keys modifiers, Keys modifier)
    {
        // True when the modifier is not part of the mask, or when its slot is currently down.
        return (modifiers & modifier) != modifier || _current[GetModifierSlot(modifier: modifier)];
    }

    public void ReleaseKey(Keys key, Keys modifiers)
    {
        if (IsOutOfRange(key: key))
        {
            return;
        }

        // Returns early only when the key is up and the requested modifiers are not all down;
        // otherwise the key is cleared.
        if (!_current[(int)key] && !AreModifiersDown(modifiers: modifiers))
        {
            return;
        }

        _previous[(int)key] = _current[(int)key];
        _current[(int)key] = false;
        // Releasing clears all three modifier slots, whatever modifiers were passed.
        SetModifiers(
             modifiers: modifiers, 
             down: false);
    }

    private int GetModifierSlot(Keys modifier)
    {
        switch (modifier)
        {
        case Keys.Control: return 256;
        case Keys.Shift: return 257;
        case Keys.Alt: return 258;
        // -1 is returned for any non-modifier value; callers pass only Alt, Shift or Control, so
        // that index is never reached.
        default: return -1;
        }
    }

    private bool IsOutOfRange(Keys key)
    {
        // Values of 256 and above, including any Keys value carrying modifier bits, fall outside
        // the key slots and are rejected.
        if ((int)key < 0 || (int)key >= 256)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Out-of-range keys report false for both IsDown and IsUp.
    /// </summary>
    public bool IsUp(Keys key)
    {
        if (IsOutOfRange(key: key))
        {
            return false;
        }

        return !IsDown(key: key);
    }

    internal bool IsDown(modifierKeys modifiers)
    {
        return modifiers switch
        {
            modifierKeys.Alt => AreModifiersDown(modifiers: Keys.Alt), 
            modifierKeys.Shift => AreModifiersDown(modifiers: Keys.Shift), 
            modifierKeys.Ctrl => AreModifiersDown(modifiers: Keys.Control), 
            modifierKeys.CtrlAlt => AreModifiersDown(modifiers: Keys.Control | Keys.Alt), 
            modifierKeys.CtrlShift => AreModifiersDown(modifiers: Keys.Shift | Keys.Control), 
            modifierKeys.ShiftAlt => AreModifiersDown(modifiers: Keys.Shift | Keys.Alt), 
            modifierKeys.CtrlShiftAlt => AreModifiersDown(modifiers: Keys.Shift | Keys.Control | Keys.Alt), 
            modifierKeys.None => !AreModifiersDown(modifiers: Keys.Control) && !AreModifiersDown(modifiers: Keys.Shift) && !AreModifiersDown(modifiers: Keys.Alt), 
            _ => true,
        };
    }

    internal bool IsUp(modifierKeys modifiers)
    {
        return !IsDown(modifiers: modifiers);
    }

    /// <summary>
    /// Moves the current state into _previous and then clears every slot, including the modifier
    /// slots.
    /// </summary>
    internal void ResetPrevious()
    {
        for (var i = 0; i < _previous.Length; i++)
        {
            _previous[i] = _current[i];
            _current[i] = false;
        }
    }

    #endregion
}


internal static class SymbolCache
{
    private static readonly Dictionary<string, Symbol> _symbols = new Dictionary<string, Symbol>(
                                                                                    comparer: StringComparer.OrdinalIgnoreCase);

    private static readonly object _sync = new object();
    private static readonly AssemblyMarker _loader = new AssemblyMarker();

    /// <summary>
    /// Lookups ignore case and run under one lock. A hit from the loader is cached; a miss is not
    /// cached, so the loader is asked again next time.
    /// </summary>
    public static bool TryGetSymbol(string name, out Symbol symbol)
    {
        symbol = null;
        lock (_sync)
        {
            if (_symbols.TryGetValue(
                                 key: name, 
                                 value: out symbol))
            {
                return true;
            }

            if (_loader.kfi(
                         name, 
                         out symbol))
            {
                _symbols[name] = symbol;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Goes to the loader directly and bypasses the name cache.
    /// </summary>
    public static Symbol GetSymbol(ByteReader reader)
    {
        if (reader == null)
        {
            throw new ArgumentNullException(paramName: ResourceStrings.GetString(984648096));
        }

        return _loader.kfh(reader);
    }
}
