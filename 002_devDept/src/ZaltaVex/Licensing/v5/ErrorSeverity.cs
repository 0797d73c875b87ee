/*
 * Severity levels rising from Low to High; Derived is -1, below NotSet.
 */
namespace ZaltaVex.Licensing.v5 {
    using System;
    
    
    [Serializable()]
    internal enum ErrorSeverity
    {

        NotSet = 0,

        Low = 1,

        Normal = 2,

        High = 3,

        Derived = -1,
    }
}
