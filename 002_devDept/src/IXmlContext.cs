/// <summary>
/// How a licence document and its parts are written to XML. Normal writes the plain form and
/// FormatType_Full adds the profile's keys and activation data; Signing (also named Signature)
/// writes the form the signature is computed over; EmbedData reads attached files again so their
/// contents are written; Build compiles rule scripts so their assembly is stored; Latest is the
/// form ToXml writes by default.
/// </summary>
internal enum IXmlContext
{
    Normal,
    FormatType_Full,
    Signing,
    Signature = Signing,
    EmbedData,
    Build,
    Latest
}
