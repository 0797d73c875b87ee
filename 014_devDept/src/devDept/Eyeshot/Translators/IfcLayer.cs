/*
 * Extends the Eyeshot Layer with two IFC text fields, Description and Identifier, and carries them
 * through runtime serialization, surrogate conversion and cloning. GetObjectData writes both
 * strings under StringTable keys after the base layer data. The deserialization constructor reads
 * them back under the same two keys, so each key id must stay paired between the two methods.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using devDept.Serialization;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
    [Serializable]
    public class IfcLayer : Layer
    {
        #region Constructors

        public IfcLayer(string name) :base(name)
        {
        }

        public IfcLayer(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Key ids must match those written in GetObjectData, because SerializationInfo looks
            // values up by name and a missing name makes the read throw.
            Description = info.GetString(StringTable.GetString(42053086));
            Identifier = info.GetString(StringTable.GetString(42055455));
        }

        /// <summary>
        /// Clone relies on this: base(another) copies the layer state, then the two strings are
        /// copied.
        /// </summary>
        protected IfcLayer(IfcLayer another)
            : base(another)
        {
            Description = another.Description;
            Identifier = another.Identifier;
        }


        #endregion

        #region Properties

        public string Description { get; set; }
        public string Identifier { get; set; }
        #endregion


        public override devDept.Serialization.LayerSurrogate ConvertToSurrogate()
        {
            return new IfcLayerSurrogate(this);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(StringTable.GetString(42053086), Description);
            info.AddValue(StringTable.GetString(42055455), Identifier);
        }

        public override object Clone()
        {
            return new IfcLayer(this);
        }
    }
}
