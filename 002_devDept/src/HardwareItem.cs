/*
 * Hardware component kinds, with custom kinds from 100, plus a mask and a flag.
 */
#pragma warning disable 114
#pragma warning disable 108

internal enum HardwareItem {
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
    /// TypeMask keeps the low 28 bits, so ANDing a value with it clears PartialFlag, which is bit
    /// 30.
    /// </summary>
    TypeMask = 268435455,
    PartialFlag = 1073741824
}
