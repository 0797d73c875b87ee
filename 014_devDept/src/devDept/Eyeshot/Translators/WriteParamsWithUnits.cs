using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators {

    public class WriteParamsWithUnits : WriteParams {
        public WriteParamsWithUnits(Environment environment, bool selectedOnly = false)
            : base(environment, selectedOnly) {
            Units = environment.GetUnits();
        }

        #region WriteParamsWithUnits Properties

        /// <summary>
        /// Gets or sets the linear units.
        /// </summary>
        public linearUnitsType Units { get; set; }

        /// <summary>
        /// Gets or sets the author.
        /// </summary>
        public string Author { get; set; } = string.Empty;
        /// <summary>
        /// Gets or sets the organization.
        /// </summary>
        public string Organization { get; set; } = string.Empty;
        /// <summary>
        /// Gets or sets the originating system.
        /// </summary>
        public string OriginatingSystem { get; set; } = string.Empty;

        #endregion

        public WriteParamsWithUnits(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, linearUnitsType units = linearUnitsType.Meters, bool selectedOnly = false)
            : base(entities, layers, blocks, selectedOnly) {
            Units = units;
        }

    }

}
