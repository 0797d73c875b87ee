/*
 * Code algorithm identifiers; values start at 5, and no members exist for 1 through 4.
 */
namespace ZaltaVex.Licensing.v5;

internal enum CodeAlgorithm
{
    NotSet = 0,
    SerialNumber = 5,
    ActivationCode = 6,
    Simple = 7,
    Basic = 8,
    Advanced = 9,
}
