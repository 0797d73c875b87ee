/*
 * Configures a protobuf-net type model for the Blink message types and a client configuration,
 * then offers length-prefixed read and write calls over streams. The constructor sets the header
 * version, then initializes and compiles the model. FillModel supplies the type registrations and
 * returns early once the model is compiled. Each message type is mapped to a surrogate whose
 * subtype and field numbers form the wire contract, so those numbers must stay stable for existing
 * data to read back.
 */
using devDept.Geometry.Blink;
using devDept.Geometry.Blink.Message;
using devDept.Geometry.Blink.Serialization;
using devDept.Serialization;
using ProtoBuf.Meta;
using System.IO;

internal sealed class BlinkMessageSerializer : FileSerializer
{
    public BlinkMessageSerializer()
    {
        this.HeaderVersion = Serializer.LastVersion;
        base.InitializeModel(false);
        base.CompileModel();
    }

    protected override void FillModel()
    {
        // The guard keeps registrations from being added a second time to a model that is already
        // compiled.
        if (base.ModelIsCompiled())
        {
            return;
        }
        base.FillModel();
        // BlinkMsg subtypes take tags 1 to 8, and the surrogate set on BlinkMsg converts each
        // message to and from BlinkMsgSurrogate. The surrogate's subtypes below reuse the same tag
        // numbers in the same order, so each message tag lines up with its surrogate tag.
        base.Model.Add(typeof(BlinkMsg), false).AddSubType(1, typeof(EntityMsg)).AddSubType(2, typeof(LabelMsg)).AddSubType(3, typeof(CollectionsMsg)).AddSubType(4, typeof(ClearMsg)).AddSubType(5, typeof(VectorMsg)).AddSubType(6, typeof(FitMsg)).AddSubType(7, typeof(ViewMsg)).AddSubType(8, typeof(BackfaceMsg)).SetSurrogate(typeof(BlinkMsgSurrogate));
        MetaType type = base.Model[typeof(BlinkMsgSurrogate)];
        type.AddSubType(1, typeof(EntityMsgSurrogate));
        type.AddSubType(2, typeof(LabelMsgSurrogate));
        type.AddSubType(3, typeof(CollectionsMsgSurrogate));
        type.AddSubType(4, typeof(ClearMsgSurrogate));
        type.AddSubType(5, typeof(VectorMsgSurrogate));
        type.AddSubType(6, typeof(FitMsgSurrogate));
        type.AddSubType(7, typeof(ViewMsgSurrogate));
        type.AddSubType(8, typeof(BackfaceMsgSurrogate));
        // A method named AfterDeserialize is registered as a callback. UseConstructor false makes
        // protobuf-net create instances without running a constructor, and every surrogate below
        // repeats this pair.
        type.SetCallbacks(null, null, "AfterDeserialize", null);
        type.UseConstructor = false;
        // Field numbers here and below are what go on the wire; renumbering or reusing one changes
        // how stored or sent messages are read.
        MetaType type2 = base.Model[typeof(EntityMsgSurrogate)].Add(1, "Primitive").Add(2, "Color").Add(3, "Shiny").Add(4, "NotCloseable");
        type2.SetCallbacks(null, null, "AfterDeserialize", null);
        type2.UseConstructor = false;
        MetaType type3 = base.Model[typeof(LabelMsgSurrogate)].Add(1, "Text").Add(2, "Point").Add(3, "FontSize").Add(4, "Color");
        type3.SetCallbacks(null, null, "AfterDeserialize", null);
        type3.UseConstructor = false;
        MetaType type4 = base.Model[typeof(VectorMsgSurrogate)].Add(1, "Vertex").Add(2, "IndexList").Add(3, "Color").Add(4, "NotSmoothable");
        type4.SetCallbacks(null, null, "AfterDeserialize", null);
        type4.UseConstructor = false;
        MetaType type5 = base.Model[typeof(FitMsgSurrogate)].Add(1, "FitType");
        type5.SetCallbacks(null, null, "AfterDeserialize", null);
        type5.UseConstructor = false;
        MetaType type6 = base.Model[typeof(ViewMsgSurrogate)].Add(1, "ApplyToAllViewportLayouts");
        type6.SetCallbacks(null, null, "AfterDeserialize", null);
        type6.UseConstructor = false;
        MetaType type7 = base.Model[typeof(BackfaceMsgSurrogate)].Add(1, "Color");
        type7.SetCallbacks(null, null, "AfterDeserialize", null);
        type7.UseConstructor = false;
        MetaType type8 = base.Model[typeof(CollectionsMsgSurrogate)].Add(1, "Messages").Add(2, "Wait");
        type8.SetCallbacks(null, null, "AfterDeserialize", null);
        type8.UseConstructor = false;
        MetaType type9 = base.Model[typeof(ClearMsgSurrogate)].Add(1, "Lights");
        type9.SetCallbacks(null, null, "AfterDeserialize", null);
        type9.UseConstructor = false;
        // ClientConfiguration follows the same surrogate pattern as the messages, with a single
        // field.
        base.Model.Add(typeof(ClientConfiguration), false).SetSurrogate(typeof(ClientConfigurationSurrogate));
        MetaType type10 = base.Model[typeof(ClientConfigurationSurrogate)].Add(1, "ClientName");
        type10.SetCallbacks(null, null, "AfterDeserialize", null);
        type10.UseConstructor = false;
    }

    public void WriteWithLengthPrefix<T>(Stream stream, T item, int fieldNumber)
    {
        base.SerializeWithLengthPrefix(stream, item, fieldNumber);
    }

    public T ReadWithLengthPrefix<T>(Stream stream, out long bytesRead, int fieldNumber)
    {
        // bytesRead is reset to zero before being passed by reference, so each call's count starts
        // from zero.
        bytesRead = 0;
        return base.DeserializeWithLengthPrefix<T>(stream, ref bytesRead, fieldNumber);
    }

    public T[] ReadAllWithLengthPrefix<T>(Stream stream, int fieldNumber)
    {
        return base.DeserializeAllItemsWithLengthPrefix<T>(stream, fieldNumber);
    }

    public void ClearCache()
    {
        Serializer.ResetCache();
    }
}
