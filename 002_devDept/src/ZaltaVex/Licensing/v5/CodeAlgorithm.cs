/*
 * Code algorithm kinds; apart from NotSet, values run from 5 to 9.
 */
namespace ZaltaVex.Licensing.v5 {
    internal enum CodeAlgorithm
    {
        NotSet = 0,
        SerialNumber = 5,
        ActivationCode = 6,
        Simple = 7,
        Basic = 8,
        Advanced = 9
    }
}
