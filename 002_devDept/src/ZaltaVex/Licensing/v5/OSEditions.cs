/*
 * Combinable OS edition flags, where NotSet is zero.
 */
namespace ZaltaVex.Licensing.v5 {
    using System;
    
    
    [Flags()]
    internal enum OSEditions
    {
        NotSet = 0,

        Workstation = 1,

        Server = 2,

        TabletPC = 4,

        MediaCenter = 8,

        DomainController = 16,

        /// <summary>
        /// ThirtyTwoBit is bit 17 and SixtyFourBit is bit 16, so Server | SixtyFourBit is 65538.
        /// </summary>
        ThirtyTwoBit = 131072,

        SixtyFourBit = 65536,

        Home = 1048576,

        Professional = 2097152,
    }
}
