using System;
using System.Diagnostics;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;
using System.Windows;


namespace devDept.Eyeshot
{
	/// <summary>
	/// Provides access to global environment and rendering settings. It is a subclass of <see cref="devDept.Graphics.GfxEnvironmentParams"/>.
	/// </summary>
	public class CompileParams : GfxEnvironmentParams
	{
		#region Constructors

		/// <summary>
		/// Only the base receives the render context and the repetition limit. The collections,
		/// Units and LinePattern keep their defaults, and Legend starts null.
		/// </summary>
		internal CompileParams(RenderContextBase renderContext, int maxPatternRepetitions) : base(renderContext, maxPatternRepetitions)
		{
            Legend = null;
		}

        /// <summary>
        /// Same as the constructor above, but the caller supplies the legend. The collections are
        /// still left unset, so callers must assign them before calling UpdatePattern(entity).
        /// </summary>
        internal CompileParams(RenderContextBase renderContext, int maxPatternRepetitions, Legend legend) : base(renderContext, maxPatternRepetitions)
        {
            Legend = legend;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="CompileParams"/> class.
		/// </summary>
		/// <param name="environment">Instance of the <see cref="Environment"/> type.</param>
		public CompileParams(Environment environment) : this(environment.renderContext, environment.MaxPatternRepetitions)
		{
            // Each collection is read from the environment once, here, and stored in a field.
            // Later reassignment of the environment's properties is not followed by this instance.
            Layers = environment.LayerTable;
            Blocks = environment.GetAllBlocks();
            LineTypes = environment.LineTypes;
			// Materials are taken from Materials2.
			Materials = environment.Materials2;
            Units = environment.GetLinearUnits();
            Legend = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CompileParams"/> class.
		/// </summary>
		/// <param name="entity">Entity instance which will be tested agains this instance of the <see cref="CompileParams"/> class</param>
		/// <param name="environment">Instance of the <see cref="Environment"/> type.</param>
		public CompileParams(Entities.Entity entity, Environment environment)
			: this(environment)
		{
            // This runs after the chained constructor, so LineTypes and Layers are already
            // assigned when the pattern is computed.
            UpdatePattern(entity);
		}
        #endregion

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Legend legend;
        /// <summary>
        /// Represents a legend which will be added to the drawing.
        /// </summary>
        public Legend Legend { get { return legend; } set { legend = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LayerKeyedCollection layers;
        /// <summary>
        /// Provides access to the collection of layers stored in <see cref="Environment.Layers"/>.
        /// </summary>
        public LayerKeyedCollection Layers { get { return layers; } set { layers = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LineTypeKeyedCollection lineTypes;
        /// <summary>
        /// Provides access to the collection of LineTypes stored in <see cref="Environment.LineTypes"/>.
        /// </summary>
        public LineTypeKeyedCollection LineTypes { get { return lineTypes; } set { lineTypes = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BlockKeyedCollection blocks;
        /// <summary>
        /// Provides access to the collection of Blocks stored in <see cref="Environment.Blocks"/>.
        /// </summary>
        public BlockKeyedCollection Blocks { get { return blocks; } set { blocks = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MaterialKeyedCollection materials;
        /// <summary>
        /// Provides access to the collection of materials stored in <see cref="Environment.Materials"/>.
        /// </summary>
        public MaterialKeyedCollection Materials { get { return materials; } set { materials = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private linearUnitsType linearUnits;
        /// <summary>
        /// Represents the type of Linear Units to be used in a drawing. 
        /// </summary>
        public linearUnitsType Units { get { return linearUnits; } set { linearUnits = value; } }

        #region LineScale helpers

        /// <summary>
        /// Starts at 1f and changes only through SetLineTypeScale.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private float lineTypeScale = 1f;

		internal float GetLineTypeScale()	{		return lineTypeScale;    }

		internal void SetLineTypeScale(float val)        {		lineTypeScale = val;		}

		#endregion

		/// <summary>
		/// Updates the LinePattern instance according to the entity parameter passed.
		/// </summary>
		/// <param name="entity">Entity instance which will be used to update the LinePattern instance</param>
		public void UpdatePattern(Entities.Entity entity)
		{
            // Uses the LineTypes and Layers this instance currently holds. After an internal
            // constructor these may still be null, and that null is passed on. The third argument
            // is always null here.
            LinePattern = Environment.GetEntityPattern(entity, LineTypes, null, Layers);
		}

        /// <summary>
        /// Updates the LinePattern instance according to the entity parameter and the lineTypes and layers parameters passed.
        /// </summary>
        /// <param name="entity">Entity instance which will be used to update the LinePattern instance</param>
        /// <param name="lineTypes">Collection of line types which will be used to update the LinePattern instance</param>
        /// <param name="layers">Collection of layers which will be used to update the LinePattern instance</param>
        public void UpdatePattern(Entities.Entity entity, LineTypeKeyedCollection lineTypes, LayerKeyedCollection layers)
        {
            // Uses the given collections instead of this instance's properties. Layers and
            // LineTypes on this instance stay unchanged; only LinePattern is replaced.
            this.LinePattern = Environment.GetEntityPattern(entity, lineTypes, null, layers);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LinePattern linePattern;

        /// <summary>
        /// LinePattern used to calculate how can an entity be displayed. 
        /// </summary>
        public LinePattern LinePattern { get { return linePattern; } set { linePattern = value; } }
    }
}
