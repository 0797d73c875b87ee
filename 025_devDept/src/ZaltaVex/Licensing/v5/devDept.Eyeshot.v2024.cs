/*
 * Declares licensing enumerations: code algorithms, error severities, OS edition bit flags, a
 * three-state boolean and validation outcomes.
 */
namespace ZaltaVex.Licensing.v5
{

    internal enum CodeAlgorithm
    {
        NotSet = 0,
        SerialNumber = 5,
        ActivationCode = 6,
        Simple = 7,
        Basic = 8,
        Advanced = 9,
    }

    [System.Serializable]
    internal enum ErrorSeverity
    {
        NotSet = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        Derived = (-1),
    }

    [System.Flags()]
    internal enum OSEditions
    {
        NotSet = 0,
        Workstation = 1,
        Server = 2,
        TabletPC = 4,
        MediaCenter = 8,
        DomainController = 16,
        /// <summary>
        /// ThirtyTwoBit is bit 17 (0x20000) and SixtyFourBit is bit 16 (0x10000), so each can be
        /// tested alongside the edition bits.
        /// </summary>
        ThirtyTwoBit = 131072,
        SixtyFourBit = 65536,
        Home = 1048576,
        Professional = 2097152,
    }

    internal enum TriBoolValue
    {
        Default = 2,
        Yes = 1,
        No = 0,
    }

    internal enum ValidationResult
    {
        Invalid = 0,
        Canceled = 1,
        Retry = 2,
        Valid = 4,
    }
}
