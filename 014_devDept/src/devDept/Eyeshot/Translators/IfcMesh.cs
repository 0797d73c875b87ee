/*
 * Gives an Eyeshot Mesh IFC data: a GUID, a parent reference, identification, material and
 * property tables, axis curves, opening meshes and local and global transformations. Both public
 * constructors build the base mesh and then create the three empty dictionaries through Init. The
 * serialization constructor and GetObjectData exchange all nine extra members under paired
 * StringTable keys, Clone uses the protected copy constructor, and Dump appends the IFC data to
 * the base dump. Openings is itself a list of IfcMesh, so one mesh can hold others.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Serialization;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace devDept.Eyeshot.Translators
{
    [Serializable]
    public class IfcMesh : Mesh, IIfcEntity
    {
        /// <summary>
        /// Init runs in both public constructors so Dump can iterate the dictionaries; Axes,
        /// Openings, GUID, Parent and the transformations stay unset.
        /// </summary>
        public IfcMesh()
        {
            Init();
        }

        public IfcMesh(IList<Point3D> vertices, IList<IndexTriangle> triangles) : base(vertices, triangles)
        {
            Init();
        }

        #region Constructors

        /// <summary>
        /// Reads the nine values by the same key ids GetObjectData writes; a mismatched or missing
        /// name makes GetString or GetValue throw.
        /// </summary>
        public IfcMesh(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : base(info, ctxt)
        {
            GUID = info.GetString(StringTable.GetString(42274308));
            Parent = info.GetString(StringTable.GetString(42274425));
            Identification = (Dictionary<string, string>)info.GetValue(StringTable.GetString(42050460), typeof(Dictionary<string, string>));
            Materials = (Dictionary<string, double>)info.GetValue(StringTable.GetString(42293864), typeof(Dictionary<string, double>));
            Properties = (Dictionary<string, Dictionary<string, object>>)info.GetValue(StringTable.GetString(42009103), typeof(Dictionary<string, Dictionary<string, object>>));
            Axes = (List<ICurve>)info.GetValue(StringTable.GetString(42274412), typeof(List<ICurve>));
            Openings = (List<IfcMesh>)info.GetValue(StringTable.GetString(42274401), typeof(List<IfcMesh>));
            GlobalTransformation = (Transformation)info.GetValue(StringTable.GetString(42274390), typeof(Transformation));
            LocalTransformation = (Transformation)info.GetValue(StringTable.GetString(42274747), typeof(Transformation));
        }

        /// <summary>
        /// Dictionaries and lists are copied by reference, so the clone and its source share
        /// Identification, Materials, Properties, Axes and Openings; editing one edits both.
        /// </summary>
        protected IfcMesh(IfcMesh another)
            : base(another)
        {
            GUID = another.GUID;
            Parent = another.Parent;
            Identification = another.Identification;
            Materials = another.Materials;
            Properties = another.Properties;
            Axes = another.Axes;
            Openings = another.Openings;
            GlobalTransformation = another.GlobalTransformation;
            LocalTransformation = another.LocalTransformation;
        }

        #endregion

        #region Properties

        public string GUID { get; set; }
        public string Parent { get; set; }

        private void Init()
        {
            Identification = new Dictionary<string, string>();
            Materials = new Dictionary<string, double>();
            Properties = new Dictionary<string, Dictionary<string, object>>();
        }

        public Dictionary<string, string> Identification { get; set; }
        public Dictionary<string, double> Materials { get; set; }

        public Transformation LocalTransformation { get; set; }
        public Transformation GlobalTransformation { get; set; }
        public Dictionary<string, Dictionary<string, object>> Properties { get; set; }

        public List<ICurve> Axes { get; set; }
        public List<IfcMesh> Openings { get; set; }
        #endregion

        #region Methods

        public override EntitySurrogate ConvertToSurrogate()
        {
            return new IfcMeshSurrogate(this);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // The base mesh data is written first; the extra names must not collide with base
            // names, as AddValue throws on a duplicate.
            base.GetObjectData(info, ctxt);
            info.AddValue(StringTable.GetString(42274308), GUID);
            info.AddValue(StringTable.GetString(42274425), Parent);
            info.AddValue(StringTable.GetString(42050460), Identification);
            info.AddValue(StringTable.GetString(42293864), Materials);
            info.AddValue(StringTable.GetString(42009103), Properties);
            info.AddValue(StringTable.GetString(42274412), Axes);
            info.AddValue(StringTable.GetString(42274401), Openings);
            info.AddValue(StringTable.GetString(42274390), GlobalTransformation);
            info.AddValue(StringTable.GetString(42274747), LocalTransformation);
        }


        public override object Clone()
        {
            return new IfcMesh(this);
        }

        /// <summary>
        /// Appends three header strings with the GUID, then identification pairs, a materials
        /// header with its pairs, and each property set name followed by its entries. Every entry
        /// is a prefix, the key, a separator, the value and a terminator string.
        /// </summary>
        public override string Dump()
        {
            var str = base.Dump();
            str += StringTable.GetString(42274717);
            str += StringTable.GetString(42274798);
            str += StringTable.GetString(42274769) + GUID + StringTable.GetString(42062469);

            foreach (var key in Identification.Keys)
            {
                string value;
                // The key comes from Identification itself, so TryGetValue always finds it.
                Identification.TryGetValue(key, out value);
                str += StringTable.GetString(42067831) + key + StringTable.GetString(42065280) + value + StringTable.GetString(42062469);

            }
            str += StringTable.GetString(42274759);
            foreach (var key in Materials.Keys)
            {
                double value;
                // Concatenation formats the double with the current culture, so 1.5 can appear as
                // 1,5.
                Materials.TryGetValue(key, out value);
                str += StringTable.GetString(42067831) + key + StringTable.GetString(42065280) + value + StringTable.GetString(42062469);

            }
            
            foreach (var property in Properties)
            {
                str += StringTable.GetString(42062469) + property.Key + StringTable.GetString(42062469);
                foreach (var entry in property.Value)
                {
                    // Null values become an empty string, so a property set with a null entry
                    // still dumps.
                    var value = entry.Value != null ? entry.Value.ToString() : string.Empty;
                    str += StringTable.GetString(42067831) + entry.Key + StringTable.GetString(42065280) + value + StringTable.GetString(42062469);
                }
            }

            return str;

        }

        #endregion
    }
}
