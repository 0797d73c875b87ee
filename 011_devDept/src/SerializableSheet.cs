/*
 * Extends the library's Sheet so that clones and surrogates keep this derived type. Clone and
 * CloneWithTessellation both go through the copy constructor and differ only in whether
 * tessellation is copied, and ConvertToSurrogate returns a SheetExSurrogate.
 */
using System;

[Serializable]
sealed class SerializableSheet : devDept.Eyeshot.Sheet
{
    public SerializableSheet(devDept.Eyeshot.Sheet another, bool cloneTessellation = false) :
        base(
            another,
            cloneTessellation)
    {
    }

    /// <summary>
    /// Used by the formatter when the object is deserialized. GetObjectData adds nothing beyond the
    /// base data, so both directions carry only the base state.
    /// </summary>
    protected SerializableSheet(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
        base(
            info,
            context)
    {
    }

    override public object Clone()
    {
        return new SerializableSheet(this, false);
    }

    override public object CloneWithTessellation()
    {
        return new SerializableSheet(this, true);
    }

    override public devDept.Serialization.SheetSurrogate ConvertToSurrogate()
    {
        return new devDept.Serialization.SheetExSurrogate(this);
    }

    override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        base.GetObjectData(info, context);
    }
}
