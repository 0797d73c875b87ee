using devDept.Graphics;
using devDept.Eyeshot.Entities;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>Parameters of <see cref="Entity.Compile(CompileParams)">Entity.Compile</see>.</summary>
	public class CompileParams : GraphicsEnvironmentParams
	{
		#region Constructor

		/// <summary>
		/// Legend starts as given here. The workspace constructors clear it in Fill, so callers set
		/// it afterwards.
		/// </summary>
		internal CompileParams(RenderContextBase renderContext, int maxPatternRepetitions, bool compileWires, ILegend legend = null) : base(renderContext, maxPatternRepetitions, compileWires)
		{
			this.Legend = legend;
		}


		/// <summary>
		/// Uses the blocks passed in, not ws.Blocks, so a caller can compile against a different
		/// block collection than the workspace's own.
		/// </summary>
		internal CompileParams(IWorkspaceInternal ws, BlockKeyedCollection blocks) : base(ws.RenderContext, ws.Document.MaxPatternRepetitions, ws.CompileWires)
		{
			this.Fill(ws, blocks);
		}

		/// <summary>Initializes a new instance of the <see cref="Eyeshot.CompileParams"/> class.</summary>
		/// <param name="workspace">An instance of a workspace such as <see cref="Eyeshot.Workspace" />.</param>
		public CompileParams(IWorkspace workspace) : base(workspace.RenderContext, workspace.Document.MaxPatternRepetitions, workspace.CompileWires)
		{
			// The cast assumes every IWorkspace passed here also implements IWorkspaceInternal;
			// otherwise this throws InvalidCastException.
			this.Fill((IWorkspaceInternal)workspace, workspace.Blocks);
		}

		/// <summary>Initializes a new instance of the <see cref="Eyeshot.CompileParams"/> class.</summary>
		/// <param name="environment">The environment whose layers, blocks, line types, materials and text styles are compiled with.</param>
		public CompileParams(Environment environment) : base(environment.renderContext, environment.MaxPatternRepetitions, environment.CompileWires)
		{
			this.Layers = environment.Layers;
			this.Blocks = environment.GetAllBlocks();
			this.LineTypes = environment.LineTypes;
			this.Materials = environment.Materials;
			this.TextStyles = environment.TextStyles;
			SetFontDefinitions(environment.FontData);
			this.Legend = null;
		}

		/// <summary>Initializes a new instance of the <see cref="Eyeshot.CompileParams"/> class.</summary>
		/// <param name="entity">Entity.</param>
		/// <param name="workspace">An instance of a workspace such as <see cref="Eyeshot.Workspace" />.</param>
		public CompileParams(Entity entity, IWorkspace workspace) : this(workspace)
		{
			// Runs after Fill, because resolving the entity's line type reads the LineTypes and
			// Layers that Fill assigns.
			this.UpdateLineType(entity);
		}
		#endregion

		#region Properties

		/// <summary>Gets or sets the legend coloring for this entity.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ILegend Legend { get; set; }


		/// <summary>Gets or sets layer collection.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public LayerKeyedCollection Layers { get; set; }

		/// <summary>Gets or sets line type collection.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public LineTypeKeyedCollection LineTypes { get; set; }

		/// <summary>Gets or sets line type scale factor.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public float LineTypeScale { get; set; }

		
		/// <summary>Gets or sets parent block's material.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Material ParentMaterial { get; set; }

		/// <summary>Gets or sets blocks collection.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public BlockKeyedCollection Blocks { get; set; }

		/// <summary>Gets or sets materials collection.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public MaterialKeyedCollection Materials { get; set; }

		/// <summary>Gets or sets textstyles collection.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public TextStyleKeyedCollection TextStyles { get; set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		FontDataDictionary fontDataDictionary;
		internal FontDataDictionary GetFontDefinitions()
		{
			return fontDataDictionary;
		}

		internal void SetFontDefinitions(FontDataDictionary dict)
		{
			fontDataDictionary = dict;
		}

		/// <summary>Gets if we use ARB programs.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool useARBPrograms;
		/// <summary>
		/// Returns true when rendering falls back to the legacy path, that is, without hardware
		/// acceleration or without shaders (see Fill).
		/// </summary>
		internal bool GetUseLegacyRendering()
		{
			return useARBPrograms;
		}

		private void SetUseLegacyRendering(bool useARBPrograms)
		{
			this.useARBPrograms = useARBPrograms;
		}

		/// <summary>Gets or sets document units.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public linearUnitsType Units { get; set; }

		/// <summary>
		/// Holds the inverse of the workspace's IsOpenRootLevel, so true means the root level is
		/// not open.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool notOpenRootLevel;

		#endregion
		
		#region Methods

		/// <summary>
		/// Copies document-wide settings from the workspace so compilation reads them from one
		/// place. Every property is overwritten, including Legend, which is reset to null.
		/// </summary>
		void Fill(IWorkspaceInternal ws, BlockKeyedCollection blocks)
		{
			this.Layers = ws.Layers;

			this.Blocks = blocks;

			this.LineTypes = ws.LineTypes;
			this.LineTypeScale = ws.Document.LineTypeScale;

			this.Materials = ws.Materials;

			this.TextStyles = ws.TextStyles;

			SetFontDefinitions(ws.Document.fontDefs);

			this.Units = ws.Document.Units;

			notOpenRootLevel = !ws.IsOpenRootLevel;
			
			this.ParentMaterial = ws.DefaultMaterial;

			this.Legend = null;

			// Legacy rendering is chosen if either condition fails, so both hardware acceleration
			// and shaders are needed for the modern path.
			SetUseLegacyRendering(!ws.IsHardwareAccelerated || !ws.UseShaders);
		}

		/// <summary>Updates the <see cref="LineType">line type</see> associated with entity.</summary>
		/// <param name="entity">Entity we are computing the associated <see cref="LineType">line type</see>.</param>
		public void UpdateLineType(Entity entity)
		{
			// The result depends on the current LineTypes and Layers, so call this again after
			// replacing either collection.
			this.LineType = entity.GetLineType(LineTypes, Layers);
		}

		/// <summary>Gets or sets <see cref="Eyeshot.LineType" />.</summary>		
		public LinePattern LineType { get; set; }

		#endregion
	}
}
