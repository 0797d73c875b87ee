using System;

namespace ZaltaVex.Licensing.v5
{
    /// <summary>
    /// An enumerator specifying the level of severity for a run-time error.
    /// </summary>
    [Serializable]
    internal enum ErrorSeverity
    {
        /// <summary>
        /// Zero marks a severity that was never assigned.
        /// </summary>
        NotSet = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        /// <summary>
        /// The only negative member, kept apart from the ordered Low to High scale of 1 to 3.
        /// </summary>
        Derived = -1,
    }
}
