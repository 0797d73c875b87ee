/*
 * Carries an IfcBlockReference's IFC data through serialization on top of what the block reference
 * surrogate already stores: GUID, parent, identification, property sets, materials, local and
 * global transformations, axes and openings. On save, CopyDataFromObject reads these values from
 * the entity and turns its property sets into ProtoObjects. On load, ConvertToObject builds a new
 * IfcBlockReference from the base Transformation and BlockName. CopyDataToObject then writes the
 * IFC values back and turns the property sets into plain objects. Both directions end by calling
 * the base implementation so the common block reference data is handled too.
 */
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Graphics;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
namespace devDept.Serialization
{
    public class IfcBlockReferenceSurrogate:BlockReferenceSurrogate
    {
        private string m_guid; 


 

        public string GUID
        {
            get
            { 
                return m_guid;

            }
            set
            { 
                m_guid = value;

            }
        }

        private string m_parent; 


 

        public string Parent
        {
            get
            { 
                return m_parent;

            }
            set
            { 
                m_parent = value;

            }
        }

        private Dictionary<string,string> m_identification; 


 

        public Dictionary<string,string> Identification
        {
            get
            { 
                return m_identification;

            }
            set
            { 
                m_identification = value;

            }
        }

        private Dictionary<string,Dictionary<string,ProtoObject>> m_properties; 


 

        public Dictionary<string,Dictionary<string,ProtoObject>> Properties
        {
            get
            { 
                return m_properties;

            }
            set
            { 
                m_properties = value;

            }
        }

        private Dictionary<string,double> m_materials; 


 

        public Dictionary<string,double> Materials
        {
            get
            { 
                return m_materials;

            }
            set
            { 
                m_materials = value;

            }
        }

        private Transformation m_localTransformation; 


 

        public Transformation LocalTransformation
        {
            get
            { 
                return m_localTransformation;

            }
            set
            { 
                m_localTransformation = value;

            }
        }

        private Transformation m_globalTransformation; 


 

        public Transformation GlobalTransformation
        {
            get
            { 
                return m_globalTransformation;

            }
            set
            { 
                m_globalTransformation = value;

            }
        }

        /// <summary>
        /// Axes are held as entities here but as ICurve on the IfcBlockReference. Each direction
        /// converts the list with Cast.
        /// </summary>
        private List<Entity> m_axes; 


 

        public List<Entity> Axes
        {
            get
            { 
                return m_axes;

            }
            set
            { 
                m_axes = value;

            }
        }

        private List<IfcMesh> m_openings; 


 

        public List<IfcMesh> Openings
        {
            get
            { 
                return m_openings;

            }
            set
            { 
                m_openings = value;

            }
        }

        public IfcBlockReferenceSurrogate(IfcBlockReference ifcBlockReference):base(ifcBlockReference)
        {
        }

        protected override Entity ConvertToObject()
        {
            // Only the transformation and block name go to the constructor. Every other value is
            // applied by CopyDataToObject.
            IfcBlockReference ibr= new IfcBlockReference(
                Transformation,
                BlockName 
            );

            CopyDataToObject(ibr);
            return ibr;
        }

        protected override void CopyDataToObject(Entity entity)
        {
            IfcBlockReference ibr = entity as IfcBlockReference;

            // GUID, Parent and both transformations are always assigned, even when they are null.
            // Identification, Materials, Axes and Openings are set only when present, so the new
            // object otherwise keeps its own values.
            ibr.GUID = GUID;
            if (Identification!=null) ibr.Identification = Identification;
            // Property sets are stored as ProtoObject values and converted back to plain objects
            // here, with no null check at this point.
            ibr.Properties = ProtoObjectSurrogate.IfcPropertiesToObjects(Properties);
            if (Materials != null) ibr.Materials = Materials;

            ibr.Parent = Parent;
            ibr.LocalTransformation = LocalTransformation;
            ibr.GlobalTransformation = GlobalTransformation;
            // Cast throws InvalidCastException while ToList enumerates if any stored axis entity
            // is not an ICurve.
            if (Axes != null) ibr.Axes = Axes.Cast<ICurve>().ToList();
            if (Openings != null) ibr.Openings = Openings;

            // The base call runs last and applies the block reference data shared by all entities.
            base.CopyDataToObject(entity);


        }

        protected override void CopyDataFromObject(Entity entity)
        {
            var ibr = entity as IfcBlockReference;


            // The as-cast gives null for a non-IfcBlockReference, and the next access then throws,
            // so callers must pass an IfcBlockReference.
            GUID = ibr.GUID;
            Identification = ibr.Identification;
            Properties = ProtoObjectSurrogate.IfcPropertiesToProtoObjects(ibr.Properties);
            Materials = ibr.Materials;

            Parent = ibr.Parent;
            LocalTransformation = ibr.LocalTransformation;
            GlobalTransformation= ibr.GlobalTransformation;
            // When the entity has no axes or openings, these fields keep whatever they held before
            // and are not reset to null.
            if(ibr.Axes!=null) Axes = ibr.Axes.Cast<Entity>().ToList();
            if (ibr.Openings != null) Openings = ibr.Openings;

            

            // The IFC fields are captured first, then the base class records the common block
            // reference data.
            base.CopyDataFromObject(entity);
        }
   }

}
