/*
 * Reads a shape record in which a 16-bit selector, after a leading ReadResult, picks one of two
 * payload kinds: a TableSet or a SignatureBlob. Exactly one of the two getters returns a value.
 */
using System.Linq;

internal sealed class ShapeDescriptor
{
    private TableSet lowData;
    SignatureBlob richData;
    public ShapeDescriptor(ReadResult Wf, TableSet Wk, SignatureBlob Uk)
    {
        lowData = Wk;
        richData = Uk;
    }

    public TableSet GetLowData()
    {
        return (lowData);
    }
    public SignatureBlob GetRichData()
    {
        return (richData);
    }
    public static ShapeDescriptor ReadDescriptor(EntitySnapshot a, bool b)
    {
        ByteBuffer buffer = a.GetSource();
        ReadResult Wf = ReadResult.Read(a);
        int nSelfIntersecting = buffer.ReadUShortCount();

        // 1 selects the TableSet form and 2 or more the SignatureBlob form. Zero throws, and so
        // does a negative value, which ReadUShortCount can return because it reads a signed short.
        if (nSelfIntersecting == 1)
        {
            return (new ShapeDescriptor(Wf, TableSet.low(a, b), null));
        }
        else if (nSelfIntersecting >= 2)
        {
            return (new ShapeDescriptor(Wf, null, SignatureBlob.Read(a, b)));
        }
        else
        {
            throw new System.ArgumentException(StringResolver.Lookup(966225575) + nSelfIntersecting.ToString());
        }

    }
}
