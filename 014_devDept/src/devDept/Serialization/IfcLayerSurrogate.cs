/*
 * Extends layer serialization with an IFC layer's Description and Identifier. On load,
 * ConvertToObject creates an IfcLayer from the stored Name, sets both strings, then lets the base
 * class restore the remaining layer data.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Serialization
{
    public class IfcLayerSurrogate: LayerSurrogate
    {
        private string m_description;

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        private string m_identifier;

        public string Identifier
        {
            get { return m_identifier; }
            set { m_identifier = value; }
        }

        public IfcLayerSurrogate(IfcLayer ifcBlockReference) : base(ifcBlockReference)
        { }

        /// <summary>
        /// Only the name goes to the constructor. Description, Identifier and the base layer data
        /// are applied by CopyDataToObject.
        /// </summary>
        protected override Layer ConvertToObject()
        {
            IfcLayer p = new IfcLayer(Name);
            CopyDataToObject(p);
            return p;
        }

        /// <summary>
        /// The layer must be an IfcLayer, because the as-cast gives null otherwise and the
        /// assignments then throw.
        /// </summary>
        protected override void CopyDataToObject(Layer layer)
        {
            (layer as IfcLayer).Description=Description;
            (layer as IfcLayer).Identifier =Identifier ;
            base.CopyDataToObject(layer);
        }

        protected override void CopyDataFromObject(Layer layer)
        {
            IfcLayer ifcLayer = layer as IfcLayer;
            Description = ifcLayer.Description;
            Identifier = ifcLayer.Identifier;
            // The base call follows so the shared layer fields are captured after the IFC-specific
            // ones.
            base.CopyDataFromObject(layer);
        }
    }
}
