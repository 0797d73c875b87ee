namespace devDept.Serialization.Teigha.Core
{
    /// <summary>
    /// Serializable form of a drawing database handle: the handle's hexadecimal text.
    /// </summary>
    internal sealed class OdDbHandleSurrogate
    {
        public OdDbHandleSurrogate(global::Teigha.Core.OdDbHandle value)
        {
            Value = value.ToString();
        }

        public string Value { get; set; }
    }
}
