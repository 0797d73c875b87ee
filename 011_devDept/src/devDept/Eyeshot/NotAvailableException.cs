using System;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Thrown when a feature is used that the product edition in force does not include.
    /// </summary>
    [Serializable]
    public class NotAvailableException : Exception
    {
        public NotAvailableException()
        {
        }
    }
}
