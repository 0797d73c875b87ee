/*
 * Bit flags for OS editions: low bits for role and form, bits 0x00030000 for bitness, and higher
 * bits for Home and Professional.
 */
using System;

namespace ZaltaVex.Licensing.v5;

/// <summary>
/// An enumerator identifying operating systems.
/// </summary>
[Flags]
internal enum OSEditions
{
    NotSet = 0,
    Workstation = 0x0001,
    Server = 0x0002,
    TabletPC = 0x0004,
    MediaCenter = 0x0008,
    DomainController = 0x0010,
    ThirtyTwoBit = 0x00020000,
    SixtyFourBit = 0x00010000,
    Home = 0x00100000,
    Professional = 0x00200000
}
