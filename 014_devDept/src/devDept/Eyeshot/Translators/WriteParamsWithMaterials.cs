/*
 * Adds a material collection to the units-aware export settings. The Environment overload takes a
 * list copy of the scene's entities and passes its layers, blocks, materials and units to the full
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators {
    public class WriteParamsWithMaterials: WriteParamsWithUnits {

        public WriteParamsWithMaterials(Environment env, bool selectedOnly = false)
            : this(env.Entities.ToList(), env.Layers, env.Blocks, env.GetMaterials(), env.GetUnits(), selectedOnly) { }

        #region Properties

        MaterialKeyedCollection materials = new MaterialKeyedCollection();
        public MaterialKeyedCollection Materials { get { return materials; } set { materials = value; } }

        #endregion

        public WriteParamsWithMaterials(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, MaterialKeyedCollection materials = null, linearUnitsType units = linearUnitsType.Meters, bool selectedOnly = false)
            : base(entities, layers, blocks, units, selectedOnly) {
            // A null argument keeps the empty collection from the field initializer, so Materials
            // starts out non-null.
            if (materials != null) Materials = materials;
        }

    }

}
