/*
 * Carries an IfcLinearPath's IFC data through serialization on top of the linear path surrogate's
 * stored vertices: GUID, parent, identification, property sets, materials, local and global
 * transformations, axes and openings. On save, CopyDataFromObject reads these values from the
 * entity and turns its property sets into ProtoObjects. On load, ConvertToObject wraps a new
 * LinearPath built from Vertices in an IfcLinearPath. CopyDataToObject then writes the IFC values
 * back and turns the property sets into plain objects. Both directions finish with the base
 * implementation so the common path data is handled as well.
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
    public class IfcLinearPathSurrogate:LinearPathSurrogate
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
        /// Axes are kept as entities in this surrogate and as ICurve on the IfcLinearPath. Each
        /// direction converts the list element by element with Cast.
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

        public IfcLinearPathSurrogate(IfcLinearPath ifcLp):base(ifcLp)
        {
        }

        protected override Entity ConvertToObject()
        {
            // A plain LinearPath is built from the stored vertices first and then wrapped, because
            // the IfcLinearPath constructor takes a LinearPath.
            IfcLinearPath ilp= new IfcLinearPath(new LinearPath(Vertices));

            CopyDataToObject(ilp);
            return ilp;
        }

        protected override void CopyDataToObject(Entity entity)
        {
            IfcLinearPath ilp = entity as IfcLinearPath;

            // GUID, Parent and the two transformations are copied unconditionally, null included.
            // Identification, Materials, Axes and Openings are copied only when non-null, so
            // otherwise the new path keeps its defaults.
            ilp.GUID = GUID;
            if (Identification != null) ilp.Identification = Identification;
            // Stored ProtoObject property values are converted back into plain objects for the
            // entity's property sets.
            ilp.Properties = ProtoObjectSurrogate.IfcPropertiesToObjects(Properties);
            if (Materials != null) ilp.Materials = Materials;

            ilp.Parent = Parent;
            ilp.LocalTransformation = LocalTransformation;
            ilp.GlobalTransformation = GlobalTransformation;
            // Every stored axis must be an ICurve, or Cast throws InvalidCastException while
            // ToList enumerates.
            if(Axes!=null) ilp.Axes = Axes.Cast<ICurve>().ToList();
            if (Openings != null) ilp.Openings = Openings;

            // The shared linear path data is applied last by the base class.
            base.CopyDataToObject(entity);


        }

        protected override void CopyDataFromObject(Entity entity)
        {
                // An entity that is not an IfcLinearPath gives null here, and the next line then
                // throws.
                var ilp = entity as IfcLinearPath;


            GUID = ilp.GUID;
            Identification = ilp.Identification;
            Properties = ProtoObjectSurrogate.IfcPropertiesToProtoObjects(ilp.Properties);
            Materials = ilp.Materials;

            Parent = ilp.Parent;
            LocalTransformation = ilp.LocalTransformation;
            GlobalTransformation = ilp.GlobalTransformation;
            // Null axes or openings on the entity leave these fields unchanged rather than
            // clearing them.
            if(ilp.Axes!=null) Axes = ilp.Axes.Cast<Entity>().ToList();
            if (ilp.Openings != null) Openings = ilp.Openings;



            // The IFC fields are captured before the base class records the vertices and other
            // common data.
            base.CopyDataFromObject(entity);
        }
    }

}
