/// <summary>
/// Hardware identifier categories; PartialFlag lies outside TypeMask, so masking a value with
/// TypeMask strips the flag and keeps the category.
/// </summary>
internal enum HardwareCategory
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
    TypeMask = 0x0FFFFFFF,
    PartialFlag = 0x40000000,
}
