/*
 * Stores the IfcMesh-specific data in a form that serialization can save, next to the mesh data
 * that MeshSurrogate handles. CopyDataFromObject reads GUID, identification, properties,
 * materials, parent, both transformations, axes and openings off a live IfcMesh. On the way in it
 * turns properties into ProtoObject dictionaries and axes into an Entity list. ConvertToObject
 * creates an empty IfcMesh and then calls CopyDataToObject, which makes the reverse conversions
 * before the base class writes the mesh data. The surrogate and the meshes share the
 * Identification, Materials and Openings instances by reference rather than copying them.
 */
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;

namespace devDept.Serialization
{
    public class IfcMeshSurrogate : MeshSurrogate
    {
        public IfcMeshSurrogate(IfcMesh ifcMesh): base(ifcMesh)
        {
        }

        private string guid;
        public string GUID
        {
            get { return guid; }
            set { guid = value; }
        }

        private string parent;
        public string Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        private Dictionary<string, string> identification;
        public Dictionary<string, string> Identification
        {
            get { return identification; }
            set { identification = value; }
        }

        /// <summary>
        /// Nested dictionaries of ProtoObject values.
        /// ProtoObjectSurrogate.IfcPropertiesToProtoObjects produces them from the mesh's
        /// properties, and IfcPropertiesToObjects turns them back.
        /// </summary>
        private Dictionary<string, Dictionary<string, ProtoObject>> properties;
        public Dictionary<string, Dictionary<string, ProtoObject>> Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        private Dictionary<string, double> materials;
        public Dictionary<string, double> Materials
        {
            get { return materials; }
            set { materials = value; }
        }

        private Transformation localTransformation;
        public Transformation LocalTransformation
        {
            get { return localTransformation; }
            set { localTransformation = value; }
        }

        private Transformation globalTransformation;
        public Transformation GlobalTransformation
        {
            get { return globalTransformation; }
            set { globalTransformation = value; }
        }

        /// <summary>
        /// Kept as Entity here while the mesh holds ICurve. Each direction casts every element, so
        /// an element that is not an ICurve makes Cast throw while the object is being rebuilt.
        /// </summary>
        private List<Entity> axes;
        public List<Entity> Axes
        {
            get { return axes; }
            set { axes = value; }
        }

        private List<IfcMesh> openings;
        public List<IfcMesh> Openings
        {
            get { return openings; }
            set { openings = value; }
        }

        protected override Entity ConvertToObject()
        {
            // The parameterless constructor is used, so all of this mesh's state comes from
            // CopyDataToObject.
            IfcMesh mesh = new IfcMesh();
            CopyDataToObject(mesh);
            return mesh;
        }

        protected override void CopyDataToObject(Entity entity)
        {
            IfcMesh ifcMesh = entity as IfcMesh;
            ifcMesh.GUID = GUID;

            // Null collections are skipped, so in that case the new mesh keeps whatever its
            // constructor gave it.
            if (Identification != null)
                ifcMesh.Identification = Identification;

            ifcMesh.Properties = ProtoObjectSurrogate.IfcPropertiesToObjects(properties);

            if (Materials != null)
                ifcMesh.Materials = Materials;

            ifcMesh.Parent = Parent;
            // The transformations are assigned as they are, null included.
            ifcMesh.LocalTransformation = LocalTransformation;
            ifcMesh.GlobalTransformation = GlobalTransformation;

            if (Axes != null)
                ifcMesh.Axes = Axes.Cast<ICurve>().ToList();

            if (Openings != null)
                ifcMesh.Openings = Openings;

            // The IfcMesh fields are set first, and then MeshSurrogate writes the shared mesh data
            // to the same entity.
            base.CopyDataToObject(entity);
        }

        protected override void CopyDataFromObject(Entity entity)
        {
            // The entity must be an IfcMesh. The as cast gives null otherwise, and the next line
            // would then throw NullReferenceException.
            IfcMesh ifcMesh = entity as IfcMesh;
            GUID = ifcMesh.GUID;
            Identification = ifcMesh.Identification;
            Properties = ProtoObjectSurrogate.IfcPropertiesToProtoObjects(ifcMesh.Properties);
            Materials = ifcMesh.Materials;
            Parent = ifcMesh.Parent;
            LocalTransformation = ifcMesh.LocalTransformation;
            GlobalTransformation = ifcMesh.GlobalTransformation;

            // If the mesh has no axes or openings, the surrogate's fields are left as they were.
            if (ifcMesh.Axes!=null)
                Axes = ifcMesh.Axes.Cast<Entity>().ToList();

            if (ifcMesh.Openings!=null)
                Openings = ifcMesh.Openings;

            base.CopyDataFromObject(entity);
        }
    }
}
