/// <summary>
/// Declares the program's enumerations: server and service kinds as combinable bit flags; pick,
/// network, machine and tool kinds; access modes; DWG error codes; licence operations; hardware
/// identifier kinds; and counter and trial modes.
/// </summary>
[System.Flags]
internal enum ServerTypes
{
    NotSet = 0,
    NotService = 1,
    WebServer = 2,
    XmlWebService = 4,
    NTService = 8,
    /// <summary>
    /// WindowsService has the same value 8 as NTService, so the two compare equal and ToString may
    /// print either name.
    /// </summary>
    WindowsService = 8,
    Custom = 16,
    /// <summary>
    /// These are composite masks: 6 is WebServer 2 | XmlWebService 4, and 14 adds NTService 8, so
    /// neither includes NotService or Custom.
    /// </summary>
    WebServerOrXmlService = 6,
    AnyServerOrService = 14,
}

internal enum PickKind
{
    NONE = 0,
    VERTEX = 1,
    VERTEX_CYL = 2,
    EDGE = 3,
    EDGE_HORIZ = 4,
    EDGE_SHAFT = 5,
    EDGE_HORIZ_CYL = 6,
    EDGE_HORIZ_TOR = 7,
    EDGE_BALL = 8,
    EDGE_POS = 9,
    EDGE_NEG = 10,
    EDGE_CYL = 11,
    EDGE_CONE = 12,
    EDGE_CONE_BASE = 13,
    FACET = 14,
    FACET_TIP = 15,
    FACET_CYL = 16,
    ERROR = 17,
}

internal enum NetworkKind
{
    Unknown = 0,
    Error = 1,
    Physical = 2,
    Virtual = 3,
    HyperVirtual = 4,
}

internal enum AccessMode
{
    NotSet = 0,
    User = 1,
    Shared = 2,
    /// <summary>
    /// SharedOrUser is User 1 | Shared 2, even though this enum has no Flags attribute.
    /// </summary>
    SharedOrUser = 3,
}

internal enum ToolType
{
    ball = 0,
    bull = 1,
    flat = 2,
    drill = 3,
    generic = 4,
}

internal enum DwgErrorCode
{
    /// <summary>
    /// Apart from DWG_NOERR, every value is a distinct power of two, so several codes can be OR-ed
    /// into one int and tested bit by bit.
    /// </summary>
    DWG_NOERR = 0,
    DWG_ERR_WRONGCRC = 1,
    DWG_ERR_NOTYETSUPPORTED = 2,
    DWG_ERR_UNHANDLEDCLASS = 4,
    DWG_ERR_INVALIDTYPE = 8,
    DWG_ERR_INVALIDHANDLE = 16,
    DWG_ERR_INVALIDEED = 32,
    DWG_ERR_VALUEOUTOFBOUNDS = 64,
    DWG_ERR_CLASSESNOTFOUND = 128,
    DWG_ERR_SECTIONNOTFOUND = 256,
    DWG_ERR_PAGENOTFOUND = 512,
    DWG_ERR_INTERNALERROR = 1024,
    DWG_ERR_INVALIDDWG = 2048,
    DWG_ERR_IOERROR = 4096,
    DWG_ERR_OUTOFMEM = 8192,
}

internal enum LicenseOperation : byte
{
    Deactivation = 0,
    Activation = 1,
    Check = 2,
}

internal enum HardwareIdentifierKind
{
    NotSet = 0,
    Cpu = 1,
    Memory = 2,
    MACAddress = 3,
    SystemDrive = 4,
    CDRom = 5,
    VideoCard = 6,
    Scsi = 7,
    Ide = 8,
    Motherboard = 9,
    Custom1 = 100,
    Custom2 = 101,
    Custom3 = 102,
    Custom4 = 103,
    /// <summary>
    /// TypeMask 0x0FFFFFFF keeps the low 28 bits and PartialFlag is bit 30, so (Cpu | PartialFlag)
    /// &amp; TypeMask gives back Cpu, which is 1.
    /// </summary>
    TypeMask = 268435455,
    PartialFlag = 1073741824,
}

internal enum CounterMode
{
    AtATime = 0,
    Cumulative = 1,
}

internal enum TrialMode
{
    AtATime = 0,
    Cumulative = 1,
    FromFirstUse = 2,
    SpecificDate = 3,
}

internal enum MachineKind
{
    Any = 0,
    Desktop = 1,
    Laptop = 2,
    Physical = 3,
    Virtual = 4,
}
