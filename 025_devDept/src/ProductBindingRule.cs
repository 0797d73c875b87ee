using System;
using System.Xml;

// Stand-in: the binding rules of the machine fingerprint (which hardware a key is bound to) are not
// in the code base; this refuses every key/caller/trial. No rule is read, written or told apart
// (NotSupportedException), so a licence record that names binding rules does not load.
internal sealed class ProductBindingRule
{
    public HardwareIdentifierKind GetKind()
    {
        throw new NotSupportedException();
    }

    internal void ReadXml(XmlReader reader)
    {
        throw new NotSupportedException();
    }

    internal void WriteXml(XmlWriter writer)
    {
        throw new NotSupportedException();
    }
}
