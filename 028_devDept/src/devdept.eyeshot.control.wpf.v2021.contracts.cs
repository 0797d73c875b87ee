/*
 * Declares internal contracts shared across the assembly. They cover block, buffer and stream
 * ciphers, byte storage, model and entity access, drawing, license options and logging, plus
 * delegates, enums and plain structs. None of the declarations has a body: implementers supply the
 * behaviour, and callers depend only on these signatures. Every enum member is given an explicit
 * number, so those numbers, not declaration order, decide comparisons and any stored form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using ZaltaVex.Licensing.v5;

internal interface ICipherTransform
{
    string GetAlgorithmName();
    /// <summary>
    /// Initialize takes a direction flag and CipherParameters. TransformBlock writes into a
    /// caller-supplied output array at a given offset and returns an int, so the caller owns the
    /// buffers.
    /// </summary>
    void Initialize(bool forEncryption, CipherParameters parameters);
    int GetBlockSize();
    bool IsReusable();
    int TransformBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
    void ResetState();
}

internal interface IKeyedTransform
{
    int GetInputBlockSize();
    int GetOutputBlockSize();
    /// <summary>
    /// Unlike ICipherTransform, this takes an explicit length and a RandomNumberGenerator, and it
    /// reports input and output block sizes separately, so the two can differ.
    /// </summary>
    int TransformWithRandom(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, RandomNumberGenerator random);
}

internal interface IBufferTransform
{
    void Flush();
    string GetDescription();
    int ProcessBytes(byte[] output, int offset);
    int Finish(byte[] output);
}

internal interface IDataSource
{
    int GetLength();
    byte[] GetData();
    long GetPosition();
}

internal interface IBufferCodec
{
    string GetName();
    /// <summary>
    /// Most operations come in two forms: one returns a new array, the other writes into a caller's
    /// array at an offset and returns an int. GetEncryptedSize and GetDecryptedSize map a length to
    /// an int that callers can use to size such buffers.
    /// </summary>
    void Configure(bool forEncryption, CipherParameters parameters);
    int GetKeySize();
    int GetEncryptedSize(int length);
    int GetDecryptedSize(int length);
    byte[] EncryptBlock(byte[] input);
    byte[] EncryptRange(byte[] input, int offset, int length);
    int EncryptInto(byte[] input, byte[] output, int outputOffset);
    int EncryptIntoOffset(byte[] input, int offset, int length, byte[] output, int outputOffset);
    byte[] CreateIV();
    byte[] DecryptBlock(byte[] input);
    byte[] DecryptRange(byte[] input, int offset, int length);
    /// <summary>
    /// Unlike the other Decrypt members, DecryptInto takes no input array.
    /// </summary>
    int DecryptInto(byte[] output, int outputOffset);
    int DecryptIntoBuffer(byte[] input, byte[] output, int outputOffset);
    int DecryptIntoOffset(byte[] input, int offset, int length, byte[] output, int outputOffset);
    void ResetCipher();
}

internal interface IByteStream : IDisposable
{
    int GetLength();
    /// <summary>
    /// Reads return the byte through an out parameter and writes take it by ref; neither reports a
    /// status. Because the type is IDisposable, holders of a stream, including one returned by
    /// Clone, have to dispose it.
    /// </summary>
    void TryReadAt(int index, out byte value);
    void WriteAt(int index, ref byte value);
    void Flush();
    IByteStream Clone();
}

/// <summary>
/// This and ItemEventHandler follow the (sender, args) pattern, so they can back standard .NET
/// events.
/// </summary>
internal delegate void SenderEventHandler(object sender, ChangedEventArgs e);

/// <summary>
/// After NotSet and NoSound, the values are distinct powers of two, but the enum carries no Flags
/// attribute.
/// </summary>
internal enum SoundType : int
{
    NotSet = 0,
    NoSound = 1,
    SystemAsterisk = 2,
    SystemExclamation = 4,
    SystemExit = 8,
    SystemHand = 16,
    SystemNotification = 32,
    SystemQuestion = 64,
    SystemStart = 128,
    SystemDefault = 256,
}

internal interface IInstanceFactory
{
    IGraphicsState Create(GraphicsOptions options);
}

internal interface IResourceLookup
{
    bool IsEnabled();
    string GetNameById(int id);
    string GetDescriptionById(int id);
    int GetIdForIndex(int index);
    int GetIndexByName(string name);
}

internal delegate void ItemEventHandler(object sender, CollectionChangeArgs e);

internal interface IModelAccessor
{
    Binding GetPrimaryCollection();
    Binding GetSecondaryCollection();
    Binding GetTertiaryCollection();
    ModelSettings GetSettings();
    Source GetOptions();
    FormatInfo GetStyle();
    LayerTable GetLayers();
    ParseOptions GetCamera();
    double GetScaleFactor(int index);
    double GetOffsetFactor(int index);
    Box GetItemAt(int index);
    Page GetHandleAt(int index);
    Page GetNodeAt(int index);
}

internal interface ISelectionModeHost
{
    devDept.Eyeshot.selectionFilterType SelectionMode
    {
        get;
        set;
    }
    void ResetSelectionMode();
}

internal interface IEntityProvider : IMeshBuilder
{
    IReadOnlyList<IByteEncoder> CreateEncoders(LinkRecord link, IPageWriter writer);
}

internal interface IEntityListProvider
{
    IReadOnlyList<IDocumentStore> GetEntitiesAt(int index, IByteStreamReader reader, ILogSink log);
}

internal interface IEntityTransform
{
    IKey Transform(IReadContext context, IKey key);
}

/// <summary>
/// Marked Flags, so values combine bitwise; for example, PaletteUsed | AlphaChannelUsed is 5. None
/// (0) means no bit is set.
/// </summary>
[Flags]
internal enum ColorTableFlags : byte
{
    None = 0,
    PaletteUsed = 1,
    ColorUsed = 2,
    AlphaChannelUsed = 4,
}

internal delegate void EntityCallback(TaskOutcome outcome);

/// <summary>
/// SharedOrUser equals User | Shared numerically (1 | 2 = 3), even though the enum is not marked
/// Flags.
/// </summary>
internal enum ShareMode : int
{
    NotSet = 0,
    User = 1,
    Shared = 2,
    SharedOrUser = 3,
}

internal interface IIndexedItemProvider : IVersionNumbers
{
    Row GetSectionAt(int index);
    IGridNode GetTableAt(int index);
}

internal interface ITagged
{
    string GetTag();
    void SetTag(string tag);
}

internal interface IDocumentInfo
{
    DateTime GetTimestamp();
    ActivitySource GetHeader();
    string GetTitle();
    string GetAuthor();
}

/// <summary>
/// Disposable. LoadBlock has a second overload that takes a parent Expression in addition to the
/// key.
/// </summary>
internal interface IDocumentWriter : IDisposable
{
    Stream GetStream();
    Expression LoadBlock(IKey key);
    Expression LoadBlock(IKey key, Expression parent);
    Expression GetCurrentBlock();
    void SetPrecision(decimal precision);
    void SwapBlocks(Expression first, Expression second);
}

internal interface IHierarchyBuilder
{
    IDocumentView BuildTree(ICollection<Row> rows);
}

internal interface ICountProvider
{
    int GetCount();
}

/// <summary>
/// The numbers skip 1 and 2. Custom is 0, so a default-initialised field reads as Custom.
/// </summary>
internal enum PaperSize : int
{
    Custom = 0,
    A0 = 3,
    A1 = 4,
    A2 = 5,
    A3 = 6,
    A4 = 7,
    A5 = 8,
    A6 = 9,
    A7 = 10,
    A8 = 11,
    A9 = 12,
    A10 = 13,
    Letter = 14,
    Legal = 15,
    Ledger = 16,
    Tabloid = 17,
    Executive = 18,
}

internal enum PaperVariant : int
{
    None = 0,
    A1B = 1,
    A1A = 2,
    A2B = 3,
    A2A = 4,
}

internal interface IFileSerializer : INameValidator
{
    IListHost ReadEntry(string path);
    void WriteEntry(IListHost host, string path);
    void WriteEntry(IListHost host, StreamWriter writer);
}

/// <summary>
/// Five ints with no behaviour; a default instance has all five set to zero.
/// </summary>
internal struct PackedValues
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Second;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Third;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Fourth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Fifth;
}

internal interface IEntityBuilder
{
    IDocumentView BuildTree(IListHost host, Change change);
    IDocumentView BuildTree(IListHost host, ReportOptions options, Change change);
}

/// <summary>
/// Unknown is 0, so an unassigned MemoryKind reads as Unknown.
/// </summary>
internal enum MemoryKind : int
{
    Unknown = 0,
    Error = 1,
    Physical = 2,
    Virtual = 3,
    HyperVirtual = 4,
}

/// <summary>
/// Matches ILicenseOptions.ValidateLicense with extra arguments, so a validator can be passed
/// where showing UI is optional.
/// </summary>
internal delegate ValidationResult DocumentValidationHandler(Document document, bool showUserInterface, object[] arguments);

internal interface IReferenceResolver
{
    ReferenceTarget ResolveReference(string reference);
}

internal interface IBoxValueReader
{
    Source GetOptions();
    bool TryGetBox(int index, out Box box);
    /// <summary>
    /// Each TryGet overload reports success through its bool return and puts the result in the out
    /// parameter. Some overloads also take a selector that maps an int to an optional int.
    /// </summary>
    bool TryGetBox(int index, Func<int, int?> selector, out Box box);
    bool TryGetValue(int index, Func<int, int?> selector, out double value);
    bool TryGetValue(int index, out double value);
    int GetCount();
}

internal interface IVectorProvider
{
    /// <summary>
    /// GetCoordinates returns three decimals together as a single value tuple.
    /// </summary>
    ColorSpaceKind GetBounds();
    (decimal, decimal, decimal) GetCoordinates();
}

/// <summary>
/// Extends ITagged, so every options object also carries a string tag through GetTag and SetTag.
/// Most settings come as a getter and setter pair, but GetVersion, GetRevision, GetMaxUsers'
/// neighbours IsActive and GetLicenseKey, and GetLicenseCount are read-only.
/// </summary>
internal interface ILicenseOptions : ITagged, ITokenSource
{
    bool IsActive();
    IPageContext GetLicenseKey();
    bool IsTrial();
    void SetTrial(bool value);
    bool IsOffline();
    void SetOffline(bool value);
    string GetProductName();
    void SetProductName(string value);
    CodeAlgorithm GetAlgorithm();
    void SetAlgorithm(CodeAlgorithm value);
    bool IsLocked();
    void SetLocked(bool value);
    bool IsExpired();
    void SetExpired(bool value);
    int GetMaxUsers();
    void SetMaxUsers(int value);
    int GetGracePeriod();
    void SetGracePeriod(int value);
    int GetVersion();
    int GetRevision();
    bool Validate(Document document, string key, int flags);
    bool ValidateKey(Document document, string key);
    /// <summary>
    /// ValidateLicense returns a ValidationResult directly. BeginValidation returns a
    /// ValidationRequest and takes an EventHandler parameter named completed.
    /// </summary>
    ValidationResult ValidateLicense(Document document, bool showUserInterface);
    ValidationRequest BeginValidation(Document document, bool showUserInterface, EventHandler completed);
    /// <summary>
    /// EditorBrowsableState.Advanced hides AttachHandler from IntelliSense unless advanced members
    /// are shown.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    void AttachHandler(ObservableStringDictionary values, int index);
    string GetLicenseCode(Document document);
    /// <summary>
    /// Returns three ints through out parameters instead of a result object.
    /// </summary>
    void GetLicenseDetails(Document document, out int first, out int second, out int third);
    int GetLicenseCount();
}

internal interface IStreamCipher
{
    void Process(Stream stream, StreamCipherMode mode, StreamPadding padding, byte[] key, byte[] iv);
}

internal interface IEntityRenderer
{
    void Render(IDocumentView view);
    void Render(IDocumentView view, int index);
}

internal struct VersionPair
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Major;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Minor;
}

/// <summary>
/// Drawing is split into calls that build path points (MoveTo, LineTo, DrawArc, DrawRect,
/// ClosePath) and calls that paint the path (Fill, Stroke, Clip). BeginBatch and EndBatch form a
/// pair. The interface itself enforces no call order.
/// </summary>
internal interface IEntityEditor
{
    IPaintState GetCanvas();
    Coordinate GetPenMode();
    void SetPenMode(Coordinate value);
    TransformMatrix GetTransform();
    int GetStateDepth();
    void BeginBatch();
    void EndBatch();
    void SetStyle(IByteStreamReader reader);
    void SetKeys(IReadOnlyList<IKey> keys);
    void SetBinding(Binding binding);
    void ClearPoints();
    /// <summary>
    /// Returns a nullable Coordinate, so callers must handle the case with no value.
    /// </summary>
    Coordinate? GetSelectedPen();
    void ResetView();
    void SetVisible(bool visible);
    void SetFill(ColorValue color, bool enabled);
    void SetStroke(ColorValue color, bool enabled);
    void MoveTo(double x, double y);
    /// <summary>
    /// DrawArc has a six-coordinate overload taking three x,y pairs and a four-coordinate overload
    /// taking two.
    /// </summary>
    void DrawArc(double x1, double y1, double x2, double y2, double x3, double y3);
    void DrawArc(double x1, double y1, double x2, double y2);
    void LineTo(double x, double y);
    void DrawRect(double x, double y, double width, double height);
    void ClosePath();
    void Fill();
    void DrawCurve(Binding start, Binding end, LinkRecord link);
    void Stroke();
    void DrawPoint(Binding point);
    void Clip();
    void SetProperties(IReadOnlyDictionary<Binding, IKey> properties);
    void SetBytes(IReadOnlyList<byte> bytes);
    void SetColor(ColorValue color);
    void SetWidth(decimal width);
    void SetFont(StrokeCapStyle style);
    void SetLineCap(LineCapStyle style);
    void DrawText(LineJoin join);
    void SetHeight(decimal height);
    void SetDepth(decimal depth);
    void ResetState();
    void SetOpacity(Binding binding, double opacity);
    void Rotate(double angle);
    void Scale(double factor);
    void SetTransformMatrix(PaintMode mode);
    void SetAngle(double angle);
    void SetMiterLimit(double limit);
    void SetDashPattern(double[] pattern);
    void SetLineWidth(double width);
}

internal interface ILogSink
{
    /// <summary>
    /// Error and debug messages can carry an Exception; LogInfo takes only a message.
    /// </summary>
    void LogError(string message);
    void LogError(string message, Exception exception);
    void LogInfo(string message);
    void LogDebug(string message);
    void LogDebug(string message, Exception exception);
}

/// <summary>
/// The values do not follow declaration order. WindowsCE (16) is listed after Windows2012 (129) but
/// is lower, and Unknown is 4096 while NotSet is 0.
/// </summary>
internal enum WindowsVersion : int
{
    NotSet = 0,
    Windows32s = 48,
    Windows9x = 64,
    WindowsNT = 65,
    Windows2000 = 80,
    WindowsXP = 81,
    Windows2003 = 82,
    WindowsVista = 96,
    Windows2008 = 97,
    Windows7 = 112,
    Windows8 = 128,
    Windows2012 = 129,
    WindowsCE = 16,
    Windows10 = 256,
    Windows2016 = 257,
    Unknown = 4096,
}
