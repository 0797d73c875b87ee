/*
 * Drives a multi-stage surface meshing run over a Configuration.ErrorCatalog, whose tables (gwu,
 * FaceData, NodeData, NodeFlags and others) hold both the input and the results. Run and RunLight
 * adjust Options, build a WeightNode of per-stage progress weights, and open an AdvanceResult
 * session seeded from the catalog's error and warning fields. They then dispatch on Options.gvq to
 * one of three pipelines: RunFullPipeline (advancing front, enforced points, refinement,
 * regularization), RunPreprocess (orientation, grid validation, regularization) or RunFrontal.
 * Each pipeline checks IsBreakRequested before costly steps, writes timings and quality figures
 * back into the catalog, and ends with a topology check. Session exists only while Run or RunLight
 * is executing, so every helper that reports through it must be called from inside one of them.
 */
using System;
using devDept.Eyeshot.v2025;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using static MeshCore;

	/// <summary>
	/// Every stage reads and rewrites shared solver state in place (Points, Adjacency, Labels,
	/// ForwardIndex, BackwardIndex, Values and similar), so the order in which stages run matters.
	/// </summary>
	internal sealed class MeshBuilder2 : PathSolver
    {
        /// <summary>
        /// Stage values double as indices. ConfigureStageWeights sizes its weight vector as FINAL +
        /// 1 = 6 entries, and Tick and CreateIndexedSubContext receive the same integers, so
        /// reordering or inserting members shifts both the progress weights and the sub-context
        /// indices.
        /// </summary>
        public enum MeshStage
        {
            INIT = 0,   //INITIAL SETUP
            FRONT,      //ADVANCING-FRONT
            ENFORC,     //ENFORCE SIZED
            REFINE,     //LOCAL REFINEMENT
            REGUL,      //SMOOTH/EDGE-SWAP
            FINAL       //WRAP UP
        };

        /// <summary>
        /// Together with Options.gvt, decides whether RunFullPipeline renumbers nodes through
        /// ExtendTopology before meshing and maps them back afterwards; both constructors set it to
        /// true.
        /// </summary>
        public bool reuseState;
		/// <summary>
		/// Selects the Update call at the end of RunFullPipeline: true passes the original node
		/// count n1 and true, false passes uint.MaxValue and false.
		/// </summary>
		public bool keepHistory;
		/// <summary>
		/// Created fresh by each Run or RunLight call and set to null when it finishes; all error,
		/// warning, progress and break handling goes through it, so stage methods need a live
		/// session.
		/// </summary>
		protected AdvanceResult Session;
        /// <summary>
        /// The parameterized constructor replaces this instance with the caller's context; the
        /// result of Context.aalu() switches on extra refinement setup and a polishing pass in
        /// RunFullPipeline.
        /// </summary>
        public readonly MeshContext Context = new MeshContext();
        /// <summary>
        /// Run and RunLight clamp and adjust these fields in place before use, then assign the
        /// saved reference back when they are done.
        /// </summary>
        public Configuration.MeshOptions Options = new Configuration.MeshOptions();

        /// <summary>
        /// Hands all collaborators to PathSolver and also keeps g in Context, so the readonly field
        /// holds the caller's object rather than the default one.
        /// </summary>
        public MeshBuilder2(DimensionTag a, OverlapRatio b, MeshSettings c, BoundedWork d, MeshReconstructor e, SolverAdapter f,
            MeshContext g) : base(a, b, c, d, e, f, g)
        {
            Context = g;
            reuseState = true;
            keepHistory = true;
        }

        /// <summary>
        /// Context keeps the instance created by its initializer.
        /// </summary>
        public MeshBuilder2()
        {
            reuseState = true;
            keepHistory = true;
        }

        // Is requested to stop
        private bool IsAborted()
        {
            // Pipelines use this result to choose between posting the FINAL step message and
            // calling ResetStructures.
            return Session.HasError();
        }

        // Is requested to stop
        private bool IsBreakRequested()
        {
            // Almost every stage returns early when this is true, so after a break the remaining
            // calls mostly fall through, while timings, ticks and the final checks still run.
            return Session.CheckInterrupted();
        }

        // Set Message
        private void SetStepMessage(uint a, string b)
        {
            // Every call in this class passes 0 as the first argument.
            Session.Log(a, b);
        }

        /// <summary>
        /// Entry point for all three modes: a carries inputs, results and error state, b drives
        /// refinement, c is handed to the session, and d (stage labels) and e (text log) may each
        /// be null.
        /// </summary>
        public void Run(Configuration.ErrorCatalog a, MeshReconstructor b, Configuration.MeshSource c,
            string[] d, StringBuilder e)
        {
            Configuration.MeshOptions f = Options;                                       // local copy

            // check options
            a.gyx();
            ResetAll();
            // gwg is clamped to the range 0 to 1 here; RunLight uses 0.01 to 0.99 instead. For
            // example, 1.5 becomes 1.0 and -0.2 becomes 0.0. OptimizeVolume later passes the value
            // to SetTolerance.
            if (Options.gwg < 0.0) Options.gwg = 0.0;
            if (Options.gwg > 1.0) Options.gwg = 1.0;
            // gwe feeds the Sample built in ComputeBudget and MeshTetrahedra, so forcing it to 0.0
            // when gvu is set or points are given fixes the size value used there.
            if (Options.gvu == true) Options.gwe = 0.0;
            if (a.gwy.IsEmpty() == false) Options.gwe = 0.0;        // points given
            // With gvq equal to 0 and gvt off, gvw is switched off before it reaches
            // GraphRefiner.Optimize.
            if (Options.gvq == 0 && Options.gvt == false) Options.gvw = false;
            // gwb is cleared for ow.cax; FillDistances is gated on gwb only in the other two
            // pipelines.
            if (Options.gvq == Configuration.MeshOptions.ow.cax) Options.gwb = false;

            // init control entity
            WeightNode g = new WeightNode(1u, Options.gwl,                      // nbr of steps
                Options.gwm);                 // stop after each step?
            // Stage weights depend on gvq, so they are configured after the gvq-dependent option
            // changes and before g is handed to the session.
            ConfigureStageWeights(g);

            // set control/statistics defaults
            Session = new AdvanceResult(Options, g, a.Error, a.Warning, a.ErrorMessage,            // mirror in/out args
                a.WarningMessage, c);

            // main surface meshing
            switch (Options.gvq)
            {
                // Only these three gvq values start a pipeline; any other value just copies the
                // session's initial codes back into a.
                case Configuration.MeshOptions.ow.ax:
                    RunFullPipeline(a, b, c, d, e);
                    break;
                case Configuration.MeshOptions.ow.bax:
                    RunPreprocess(a);
                    break;
                case Configuration.MeshOptions.ow.cax:
                    RunFrontal(a);
                    break;
            }

            // update user args
            a.Error = Session.GetErrorCode();
            a.Warning = Session.GetInterruptCode();
            a.ErrorMessage = Session.ErrorMessage;
            a.WarningMessage = Session.ErrorDetail;

            // restore options
            Options = f;
            // Tick(true) closes progress reporting; the session is then dropped, so no stage
            // method may be called until the next Run.
            Session.Tick(true);                         // signal we are done
            Session = null;
        }

        /// <summary>
        /// Lighter variant of Run: gwg is held inside 0.01 to 0.99, only ow.cax runs a pipeline
        /// (RunFrontal), and the session's final codes and messages are not written back into a.
        /// </summary>
        public void RunLight(Configuration.ErrorCatalog a, Configuration.MeshSource b)
        {
	        Configuration.MeshOptions c = Options;						// local copy

	        // check options
	        ResetAll();
	        // Example: a gwg of 0.0 becomes 0.01, and 1.0 becomes 0.99.
	        if (Options.gwg < 0.01) Options.gwg = 0.01;
	        if (Options.gwg > 0.99) Options.gwg = 0.99;
	        if (Options.gvu == true) Options.gwe = 0.0;
	        if (a.gwy.IsEmpty() == false) Options.gwe = 0.0;		// points given
	        if (Options.gvq == 0 && Options.gvt == false) Options.gvw = false;
	        if (Options.gvq == Configuration.MeshOptions.ow.cax) Options.gwb = false;

	        // init control entity
	        WeightNode d = new WeightNode(1u, Options.gwl,					// nbr of steps
				        Options.gwm);					// stop after each step?
	        ConfigureStageWeights(d);

	        // set control/statistics defaults
	        Session = new AdvanceResult(Options, d, a.Error, a.Warning, a.ErrorMessage, a.WarningMessage, b);

	        // main surface meshing
	        switch (Options.gvq)
	        {
		        case Configuration.MeshOptions.ow.cax:
			        RunFrontal(a);
			        break;
		        // ow.ax and ow.bax are accepted here but do no meshing work.
		        case Configuration.MeshOptions.ow.ax:
			        break;
		        case Configuration.MeshOptions.ow.bax:
			        break;
	        }
	        // restore options
	        Options = c;

	        Session.Tick(true);							// signal we are done
	        Session = null;
        }

        /// <summary>
        /// Runs the full sequence: optional renumbering, node setup and limit check, optional
        /// distance function, advancing front, enforced points, tri-fan repair, statistics,
        /// boundary rebuild and size-driven subdivision, refinement, regularization, quality checks
        /// and Update, then undoes the renumbering. Returns at once when gwu is empty, without
        /// touching any catalog field.
        /// </summary>
        public void RunFullPipeline(Configuration.ErrorCatalog a, MeshReconstructor b, Configuration.MeshSource c,
            string[] d, StringBuilder e)
        {
            // set local variables
            Stopwatch w;
            UIntVector indTris, actEdges, addEdges;
            // n1 is taken before any step adds nodes; ExtendTopology, ComputeBudget, Update and
            // CheckpointState all rely on this original count.
            uint n1 = a.NodeData.GetColumns();							// original nbr of nodes
            // Renumbering happens only when both reuseState and gvt are true; the same flag gates
            // the inverse mapping at the end, so the two blocks always run together or not at all.
            bool enf_para = reuseState && (Options.gvt == true);

            indTris = new UIntVector();
            actEdges = new UIntVector();
            addEdges = new UIntVector();
            w = new Stopwatch();
            // fix_tri records whether OptimizeSurface ran, so the energy metric can be recomputed
            // after the statistics pass; have_bnd records whether TryFixFaces built a path, which
            // later gates ApplyCorrections.
            var fix_tri = false;
            var have_bnd = false;

            // nothing to mesh
            if (a.gwu.IsEmpty())
                return;

            SetStepMessage(0u, "FRONT");

            if (e != null) e.AppendLine("Face Mesher IN");
            // The labels in d are read at fixed indices 0 to 4 as the run advances, so a non-null
            // d needs at least five entries.
            if (d != null) Session.SetLabel(d[0]);

            w.Reset(); w.Start();

            // Any one of these four conditions turns on the distance-function setup before the
            // front, and the boundary and size work after it.
            bool refine = (Options.gvt == true) || (Options.gwd > 0u) || Context.aalu() || (Options.gwb == true);

            // preprocessing

            if (enf_para)
            {
                // indTris receives old node ids in new order, and addEdges maps old ids to new
                // ones. The catalog's index tables are rewritten with addEdges, and the same two
                // vectors are reused with their roles swapped at the end.
                ExtendTopology(a, n1, indTris, addEdges);
                ValidateNodesAgainst(a.NodeData, indTris);
                CopyMeshArrays(a, addEdges);
                ValidateBuffer(a.gwz, indTris);
            }
            else
            {
                ValidateNodes(a.NodeData);
            }

            // Exceeding the node limit records an error but does not stop meshing; the error takes
            // effect later through IsAborted.
            CheckNodeLimit(a, true);

            if (refine)
            {
                SmoothMesh(a);	// dist fct nodes to bnd edges
                // have_bnd is false after a break request or when gwy is empty.
                have_bnd = TryFixFaces(a.gwy);
            }

            // Tick index 0 is MeshStage.INIT.
            Session.Tick(0, true);

            // advancing front

            if (IsBreakRequested() == false)
            {
                SetStepMessage(0u, "FRONT");

                if (e != null) e.AppendLine("...do Advancing Front");
                if (d != null) Session.SetLabel(d[1]);

                // The flag stays false for the front; it is set to true only when Context.aalu()
                // holds, for the polishing pass that follows.
                Evaluator2.SetFlag(false);

                // This call passes 3.0 and 0.01, while RunFrontal passes 10.0 and 0.0 to the same
                // solver.
                Solve(a.gxz, a.gya, 3.0, 0.01, Session.CreateIndexedSubContext((int)MeshStage.FRONT));
                if (Context.aalu())
                {
                    Evaluator2.SetFlag(true);
                    // Tags are zeroed for PolishMesh(6) and afterwards set to
                    // DomainGraph.PendingTag(), so later stages see the pending tag.
                    this.SetAllTags(0);
                    PolishMesh(6u);
                    this.SetAllTags(DomainGraph.PendingTag());
                }
            }

            // enforced points

            Session.Tick((int)MeshStage.FRONT, true);

            // Runs even after a break; InsertPointsInto clears actEdges first and returns when
            // a.Error or a break stops it, and actEdges then feeds PruneUnlabeled below.
            InsertPointsInto(a, actEdges);

            Session.Tick((int)MeshStage.ENFORC, true);

            // post processing after AF

            if (IsBreakRequested() == false)
            {
                // SplitInto sets gyc by reference, and ReportWarnings later raises its no-boundary
                // warning when gyc is 0.
                a.gyb = SplitInto(Options.gvs, ref a.gyc);
                a.gxv = ComputeEnergy() / 6.0;
            }

            if (Options.gvr == false)
            {
                // Tri-fan repair runs only when gvr is false and either gyb is 0 or BackwardIndex
                // still lists primary elements; gyb is recomputed afterwards.
                if ((a.gyb == 0) || (BackwardIndex.GetPrimaryElements().Count != 0))
                {
                    fix_tri = true;
                    OptimizeSurface(a);										// fix tri-fan
                    a.gyb = SplitInto(Options.gvs, ref a.gyc);     // recompute area and anomalies
                }
            }

            this.CollectNeighborLabels();
            ReportWarnings(a);		    // save statistics before refinement blows up the mesh

            if (fix_tri)
                a.gxv = ComputeEnergy() / 6.0;        // recompute metric after face clean-up

            // gxv acts as a gate: the quality, boundary, refinement and regularization steps below
            // all require it to be positive.
            if (a.gxv > 0.0)
            {
                // gxy is the worst transformed triangle quality, and it is later passed to
                // OptimizeVolume as its reference.
                a.gxy = ComputeQuality(Points, a.gwu);
            }

            // pre-refine/regularization

            if (refine && (a.gxv > 0.0))
            {
                var haveEdges = Context.aalu();

                // The distance function is rebuilt from reduced tables only when ReportWarnings
                // left entries in gxb or gxc.
                if (a.gxb.GetLength() + a.gxc.GetLength() > 0u)
                {
                    RebuildBoundaries(a);
                }

                if (have_bnd)
                {
                    ApplyCorrections();
                }

                // The return value is the number of entries handed to subdivision, or 0 when there
                // are none or after a break; a non-zero count forces the ComputeMinScore call
                // below.
                var nbrZeroArea = MeshTetrahedra(c);

                // ComputeMinScore runs only when Context.aalu() held at the start of this block
                // and something changed: faces or edges were listed, entries were subdivided, or a
                // boundary path was built.
                if (haveEdges && ((a.gxb.GetLength() +
                                   a.gxc.GetLength() + nbrZeroArea != 0u) || have_bnd))
                {
                    ComputeMinScore(true);
                }
            }

            PruneUnlabeled(actEdges);
            Tree.lpn(actEdges.GetBaseOffset(), actEdges.GetEndOffset(), actEdges);
            // gxu keeps the final length of actEdges, after pruning and the Tree call.
            a.gxu = actEdges.GetLength();
            AddRegions(a.gwx);

            if ((Options.gvt == true) || (Options.gwd > 0u))
            {
                PolishMesh(1u);
            }

            // Initialize runs only when no points were given and gvu is set; Run has already
            // forced gwe to 0.0 in that case.
            if ((a.gwy.IsEmpty() == true) && (Options.gvu == true))
            {
                Initialize();
            }

            w.Stop();
            // gyd covers preprocessing, the front and all post-front work up to this point.
            a.gyd = w.Elapsed.TotalSeconds;

            // modify the mesh (refine and regularize)

            w.Reset(); w.Start();

            // refine mesh
            if (a.gxv > 0.0 && Options.gvt && (IsBreakRequested() == false))
            {
                // Refinement needs a positive gxv, gvt switched on and no break request.
                SetStepMessage(0u, "REFINE");

                if (e != null) e.AppendLine("...do Refine");
                if (d != null) Session.SetLabel(d[2]);

                // Argument is the number of original nodes left after deleted ones are subtracted;
                // this relies on ForwardIndex.GetCount() being no more than n1, since the subtraction
                // is unsigned.
                ComputeBudget(n1 - ForwardIndex.GetCount());       // account for deleted nodes

                // Phase is 1 when FaceData has no rows and 2 otherwise.
                Phase = System.Convert.ToUInt32((a.FaceData.IsEmpty()) ? 1 : 2);

                // Must follow ComputeBudget and the Phase assignment, because the refinement
                // itself runs inside this call.
                FinalizeOutput(b, actEdges);
            }

            w.Stop();
            // The watch was reset just before the refinement block, so gye stays near zero when
            // refinement is skipped.
            a.gye = w.Elapsed.TotalSeconds;

            Session.Tick((int)MeshStage.REFINE, true);

            // regularize mesh
            w.Reset(); w.Start();

            // Regularization needs a positive gwd; gxy from the quality step sets the bad-triangle
            // threshold inside OptimizeVolume.
            if (a.gxv > 0.0 && (Options.gwd > 0u) && (IsBreakRequested() == false))
            {
                SetStepMessage(0u, "REGUL");

                if (e != null) e.AppendLine("...do Regularize");
                if (d != null) Session.SetLabel(d[3]);

                OptimizeVolume(!IsActivePathInitial() /* if hard refine did not help much, also optimize boundary */,
                    a.gxy);
            }

            w.Stop();
            a.gyf = w.Elapsed.TotalSeconds;

            Session.Tick((int)MeshStage.REGUL, true);

            // saftey checks

            if (IsAborted() == false)
            {
                SetStepMessage(0u, "FINAL");

                if (e != null) e.AppendLine("...finalize");
                if (d != null) Session.SetLabel(d[4]);
            }

            if (a.gxv > 0.0)
            {
                // gxx is the smallest element score. A value below 1e-12 records an error and a
                // value below 0.01 records a warning, so a score under 1e-12 produces both.
                a.gxx = GetMinScore();

				if (a.gxx < 1.0e-12)
				{
					// GetFileName returns null when no symbol file is available, and the
					// concatenation then leaves that part of the message empty.
					StackTrace st2 = new StackTrace(true);
					var num_line2 = st2.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "=> In File: " + st2.GetFrame(0).GetFileName() + ": " + num_line2.ToString();
					msg += ": A degenerate Triangle is in the mesh";
					Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_DEGENERATED_ELEMENT, "Possible Degenerate Element(s) found (A<10^(-12)).",
						msg);
                }

				if (a.gxx < 0.01)
				{
					StackTrace st3 = new StackTrace(true);
					var num_line3 = st3.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "=> In File: " + st3.GetFrame(0).GetFileName() + ": " + num_line3.ToString();
					msg += ": This surface will be a challenge for downstream meshers";
					Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_SHAPE_QUALITY_WARNING, "Poor tessellation shape qualtiy identified.",
						msg);
				}
			}

			// An aborted run has its structures reset and gxx forced to 0.0, after the quality
			// messages above have already been recorded.
			if (IsAborted())
			{
				ResetStructures();
				a.gxx = 0.0;
			}

			// Initialize set to all nodes

			Update(keepHistory == true ? n1 : uint.MaxValue, true, keepHistory);

			// Distances are filled only when gwb is set and no break was requested.
			if ((Options.gwb == true) && (IsBreakRequested() == false)) FillDistances(a.gxk);

			if (Options.gwa == false) SyncNodeCoordinates();		// reverse direction of background elements

			// final check
			if (!CheckpointState(a, n1))
			{
				StackTrace st9 = new StackTrace(true);
				var num_line9 = st9.GetFrame(0).GetFileLineNumber() + 2;
				var msg = "In File: " + st9.GetFrame(0).GetFileName() + ": " + num_line9.ToString();
                msg += ": This mesh has invalid topology.";
				Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "INVALID Database",
					msg);
			}

			// finish up
			CompactMesh(a);

			// Maps the catalog back to the caller's numbering: ValidateBuffer now gets addEdges
			// and CopyMeshArrays gets indTris, the reverse of the preprocessing pair.
			if (enf_para)
			{
				ValidateBuffer(a.gwz, addEdges);
				CopyMeshArrays(a, indTris);
			}
		}

        /// <summary>
        /// Pipeline for ow.bax. Works from the element table gxa: makes orientation consistent,
        /// validates the elements on a PixelGrid, builds the distance function and regularizes,
        /// with no advancing front or refinement. Returns at once when gxa is empty.
        /// </summary>
        public void RunPreprocess(Configuration.ErrorCatalog a)
		{
			PixelGrid xr;
			Stopwatch w;

			if (a.gxa.IsEmpty()) return;

			SetStepMessage(0u, "FRONT");

			uint n1 = a.NodeData.GetColumns();

			w = new Stopwatch();

			// preprocessing
			ValidateNodes(a.NodeData);
			ValidateElements(a.gxa);

			// compute normals (uses build in normals to improve quality corners)
			a.gxv = ComputeEnergy() / 6.0;
            // A negative energy means reversed orientation. The adjacency rows are flipped and the
            // metric made positive (for example, -3 becomes 3), and flip is kept so the
            // orientation can be restored at the end.
            var flip = a.gxv < 0d;
            if (flip)
            {
				this.SyncNodeCoordinates();
                a.gxv = -a.gxv;
			}

            RebuildLabels();

			// A failed ValidateMatching records a data error in the session, but the pipeline
			// carries on.
			if (!ValidateMatching())
			{
				StackTrace st = new StackTrace(true);
				var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
				var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
				msg += ": Data Error as Normals could not be computed";
				Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_DATA_ERROR, "Invalid normals.", msg);
			}

			IsAborted();

			// point cloud frontal mesh
			CheckNodeLimit(a, false);

			if (IsBreakRequested() == false)
			{
				xr = new PixelGrid();

				if (a.gxf.IsEmpty() == false)
				{
					// When gxf is given, Tags is overwritten with gxf before the filtered
					// validation; otherwise the whole grid is validated and Tags is left as it
					// was.
					VectorKernels.CopyVectorAll(a.gxf, Tags);			// set element list to all elements

					PathSearch.ValidateGridFiltered(Adjacency, AdjacencyOrder,					// use frontal algo for meshing
						a.gxf, false, xr, Buffer);
				}
				else
				{
					PathSearch.ValidateGrid(Adjacency, AdjacencyOrder,					// use frontal algo for meshing
						xr, Buffer);
				}

				// SaveBoundaries runs only when CountFlagged finds at least one entry in xr.
				if (CountFlagged(xr, false) > 0u) SaveBoundaries(a.gwu);	// cleanup orientation

				ForwardIndex.Mark(a);
			}

			// establish element-node mapping
			RelaxMesh(a);

			// establish node-element distance function
			if (TryFixFaces(a.gwy))
			{
				ApplyCorrections();
			}

			// optional regulize mesh
			if (IsBreakRequested() == false)
			{
				ComputeGradient();
				AddRegions(a.gwx);
			}

			// gxw keeps the score from before regularization; gxx, read further down, holds the
			// score after it.
			a.gxw = ComputeMinScore(true);

			// gxy is handed to OptimizeVolume as the reference quality that decides its second
			// pass.
			a.gxy = ComputeQuality(Points, a.gwu);

			Session.Tick((int)MeshStage.INIT, true);

			// regularize/improve mesh
			w.Start();

			if ((Options.gwd > 0u) && (IsBreakRequested() == false))
			{
				SetStepMessage(0u, "REGUL");
				OptimizeVolume(!IsActivePathInitial(), a.gxy);
			}

			Session.Tick((int)MeshStage.REGUL, true);

			// The watch is started once and never reset in this method, so gyf covers the
			// regularization block and the tick after it.
			a.gyf = w.Elapsed.TotalSeconds;

			// saftey checks
			if (IsAborted() == false)
			{
				SetStepMessage(0u, "FINAL");
			}

			// Same thresholds as in RunFullPipeline, but applied without first requiring a
			// positive gxv.
			a.gxx = GetMinScore();
			if (a.gxx < 1.0e-12)
			{
				StackTrace st2 = new StackTrace(true);
				var num_line2 = st2.GetFrame(0).GetFileLineNumber() + 2;
				var msg = "=> In File: " + st2.GetFrame(0).GetFileName() + ": " + num_line2.ToString();
				msg += ": A degenerate Triangle is in the mesh";
				Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_DEGENERATED_ELEMENT, "Possible Degenerate Element(s) found (A<10^(-12)).",
					msg);
            }

			if (a.gxx < 0.01)
			{
				StackTrace st3 = new StackTrace(true);
				var num_line3 = st3.GetFrame(0).GetFileLineNumber() + 2;
				var msg = "=> In File: " + st3.GetFrame(0).GetFileName() + ": " + num_line3.ToString();
				msg += ": This surface will be a challenge for downstream meshers";
				Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_SHAPE_QUALITY_WARNING, "Poor tessellation shape qualtiy identified.",
					msg);
            }

			// Initialize set to all nodes
			Update(n1, true, true);

			if ((Options.gwb == true) && (IsBreakRequested() == false)) FillDistances(a.gxk);

			// Undoes the earlier flip, and runs once more when gwa is false; if both conditions
			// hold, orientation is reversed twice.
			if (flip)
				SyncNodeCoordinates();
			if (!Options.gwa)
				SyncNodeCoordinates();

			// final check
			if (!CheckpointState(a, 0u))
			{
				StackTrace st9 = new StackTrace(true);
				var num_line9 = st9.GetFrame(0).GetFileLineNumber() + 2;
				var msg = "In File: " + st9.GetFrame(0).GetFileName() + ": " + num_line9.ToString();
				msg += ": This mesh has invalid topology.";
				Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "INVALID Database",
					msg);
			}
		}

		/// <summary>
		/// Pipeline for ow.cax: node setup, a frontal Solve with 10.0 and 0.0, optional point
		/// insertion and edge recovery when gvr is set, statistics, a PolishMesh with gwd
		/// iterations, then Update and the topology check. No renumbering, distance function or
		/// refinement takes place.
		/// </summary>
		public void RunFrontal(Configuration.ErrorCatalog a)
		{
			// set local variables
			Stopwatch w = new Stopwatch();

			uint n1 = a.NodeData.GetColumns();			// original nbr of nodes
			w.Start();

			// preprocessing

			ValidateNodes(a.NodeData);
			CheckNodeLimit(a, false);

			Session.Tick((int)MeshStage.INIT, true);

			// This solve reports its progress through the FRONT sub-context; INIT was ticked just
			// before.
			Solve(a.gxz, a.gya, 10.0, 0.0, Session.CreateIndexedSubContext((int)MeshStage.FRONT));

			// mesh me appropriately

			if (Options.gvr == true && (IsBreakRequested() == false))
			{
				// InsertPoints drops its own active edge list; RecoverEdges uses n1 to tell
				// original nodes apart from those added since.
				InsertPoints(a);
				RecoverEdges(n1);
			}

			// get all normals
			RefreshComponents();
			a.gxv = ComputeEnergy() / 6.0;

			this.CollectNeighborLabels();
			ReportWarnings(a);

			// check if error with base mesh
			if (Session.GetErrorCode() == Configuration.ErrorCatalog.ErrorCodes.CM2_NODE_ERROR ||
				Session.GetErrorCode() == Configuration.ErrorCatalog.ErrorCodes.CM2_EDGE_ERROR)
			{
				Session.ClearError();
			}

			a.gyd = w.Elapsed.TotalSeconds;

			Session.Tick((int)MeshStage.FRONT, true);

			// modify the structure (refine and regularize)

			// regularize mesh
			w.Start();

			if ((Options.gwd > 0u) && (IsBreakRequested() == false))
			{
				SetStepMessage(0u, "REGUL");
				// Unlike the other pipelines, gwd is used directly as the PolishMesh iteration
				// count.
				PolishMesh(Options.gwd);
			}

			Session.Tick((int)MeshStage.REGUL, true);

			a.gyf = w.Elapsed.TotalSeconds;

			// saftey checks
			if (IsAborted() == false)
			{
				SetStepMessage(0u, "FINAL");
			}

			// An abort resets structures and zeroes gxv, and gxx is still read after Update from
			// whatever state remains.
			if (IsAborted())
			{
				ResetStructures();
				a.gxv = 0.0;
			}

			Update(n1, true, true);

			a.gxx = GetMinScore();
			if (!CheckpointState(a, n1))
			{
				StackTrace st = new StackTrace(true);
				var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
				var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
				msg += ": This mesh has invalid topology.";
				Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "INVALID Database",
					msg);
			}
		}

        /// <summary>
        /// Loads the node table into the solver. A failed TryAddPoints records a memory error
        /// without throwing, so callers continue and the error takes effect later through
        /// IsAborted.
        /// </summary>
        public void ValidateNodes(Geometry2 a)
        {
            if (!TryAddPoints(a))
            {
                StackTrace st = new StackTrace(true);
                var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
                var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
                msg += ": Could Not Allocate Memory for Frontal Mesh";
                Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "Cannot reserve space for Frontal Mesh Triangles",
                    msg);
            }
        }

        /// <summary>
        /// Same as ValidateNodes, but it passes a new BoundedWork and the index list b;
        /// RunFullPipeline supplies indTris from ExtendTopology here.
        /// </summary>
        public void ValidateNodesAgainst(Geometry2 a, UIntVector b)
        {
            if (!TryAddPoints(a, new BoundedWork(), b))
            {
                StackTrace st = new StackTrace(true);
                var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
                var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
                msg += ": Could Not Allocate Memory for Frontal Mesh";
                Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "Cannot reserve space for Frontal Mesh Triangles",
                    msg);
            }
		}

        /// <summary>
        /// Reserves room for the element grid a through EnsureCapacity; a failure records a memory
        /// error and the caller goes on.
        /// </summary>
        public void ValidateElements(PixelGrid a)
        {
	        if (!EnsureCapacity(a, 0))
	        {
		        StackTrace st = new StackTrace(true);
		        var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
		        var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
                msg += ": Could Not Allocate Memory for Frontal Mesh";
                Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "Cannot reserve space for Frontal Mesh Triangles",
			        msg);
	        }
        }

        /// <summary>
        /// Does nothing after a break request; otherwise the node count in NodesBefore is compared with the
        /// limit in gwc.
        /// </summary>
        public void CheckNodeLimit(Configuration.ErrorCatalog a, bool b)
        {
            if (IsBreakRequested()) return;

            // EnqueueCandidate runs first, and NodesBefore is compared after it. A count equal to
            // gwc passes; only a larger one is an error (gwc 1000 with 1001 nodes fails).
            EnqueueCandidate(a, b);

            if (a.NodesBefore > Options.gwc)
            {
                StackTrace st = new StackTrace(true);
                var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
                var msg = "=> In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
                msg += ": The number of grid points allowed has been set too low";
                Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_NODES_LIMIT_ERROR, "Hit Allowed Limit of Grid Points, Need larger number",
                    msg);
            }
        }

        /// <summary>
        /// Rebuilds Values from scratch with one slot per point column, from a BoundaryAssembler
        /// result and a.gwz. On allocation failure a memory error is recorded and Values is left
        /// cleared.
        /// </summary>
        public void SmoothMesh(Configuration.ErrorCatalog a)
        {
            // set local variables
            IDoubleVector n2e;
            BoundaryAssembler dfunc = new BoundaryAssembler(4.0);

            n2e = new IDoubleVector();

            // check for user break
            if (IsBreakRequested()) return;

            Values.Clear();

            if (!Values.ClearAt(Points.GetColumns()))
            {
                StackTrace st = new StackTrace(true);
                var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
                var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
                msg += ": Could Not Allocate Memory for the Distance Function";
                Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "Cannot reserve space for Distance Function",
                    msg);
                return;
            }

            dfunc.Compute(Points, a, n2e);
            Values.CopyFrom(n2e, Values);
            Values.CopyFrom(a.gwz, Values);
        }

        /// <summary>
        /// Builds a copy b of the catalog whose gwu and FaceData are reassembled from selected rows
        /// of a, reruns SmoothMesh on that copy, and stores the quality of the reduced triangle
        /// table in a.gxy.
        /// </summary>
        public void RebuildBoundaries(Configuration.ErrorCatalog a)
	    {
		    UIntVector activeBedges = a.gxb;
		    UIntVector activeBndedges = a.gxc;

		    Configuration.ErrorCatalog b = new Configuration.ErrorCatalog(a);
		    UIntVector n2n = new UIntVector();

		    // check for user break
		    if (IsBreakRequested()) return;

		    b.gwu.Reset();
            b.FaceData.Reset();

            // This first resize, to the smaller of the two table heights, only serves as the
            // allocation check; the vector is resized again for each table below.
            var ok = n2n.Resize(Math.Min(a.gwu.GetHeight(),
                a.FaceData.GetHeight()));

		    if (!ok)
		    {
			    // something is wrong, out of memory
			    StackTrace st = new StackTrace(true);
			    var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
			    var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
			    msg += ": Could Not Allocate Memory for the Distance Function";
			    Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "Cannot reserve space for Distance Function",
				    msg);
		    }

		    if (!ok) return;

		    n2n.Resize(a.gwu.GetHeight());

            // n2n starts as 0, 1, ... up to the height minus one (for a height of 4: 0, 1, 2, 3)
            // and is merged with the row list from gxb before rows are picked.
            ArrayFiller.FillSequential(n2n, 0u, n2n.GetLength());
            n2n.Resize(MeshUtilities2.MergeUnique(n2n.GetBaseOffset(), n2n.GetEndOffset(), n2n, activeBedges.GetBaseOffset(), activeBedges.GetEndOffset(),
                activeBedges) - n2n.GetBaseOffset());

		    MatrixKernels.MultiplyIndexed(a.gwu, n2n, b.gwu);				// pick out corresponding nodes from other side

		    n2n.Resize(a.FaceData.GetHeight());

            ArrayFiller.FillSequential(n2n, 0u, n2n.GetLength());
            n2n.Resize(MeshUtilities2.MergeUnique(n2n.GetBaseOffset(), n2n.GetEndOffset(), n2n, activeBndedges.GetBaseOffset(), activeBndedges.GetEndOffset(),
                activeBndedges) - n2n.GetBaseOffset());

		    MatrixKernels.MultiplyIndexed(a.FaceData, n2n, b.FaceData);

		    // SmoothMesh here refills Values from the reduced copy, replacing the distance
		    // function built earlier from the full tables.
		    SmoothMesh(b);

            a.gxy = ComputeQuality(Points, b.gwu);
	    }

	    /// <summary>
	    /// Same allocation and copy sequence as SmoothMesh, but the distances come from
	    /// BoundaryAssembler.ComputeChecked with a walker from CreateWalker(true); only a.gwz is
	    /// read from a.
	    /// </summary>
	    public void RelaxMesh(Configuration.ErrorCatalog a)
	    {
		    BoundaryAssembler dfunc = new BoundaryAssembler(4.0);
		    IDoubleVector n2e;

		    TriangleEdgeOptimizer sing = CreateWalker(true);
		    n2e = new IDoubleVector();

		    // check for user break
		    if (IsBreakRequested()) return;

		    Values.Clear();

		    if (!Values.ClearAt(Points.GetColumns()))
		    {
			    // something is wrong, out of memory
			    StackTrace st = new StackTrace(true);
			    var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
			    var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
			    msg += ": Could Not Allocate Memory for the Distance Function";
			    Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "Cannot reserve space for Distance Function",
				    msg);
                return;
            }
            else
            {
	            BoundaryAssembler.ComputeChecked(Points, sing, n2e);					// compute nearest distances
				Values.CopyFrom(n2e, Values);  					// invert node-elem distance function
				Values.CopyFrom(a.gwz, Values);              // invert elem-bedge distance function
            }
	    }

	    /// <summary>
	    /// The reconstructor receives the capacity left under gwc as its target and the dirty nodes
	    /// from b, then RunSamples refines in the REFINE sub-context. A target count of 0
	    /// afterwards is reported as a node-limit warning, not an error, so the refined mesh is
	    /// kept.
	    /// </summary>
	    public void FinalizeOutput(MeshReconstructor a, UIntVector b)
	    {
		    // check for external break
		    if (IsBreakRequested()) return;

		    a.SetTargetCount(GetRemainingCapacity(Options.gwc));
		    a.CollectDirtyNodes(b);

		    RunSamples(a, Session.CreateIndexedSubContext((int)MeshStage.REFINE));		// MAIN REFINEMENT DRIVER

		    if (a.GetTargetCount() == 0)
		    {
			    StackTrace st2 = new StackTrace(true);
			    var num_line2 = st2.GetFrame(0).GetFileLineNumber() + 2;
			    var msg = "=> In File: " + st2.GetFrame(0).GetFileName() + ": " + num_line2.ToString();
			    msg += ": The number of nodes needed for refinement exceeds the limit";
			    Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_NODES_LIMIT_WARNING, "Number of grid points exceeds Limit",
				    msg);
		    }
	    }

	    /// <summary>
	    /// Swaps the second and third entries of every four-entry row in Adjacency and
	    /// AdjacencyOrder, for example row 5, 8, 9, x becomes 5, 9, 8, x. The row count comes from
	    /// Adjacency.GetHeight for both arrays. Calling it twice restores the original order, which
	    /// RunPreprocess relies on when it undoes its flip.
	    /// </summary>
	    public void SyncNodeCoordinates()
	    {
            var nelems = Adjacency.GetHeight();
            var index = Adjacency.GetBaseOffset();
            var index1 = AdjacencyOrder.GetBaseOffset();
            var e = 0u;

            while (e < nelems)
		    {
                ArrayFiller.Swap(index + 1u,
                    index + 2u, Adjacency);
			    e++;
			    index += 4u;
		    }

		    e = 0u;

		    while (e < nelems)
		    {
                ArrayFiller.Swap(index1 + 1u,
                    index1 + 2u, AdjacencyOrder);
			    e++;
			    index1 += 4u;
		    }
	    }

        /// <summary>
        /// Estimates how many elements refinement needs and reserves room through CanLink, where a
        /// is the surviving original-node count passed in by RunFullPipeline. On failure it retries
        /// once with gradation double.MaxValue, and a second failure records a memory error.
        /// </summary>
        public void ComputeBudget(uint a)
        {
	        uint nbrElem;
	        uint nbrElemLimit;
	        Sample condReal;

	        // local
	        uint n1 = ForwardIndex.GetCount();
	        uint n2 = GetNodeCount() - CountActiveNodes();

	        condReal = new Sample(Options.gwe);
	        nbrElem = 0u;

	        if (IsBreakRequested()) return;

	        EstimateCount(Options.gwf, condReal, ref nbrElem);

	        // choose pretty big size for refinement (since density func might have large gradient)
	        nbrElem = (uint)(1.2 * nbrElem);

	        // not more than max
	        nbrElemLimit = (uint)(MeshUtilities.RoundHalfUp(nbrElem * TetraElement.nud() + 0.5 * n1));
	        // Example: an estimate of 100 becomes 120 after the 1.2 factor, and 7 becomes 8
	        // because the cast truncates 8.4. A limit above gwc is clamped to gwc, and nbrElem is
	        // then derived back from it by dividing by TetraElement.nud().
	        if (nbrElemLimit > Options.gwc)
	        {
		        nbrElemLimit = Options.gwc;
		        nbrElem = (uint)(nbrElemLimit / TetraElement.nud());
	        }

	        // commit
	        var success = CanLink(nbrElemLimit + a, n2 + nbrElem);

	        // if not succesfull, choose moderate gradation factor
	        if (!success && (Options.gwf < double.MaxValue) && condReal.IsFinite())
	        {
		        // The retry happens only when the first estimate used a finite gradation and the
		        // size sample is finite; its limit is truncated rather than rounded with
		        // RoundHalfUp.
		        EstimateCount(double.MaxValue, condReal, ref nbrElem);

		        // choose pretty big size for refinement (since density func might have large gradient)
		        nbrElem = (uint)(1.2 * nbrElem);

		        // not more than max
		        nbrElemLimit = (uint)(nbrElem * TetraElement.nud() + 0.5 * n1);
		        if (nbrElemLimit > Options.gwc)
		        {
			        nbrElemLimit = Options.gwc;
			        nbrElem = (uint)(nbrElemLimit / TetraElement.nud());
		        }

		        // commit
		        success = CanLink(nbrElemLimit + a, n2 + nbrElem);
	        }

	        // ensure correct space available
	        if (!success)
	        {
		        StackTrace st4 = new StackTrace(true);
		        var num_line4 = st4.GetFrame(0).GetFileLineNumber() + 2;
		        var msg = "In File: " + st4.GetFrame(0).GetFileName() + ": " + num_line4.ToString();
                msg += ": Could Not Allocate Memory";
                Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "Cannot reserve space for Mesh Refinement", 
                    msg);
            }
        }

        /// <summary>
        /// Delegates the estimate to an AssignmentSolver built on this instance; c carries the
        /// result back by reference.
        /// </summary>
        public void EstimateCount(double a, Sample b, ref uint c)
        {
            // subdivision limits
            AssignmentSolver bt = new AssignmentSolver(this);
		    bt.ComputeAssignment(a, b, ref c);
	    }

        /// <summary>
        /// Returns false without work after a break or when a is empty. Otherwise TryBuildPath gets
        /// a zero-filled integer vector with one entry per row of a, and its result decides whether
        /// ApplyCorrections runs.
        /// </summary>
        public bool TryFixFaces(PixelGrid a)
	    {
		    // check for user break
		    if (IsBreakRequested() || a.IsEmpty()) return false;

		    return TryBuildPath(a, new IIntVector(a.GetHeight(), 0));
	    }

    	/// <summary>
    	/// Does nothing after a break or when no active path exists. Otherwise the labeled entries
    	/// are collected and pruned into n2n, then handed to the active path together with a
    	/// Geometry2 built from Points.
    	/// </summary>
    	public void ApplyCorrections()
	    {
		    if (IsBreakRequested() || GetActivePath() == null) return;

		    UIntVector n2n = new UIntVector();

		    CollectLabeled(n2n);

	        PruneUnlabeled(n2n);

            GetActivePath().tii(new Geometry2(Points), n2n);
	    }

        /// <summary>
        /// Selects matching entries into mapM2G. If any remain after pruning, it either fills their
        /// Values with the finite size from gwe and subdivides them with ExecuteSplit using
        /// gradation gwf, or hands them to bsy.xpp when the size is not finite. Returns the
        /// selection count.
        /// </summary>
        public uint MeshTetrahedra(Configuration.MeshSource a)
	    {
		    // set local variables
		    uint n1;
		    Sample condReal;

		    if (IsBreakRequested()) return 0u;

		    condReal = new Sample(Options.gwe);

		    UIntVector mapM2G = new UIntVector();
            CollectMatching(false, mapM2G.GetBaseOffset(), ref mapM2G);
            PruneUnlabeled(mapM2G);

		    n1 = mapM2G.GetLength();

		    if (mapM2G.IsEmpty()) return 0u;

		    if (condReal.IsFinite())
		    {
			    // Values at the selected entries are set before the split reads them through
			    // GetValues().
			    GetValues().FillSelection(mapM2G, (double)condReal);

			    // do subdivision
                SolverDispatch.ExecuteSplit(GetPoints(), GetAdjacency(), Cm2ElementType.CM2_TETRA4, mapM2G, false,
				    0, Options.gwf, GetValues());
		    }
		    else
		    {
			    bsy.xpp(mapM2G, this, a);
		    }

		    return n1;
	    }

        /// <summary>
        /// Point insertion for frontal mode. The optimizer gets a limit of 0, and the edge list it
        /// fills is local and dropped on return. Nothing is done when a.Error holds a license, data
        /// or mode error, or after a break.
        /// </summary>
        public void InsertPoints(Configuration.ErrorCatalog a)
	    {
		    // set local variables
		    MeshOptimizer biv = new MeshOptimizer(this, 0u,						// 0 maximum => calculate reliable value
                Session.CreateIndexedSubContext((int)MeshStage.ENFORC));

            UIntVector actEdges = new UIntVector();

		    if ((a.Error == Configuration.ErrorCatalog.ErrorCodes.CM2_LICENSE_ERROR) || (a.Error == Configuration.ErrorCatalog.ErrorCodes.CM2_DATA_ERROR) ||
			    (a.Error == Configuration.ErrorCatalog.ErrorCodes.CM2_MODE_ERROR))
		    {
			    return;
		    }

		    // check external break
		    if (IsBreakRequested()) return;

		    // enforce acuteness
		    biv.Remesh(a.gwu, a.FaceData, a.NodeFlags, actEdges);
	    }

	    public void InsertPointsInto(Configuration.ErrorCatalog a, UIntVector b)
	    {
		    // set local variables
		    uint nel2 = CountLabeledNodes();

		    // Remaining capacity saturates at 0: gwc 1000 with 300 labeled nodes gives 700, while
		    // 1200 labeled nodes give 0 instead of wrapping around.
		    uint nbrElemLimit = Options.gwc - Math.Min(Options.gwc, nel2);

		    MeshOptimizer biv = new MeshOptimizer(this, nbrElemLimit,
			    Session.CreateIndexedSubContext((int)MeshStage.ENFORC));

		    // b is cleared before the early returns, so the caller sees an empty list whenever
		    // insertion is skipped.
		    b.Clear();

		    if ((a.Error == Configuration.ErrorCatalog.ErrorCodes.CM2_LICENSE_ERROR) || (a.Error == Configuration.ErrorCatalog.ErrorCodes.CM2_DATA_ERROR) ||
			    (a.Error == Configuration.ErrorCatalog.ErrorCodes.CM2_MODE_ERROR))
		    {
			    return;
		    }

		    // check external break
		    if (IsBreakRequested()) return;

		    // enforce acuteness
		    biv.Remesh(a.gwu, a.FaceData, a.NodeFlags, b);
	    }

	    /// <summary>
	    /// Repairs triangle fans: collects the nodes of faces with no common node, then smooths the
	    /// triangles around them until the measure drops to 2.0 or below or stops decreasing.
	    /// </summary>
	    public void OptimizeSurface(Configuration.ErrorCatalog a)
	    {
		    // set local storage
		    UIntVector actVert = new UIntVector();
		    UIntVector n2nTri = new UIntVector();
		    UIntVector actTri = new UIntVector();
		    UIntVector activeVert2Fix = new UIntVector();

		    GraphRefiner fro = new GraphRefiner(this,						// input
			    Session.CreateWeightedSubContext(0.0, 0u),				// statistics/abort
			    false,					// flexible
			    false,							// backgroundMesh
			    false);

		    MeshCleaner splineIt = new MeshCleaner(this,						// input
                Session.CreateIndexedSubContext((int)MeshStage.ENFORC));       // abort

		    UIntVector activeBedges2Fix = new UIntVector();       // exterior boundary edges to fix?
		    uint face_recover_iterations = 0;

		    if (IsBreakRequested()) return;

		    // Counter is cleared before IndexCollector uses it to gather, into actVert, the nodes
		    // of faces for which no common node was found.
		    Counter.Clear();

		    for (uint i = 0; i < a.gwu.GetHeight(); i++)
		    {
			    Triangle4 elem = new Triangle4(a.gwu.RowOffset(i), a.gwu);

			    // face_recover_iterations and activeBedges2Fix are passed by reference and carried
			    // across all faces; the list is later handed to EvaluateCandidates.
			    var found = TryFindCommonNode(elem,
						    ref face_recover_iterations,
						    activeBedges2Fix);

			    if (!found)
			    {
				    MeshUtilities.kyy(0u,
					    (uint)(elem.GetIndices().Length),
					    elem.GetIndices(),
					    new MeshUtilities2.IndexCollector(actVert, Counter));
			    }
		    }

		    fro.SetTolerance(1.0);

		    // control parameters to determine appropriate speed of iterative fixing
		    double TargetSmoothingAreaRatio = 1.05;       // allow now and then a larger area than average when flipping for better shape
		    double SmoothingBarrier = 2.0;       // keep iterating while the measure stays above this

		    // execute smoothing: face tri badly corrupted must be hidden first

		    double measure = double.MaxValue;
		    // Example: pass measures 3.5, 2.8 and 2.9 stop after the third pass, since 2.9 is not
		    // below 2.8, while a first pass measuring 1.7 stops at once. Starting from
		    // double.MaxValue lets a first result above 2.0 continue.
		    double previousMeasure;

		    // Passes end when the measure drops to SmoothingBarrier or below, or when a pass no
		    // longer lowers it.
		    do
		    {
                uint numTrisSmoothed = 0;
                uint numPatchesSmoothed = 0;
                bool CreateDesignEdges = false;

                // (re)set dependent/independent tri set

                actTri.Clear();

			    for (uint v = actVert.GetBaseOffset(); v != actVert.GetEndOffset(); v++)
			    {
				    var node = actVert.GetValueAt(v);
				    ComputeNeighborhood2(node, n2nTri, ref CreateDesignEdges, uint.MaxValue);
				    ArrayFiller.CopyRange(n2nTri.GetBaseOffset(), n2nTri.GetEndOffset(), n2nTri, actTri.GetBaseOffset(), actTri);
			    }

                // Counter is cleared again so CompactUnmarked starts without marks when it shrinks
                // actTri to its kept entries.
                Counter.Clear();
			    actTri.Resize(MeshUtilities2.CompactUnmarked(actTri.GetBaseOffset(), actTri.GetEndOffset(), actTri, Counter) - actTri.GetBaseOffset());

                // do smoothing

                previousMeasure = measure;
                measure = fro.EvaluateCandidates(actTri,      // independent edge nodes
				    0.0,                // defaults for p1,p2,km
				    double.MaxValue,
				    5u,                           // k=5
				    false,                        // no global area smoothing first
				    false,                        // no variable length edge smoothing
				    1.05,
				    TargetSmoothingAreaRatio,     // allow now and then a larger area than average when flipping for better shape
				    activeVert2Fix,
				    ref numTrisSmoothed,
				    ref numPatchesSmoothed,
				    activeBedges2Fix);

            } while (measure > SmoothingBarrier && measure < previousMeasure);

            // clean of any hidden elements as they may blow up later in line set check

            RemapNodes();

		    // unhide/copy mesh back if not already/also since pos coordinates may have changed during above process

		    splineIt.Repair(a.gwu);
	    }

	    /// <summary>
	    /// Rebuilds the lists gxb, gxc, gxd and gxe from the current mesh, then turns them and the
	    /// BackwardIndex counts into session errors (only when gvr is true) and warnings. When
	    /// a.Error already holds a license, data, mode or memory error, it returns before clearing
	    /// anything, so the lists keep their previous contents.
	    /// </summary>
	    public void ReportWarnings(Configuration.ErrorCatalog a)
	    {
		    // set local variables
		    uint i, e;
		    Triangle4 elem;
		    uint nelem_init, nbnd_init;
		    UIntVector nonProjected;
		    uint deg_elements;
		    Segment2 be;

		    nelem_init = a.gwu.GetHeight();
		    nbnd_init = a.FaceData.GetHeight();

		    deg_elements = 0u;
		    nonProjected = new UIntVector();

		    // dont't do this if we failed
		    if (a.Error == Configuration.ErrorCatalog.ErrorCodes.CM2_LICENSE_ERROR ||
			    a.Error == Configuration.ErrorCatalog.ErrorCodes.CM2_DATA_ERROR ||
			    a.Error == Configuration.ErrorCatalog.ErrorCodes.CM2_MODE_ERROR ||
			    a.Error == Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR)
		    {
			    return;
		    }

		    // init statistics
		    a.gxe.Clear();
		    a.gxb.Clear();
		    a.gxc.Clear();
		    a.gxd.Clear();

			// search all elements
			for (i = 0u; i < nelem_init; i++)
		    {
				// get element
				elem = new Triangle4(a.gwu.RowOffset(i), a.gwu);

                // don't count those we ignore
                if (!elem.HasDistinctNodes())
                {
                    // Triangles with repeated nodes are left out of every list.
                    continue;
                }

                // count element
				if (HasCandidates(elem, nonProjected) == false)		// all nodes on surface
				{
					// gxb collects triangles for which HasCandidates found none. Those with no
					// non-projected nodes and no design entry also count toward deg_elements,
					// which selects the warning branch below.
					a.gxb.Append(i);
					if ((nonProjected.IsEmpty() == true) &&
						(BackwardIndex.ContainsElement(elem) == false))		// not for design geom
					{
						deg_elements++;
					}
				}

				if (BackwardIndex.ContainsElement(elem))								// design geom edges
				{
					a.gxe.Append(i);
				}
			}

			// search all boundary edges
			for (e = 0; e < nbnd_init; e++)
		    {
				// get element
				be = new Segment2(a.FaceData.RowOffset(e), a.FaceData);

				// count element
				if (be.HasDistinctNodes() && HasEdgeCandidates(be, nonProjected) == false)	// all nodes on surface
				{
					a.gxc.Append(e);
				}
			}

			// search all nodes
			uint n1 = GetForwardIndex().GetLength();

            for (var h = 0u; h < n1; h++)
			{
				// Only nodes set in the forward index are considered; a node whose label is not
				// active goes into gxd.
				if (!GetForwardIndex().IsSet(h)) continue;

				if (IsActiveNode(Labels.GetValueAt(h)) == false)					// all nodes on surface
				{
					a.gxd.Append(h);
				}
			}

			// error messages
			if (Options.gvr == true)
			{
				// With gvr true, each BackwardIndex finding is recorded both as an error here and
				// as a warning below.
				if (BackwardIndex.GetCount() > 0)
				{
					StackTrace st = new StackTrace(true);
					var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
					msg += ": Some surface node(s) of the mesh are not on the geometry";
					Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_NODE_ERROR, "Discarded node error in mesh.",
						msg);
				}

				if (BackwardIndex.GetPrimaryPairs().Count != 0)
				{
					StackTrace st3 = new StackTrace(true);
					var num_line3 = st3.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "In File: " + st3.GetFrame(0).GetFileName() + ": " + num_line3.ToString();
					msg += ": Some surface edge(s) of the mesh are not on the geometry";
					Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_EDGE_ERROR, "Discared edge error in mesh.",
						msg);
				}

				if (BackwardIndex.GetPrimaryElements().Count != 0)
				{
					StackTrace st4 = new StackTrace(true);
					var num_line4 = st4.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "In File: " + st4.GetFrame(0).GetFileName() + ": " + num_line4.ToString();
					msg += ": Some face(s) of the mesh are not on the geometry";
					Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_FACE_ERROR, "Discarded face error in mesh.",
						msg);
				}
			}

			// warning messages
			if (BackwardIndex.GetCount() > 0)
			{
				StackTrace st = new StackTrace(true);
				var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
				var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
                msg += ": Some surface node(s) of the mesh are not on the geometry";
                Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_NODE_DISCARDED, "Discarded node(s) in mesh.",
                    msg);
			}

			if (BackwardIndex.GetPrimaryPairs().Count != 0)
			{
				StackTrace st3 = new StackTrace(true);
				var num_line3 = st3.GetFrame(0).GetFileLineNumber() + 2;
				var msg = "In File: " + st3.GetFrame(0).GetFileName() + ": " + num_line3.ToString();
				msg += ": Some surface edge(s) of the mesh are not on the geometry";
				Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_EDGE_DISCARDED, "Discarded edge(s) in mesh.",
					msg);
			}

			if (BackwardIndex.GetPrimaryElements().Count != 0)
			{
				Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_FACE_DISCARDED, "Discarded face(s) in mesh.",
					"Some face(s) of the mesh are not on the geometry");
			}

			// other warning messages
			if (deg_elements == 0)
			{
				// data incomplete or poorly specified
				if (a.gwu.IsEmpty() == false && (a.gxv == 0.0))
				{
					// Reached when the triangle table is non-empty and gxv is exactly 0.0; both
					// callers compute gxv before calling this method.
					StackTrace st4 = new StackTrace(true);
					var num_line4 = st4.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "=> In File: " + st4.GetFrame(0).GetFileName() + ": " + num_line4.ToString();
					msg += ": Boundary tesselatation was discarded since it does not match the tri quality metrics";
					Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_BOUNDARY_WARNING, "Boundary tesselatation was discarded.",msg);
				}

				if (a.gxb.IsEmpty() == false)
				{
					StackTrace st5 = new StackTrace(true);
					var num_line5 = st5.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "In File: " + st5.GetFrame(0).GetFileName() + ": " + num_line5.ToString();
					msg += ": Face mesh pieces were so bad they were discarded";
					Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_FACE_DISCARDED, "Discarded face(s) in mesh.",
						msg);
				}

				if (a.gxc.IsEmpty() == false)
				{
					StackTrace st6 = new StackTrace(true);
					var num_line6 = st6.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "In File: " + st6.GetFrame(0).GetFileName() + ": " + num_line6.ToString();
					msg += ": Boundary edges were so bad they were discarded";
					Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_EDGE_DISCARDED, "Discarded edge(s) in mesh.",
						msg);
				}

				if (a.gxd.IsEmpty() == false)
				{
					StackTrace st7 = new StackTrace(true);
					var num_line7 = st7.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "In File: " + st7.GetFrame(0).GetFileName() + ": " + num_line7.ToString();
					msg += ": Surface Nodes were so bad they were discarded";
					Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_NODE_DISCARDED, "Discarded node(s) in mesh.",msg);
				}
			}
			else
			{
				// data was specified with errors
				if (a.gxb.IsEmpty() == false)
				{
					StackTrace st7 = new StackTrace(true);
					var num_line7 = st7.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "In File: " + st7.GetFrame(0).GetFileName() + ": " + num_line7.ToString();
					msg += ": Face mesh pieces were so bad they were discarded";
					Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_FACE_DISCARDED, "Discarded face(s) in mesh.",
						msg);
				}

				if (a.gxc.IsEmpty() == false)
				{
					StackTrace st8 = new StackTrace(true);
					var num_line8 = st8.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "In File: " + st8.GetFrame(0).GetFileName() + ": " + num_line8.ToString();
					msg += ": Boundary edges were so bad they were discarded";
					Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_EDGE_DISCARDED, "Discarded edge(s) in mesh.",
						msg);
				}

				if (a.gxd.IsEmpty() == false)
				{
					StackTrace st9 = new StackTrace(true);
					var num_line9 = st9.GetFrame(0).GetFileLineNumber() + 2;
					var msg = "In File: " + st9.GetFrame(0).GetFileName() + ": " + num_line9.ToString();
					msg += ": Surface Nodes were so bad they were discarded";
					Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_NODE_DISCARDED, "Discarded node(s) in mesh.",
						msg);
				}
			}

			if (a.gwu.IsEmpty() == false)
		    {
			    // gyc is the count returned by reference from SplitInto; RunFrontal does not call
			    // SplitInto, so there gyc keeps whatever value a brought in.
			    if (a.gyc == 0)
			    {
				    // means there were no boundary edges in whole mesh
				    StackTrace st10 = new StackTrace(true);
				    var num_line10 = st10.GetFrame(0).GetFileLineNumber() + 2;
				    var msg = "=> In File: " + st10.GetFrame(0).GetFileName() + ": " + num_line10.ToString();
				    msg += ": This mesh has no boundary - make sure you are intending to mesh a *surface* and not a volume";
				    Session.SetInterruptCode(Configuration.ErrorCatalog.MeshWarning.CM2_BOUNDARY_WARNING, "Mesh has no Boundary",
					    msg);
                }
		    }
        }

        /// <summary>
        /// Improves elements around frontier nodes. For each frontier node, its neighbors are
        /// scored by -Measure and tried in CostOrder, and GenerateShell proposes replacements until
        /// the worst measure among shell edges touching nodes numbered a or above drops below the
        /// starting one; TryReassign then commits. Whole sweeps repeat while any commit succeeds.
        /// </summary>
        public void RecoverEdges(uint a)
        {
	        // set local variables
	        UIntVector n2nTri, actTri, effTri2Update;
	        List<Tuple<double, uint>> scoredTris;
	        double mq, scr;
	        uint i, n, j, s;
	        uint node, smooth_tri_id;
	        BitArray isset;
	        uint worse_elem_id;
	        bool istop;
	        PixelGrid neigh_tris, shell_tris;
	        IDoubleVector neigh_tri2node_map;
	        Segment2 base_tri;
	        bool smoothingSucceded;

	        ShellGenerator combin = new ShellGenerator();
	        MetricMode lol = new MetricMode(this, 1.0, false);

	        // defaults

	        n2nTri = new UIntVector();
	        effTri2Update = new UIntVector();
	        actTri = new UIntVector();
	        neigh_tris = new PixelGrid();
	        shell_tris = new PixelGrid();
	        neigh_tri2node_map = new IDoubleVector();

	        // scored tris
	        scoredTris = new List<Tuple<double, uint>>();
	        base_tri = new Segment2();

	        // temaninng storage
	        isset = new BitArray(32);
	        SolverBase2 neighbourhoodStorage = new SolverBase2();

	        ElementSetTracker signs = new ElementSetTracker(new TetraElement(), true);

	        worse_elem_id = 0u;

	        var halting = false;
	        do
	        {
		        smoothingSucceded = false;

		        for (n = 0; n < Frontier.GetLength(); n++)
		        {
			        base_tri.SetNodeAt(0u, Frontier.GetValueAt(n));				// node
			        node = Frontier.GetValueAt(n);

			        // get starting elements

			        ComputeNeighborhood2(node, n2nTri, ref halting, uint.MaxValue);

			        Counter.Clear();
			        // Counter is refilled with the frontier nodes before the neighbors are copied
			        // into actTri through an IndexCollector that uses it.
			        Counter.MarkSet(Frontier.GetBaseOffset(), Frontier.GetEndOffset(), Frontier);

                    actTri.Clear();
			        CopyNeighbors(n2nTri, actTri.GetBaseOffset(), MeshUtilities2.IndexCollector.Create(actTri, Counter));

			        // sort starting elements by aspect ratio

			        scoredTris.Clear();

			        for (i = actTri.GetBaseOffset(); i != actTri.GetEndOffset(); i++)
			        {
				        if (i >= a) IsNodeFlagged(actTri.GetValueAt(i));				// for refine we also need to move the nodes of surface elms

				        // get minimum quality
				        base_tri.SetNodeAt(1u, actTri.GetValueAt(i));
				        mq = base_tri.Measure(Points);                    // aspect ratio

				        // Storing -mq turns a larger measure into a smaller key; the original
				        // measure is recovered later as -Item1.
				        scoredTris.Add(new Tuple<double, uint>(-mq, actTri.GetValueAt(i)));
			        }

			        scoredTris.Sort(new CostOrder());

			        // try suitable tets/tris

			        for (j = 0u; j != scoredTris.Count; j++)							// try element in worst to best order
			        {
				        // smooth_tri_id is assigned inside the constructor call and then reused by
				        // GenerateShell below.
				        base_tri = new Segment2(node, smooth_tri_id = scoredTris[(int)j].Item2);
				        ComputeEdge2(base_tri, n2nTri, actTri,
                            ref halting, uint.MaxValue);

				        isset.SetAll(false);
				        istop = false;
				        while (!istop)
				        {
					        double totalArea = 1.0e-12;

					        combin.GenerateShell(node, smooth_tri_id,
						        actTri,               // possible edges
						        lol,                     // weights
						        neighbourhoodStorage,
						        isset,
						        signs,
						        ref worse_elem_id,
						        neigh_tris,
						        shell_tris,
						        neigh_tri2node_map, ref totalArea);

					        // A worse_elem_id of uint.MaxValue means no replacement was found, and
					        // this candidate is abandoned with istop still false.
					        if (worse_elem_id == uint.MaxValue) break;            // not able to find replacement element

					        // The id is recorded in isset, which goes back into GenerateShell on
					        // the next round.
					        isset.Set((int)worse_elem_id, true);

					        // get new worst element metric

					        mq = 0.0;
					        // Example: a starting measure of 4.0 needs a new maximum below 4.0
					        // times (1 - 1e-12); an equal or larger maximum leads to another
					        // GenerateShell round.
					        for (s = 0u; s < shell_tris.GetHeight(); s++)
					        {
						        base_tri = new Segment2(shell_tris.RowOffset(s), shell_tris);

						        // Only shell edges with at least one node numbered a or higher
						        // count toward the new maximum.
						        if (base_tri.NodeAt(0u) >= a || base_tri.NodeAt(1u) >= a)
						        {
							        scr = base_tri.Measure(Points);
							        mq = Math.Max(mq, scr);
						        }
					        }

					        // go to next best element if the worst element measure does not improve

					        istop = mq < (1 - 1.0e-12) * (-scoredTris[(int)j].Item1);
				        }

				        // update distance function

				        if (istop && TryReassign(n2nTri, neigh_tris, neigh_tri2node_map, effTri2Update))
				        {
					        // One successful reassignment anywhere is enough to trigger another
					        // full sweep over the frontier.
					        smoothingSucceded = true;
				        }
			        }
		        }
	        } while (smoothingSucceded); //repeated smoothing for increasing mesh quality
        }

        /// <summary>
        /// Regularizes with a flexible GraphRefiner in the REGUL sub-context; a makes boundary
        /// smoothing stricter and b is the reference quality. A second pass with gwd - 2 iterations
        /// runs when gwd exceeds 2 and the smallest score is both under 0.01 and under a tenth of
        /// b; b 0.05 needs a score below 0.005, and gwd 5 gives 3 more iterations. nrElemLimit is
        /// shared by reference between the two passes.
        /// </summary>
        public void OptimizeVolume(bool a, double b)
        {
		    GraphRefiner rgl = new GraphRefiner(this,						// input
			    Session.CreateIndexedSubContext((int)MeshStage.REGUL),			// statistics/abort
			    true,							// flexible
			    a,						// smooth bndy somewhat more strictly if refine hard
			    true);							// use background mesh (if exists)

		    uint nrElemLimit = GetRemainingCapacity(Options.gwc);

		    if (Options.gwd == 0u || (IsBreakRequested() == true)) return;

            rgl.SetTolerance(Options.gwg);						// optimal weighting near boundaries
		    rgl.Optimize(Options.gwd, ref nrElemLimit, Options.gvv,
                Options.gvw, Options.gvx, Options.gvy, Options.gvz, 1u);

		    double arEps = GetMinScore();		// smallest element in mesh atm
		    var have_bad_tri = arEps < 0.01 && (arEps < 0.1 * b);

            // if very bad tri, smooth them out once more

            if ((Options.gwd > 2u) && (have_bad_tri == true)
			                   && (IsBreakRequested() == false))
		    {
			    ComputeGradient();

			    rgl.Optimize(Options.gwd - 2u,					// two iterations fewer
				    ref nrElemLimit,						// defined by memory

				    Options.gvv,
				    Options.gvw,
				    Options.gvx,
				    Options.gvy,
				    Options.gvz,
				    1u);
		    }
	    }

        /// <summary>
        /// Runs a iterations of a non-flexible GraphRefiner with tolerance 1.0 and an element limit
        /// of 0, in a weighted sub-context of weight 0.0.
        /// </summary>
        public void PolishMesh(uint a)
        {
	        // check external break
	        if (IsBreakRequested()) return;

		    GraphRefiner reg = new GraphRefiner(this,						// input
			                Session.CreateWeightedSubContext(0.0, 0u),				// statistics/abort
			                false,							// flexible
			                false,							// backgroundMesh
			                false);

		    uint nrElemLimit = 0u;

		    // regularize and validate mesh

		    reg.SetTolerance(1.0);						// no optimal weighting near boundaries
		    reg.Optimize(a,							// nbr iterations
			        ref nrElemLimit,						// defined by memory
			        false,						// treat as reliable
			        false,						// treat as reliable
			        false, true,
			        false,						// uniform background grid only
			        1u);
	    }

	    /// <summary>
	    /// Returns the smallest transformed quality over the triangles of b with distinct nodes,
	    /// where q maps to sqrt(2)q / (1 + sqrt(2)q - q). Example: q 1.0 gives 1.0, and q 0.5 gives
	    /// 0.707 / 1.207, about 0.586. An empty b returns 0.0, while a b whose rows all repeat
	    /// nodes returns the start value 1.0.
	    /// </summary>
	    public double ComputeQuality(Geometry2 a, PixelGrid b)
	    {
		    uint i;
		    double  vol2min;

		    uint n1 = b.GetHeight();

		    vol2min = 1.0;
		    if (b.IsEmpty()) return 0.0;

		    for (i = 0; i < n1; i++)
		    {
			    uint index = b.RowOffset(i);

			    if (Triangle4.HasDistinctNodes(index, b))
			    {
				    var vvtri1 = Triangle4.ComputeQuality(a, index, b);

				    var vvra = Math.Sqrt(2.0) * vvtri1;
				    var vv2 = vvra / (1.0 + vvra - vvtri1);
				    if (vv2 < vol2min) vol2min = vv2;
			    }
		    }

		    return vol2min;
	    }

		/// <summary>
		/// Recomputes the after-counts. gxc and gxb are compacted in place with a read cursor ne1
		/// and a write cursor ne2, keeping only entries whose edge or triangle no element contains,
		/// and each kept entry is also removed from ForwardIndex; for example, gxc 4, 9, 12 with
		/// only edge 9 unmatched ends as just 9. When gxa is empty all three counts stay at 0.
		/// </summary>
		public void CompactMesh(Configuration.ErrorCatalog a)
        {
	        // local variables
	        ScratchSet n2e = new ScratchSet();
	        uint i, ne1, ne2, e;
	        UIntVector uniqueNodes = new UIntVector();
	        UIntVector uniqueBnodes = new UIntVector();
	        Triangle4 elem;
	        Segment2 edge, bedge;
	        uint Total_NumBouEdges = (uint)Triangle4.TriangleSizes.NBR_BOUNDARIES;

	        // init statistics
	        a.TetrasAfter = a.FacesAfter = a.NodesAfter = 0u;

	        // get topology - if quad/hex - can ignore (and no boundaries)
	        if (a.gxa.IsEmpty())
		        return;

	        // chain edges onto faces
	        if (a.gxc.IsEmpty() == false)
	        {
		        MeshHelpers.RemapEntityIndices(a.FaceData, a.gxc, n2e.GetBaseOffset(),		// h=0
				        n2e, new Segment2());

		        // The overlap tests read uniqueNodes as offsets into uniqueBnodes, taking the
		        // range from entry i to entry i + 1 for the node found at i.
		        BuildReverseIndex(n2e, 0u, uniqueNodes, uniqueBnodes);

		        ne1 = ne2 = a.gxc.GetBaseOffset();	// only start at first non-designed edge
		        e = 0u;
		        while (e < a.gxc.GetLength())			// num active edges
		        {
			        edge = new Segment2(a.FaceData.RowOffset(a.gxc.GetValueAt(ne1)), a.FaceData);

			        if (IsEdgeOverlapping(edge, n2e, uniqueNodes, uniqueBnodes) == false)
			        {
				        // if not part of face, remove from existence
				        ForwardIndex.Remove(edge);
				        a.gxc.SetAt(ne2, a.gxc.GetValueAt(ne1));
				        ne2++;
			        }

			        e++;
			        ne1++;
		        }

		        // Resizing to ne2 minus the base drops the entries that were passed over.
		        a.gxc.Resize(ne2 - a.gxc.GetBaseOffset());
	        }

	        if (a.gxb.IsEmpty() == false)
	        {
		        MeshHelpers.RemapSolidIndices(a.gwu, a.gxb, n2e.GetBaseOffset(),		// h=0
				        n2e, new Triangle4());

		        BuildReverseIndex(n2e, 0u, uniqueNodes, uniqueBnodes);

		        ne1 = ne2 = a.gxb.GetBaseOffset();
		        e = 0u;
		        while (e < a.gxb.GetLength())			// num active elems
		        {
			        elem = new Triangle4(a.gwu.RowOffset(a.gxb.GetValueAt(ne1)), a.gwu);

			        if (IsCellOverlapping(elem, n2e, uniqueNodes, uniqueBnodes) == false)
			        {
				        ForwardIndex.RemoveElement(elem);

				        // remove all faces if not joint with valid element

				        for (i = 0; i < Total_NumBouEdges; i++)
				        {
					        // A removed triangle also drops each of its NBR_BOUNDARIES edges that
					        // no element contains.
					        bedge = elem.GetEdge(i);
					        if (IsEdgeOverlapping(bedge, n2e, uniqueNodes, uniqueBnodes) == false)
					        {
						        ForwardIndex.Remove(bedge);
					        }
				        }

				        a.gxb.SetAt(ne2, a.gxb.GetValueAt(ne1));
				        ne2++;
			        }
			        e++;
			        ne1++;
		        }

		        a.gxb.Resize(ne2 - a.gxb.GetBaseOffset());
	        }

	        // count rejected elements
	        a.NodesAfter = ForwardIndex.GetCount() - a.gxd.GetLength();
	        // NodesAfter subtracts the gxd entries from the forward index count, while FacesAfter
	        // and TetrasAfter come straight from ForwardIndex.
	        a.FacesAfter = ForwardIndex.GetPairCount();
	        a.TetrasAfter = ForwardIndex.GetTotalCount();
        }

        /// <summary>
        /// Tests whether some element contains both nodes of edge a by intersecting their element
        /// lists. Each node needs a valid label and an entry in b; b maps a node to i, and c[i] to
        /// c[i+1] bounds its list in d, which must be sorted ascending for the two-pointer walk.
        /// Example: lists 3, 7, 9 and 4, 7 move past 3 and 4 and meet at 7, so WhichF is called for
        /// element 7 and true is returned.
        /// </summary>
        public bool IsEdgeOverlapping(Segment2 a, ScratchSet b, UIntVector c, UIntVector d)
        {
	        uint i, j, n, m, k;
	        bool ok;

	        ok = false;

	        // start of array
	        for (m = 0; m < 2; m++)
	        {
		        n = a.NodeAt(m);
		        if (n >= Labels.GetLength() || Labels.GetValueAt(n) == uint.MaxValue)
		        {
			        return false;
		        }
	        }

	        i = b.Lookup(a.NodeAt(0u));
	        if (i == uint.MaxValue)
	        {
		        return false;
	        }

	        k = c.GetValueAt(i);
	        n = d.GetBaseOffset() + k;

	        k = c.GetValueAt(i + 1u);
	        var n2 = d.GetBaseOffset() + k;

	        i = b.Lookup(a.NodeAt(1u));
	        if (i == uint.MaxValue)
	        {
		        return false;
	        }

	        k = c.GetValueAt(i);
	        var m2 = d.GetBaseOffset() + k;

	        k = c.GetValueAt(i + 1u);
	        var n3 = d.GetBaseOffset() + k;

	        while (ok == false && (n < n2 && m2 < n3))
	        {
		        j = d.GetValueAt(n);

		        if (j < d.GetValueAt(m2))
		        {
			        n++;
		        }
		        else if (d.GetValueAt(m2) < j)
		        {
			        m2++;
		        }
		        else
		        {
			        // element found that contains the edge
			        TetraElement.WhichF(a, GetAdjacencyStart(j), Adjacency, d);

			        ok = true;
		        }
	        }

	        return ok;
        }

        /// <summary>
        /// Three-way form of IsEdgeOverlapping: every side's node needs a valid label, but only the
        /// first three nodes' element lists are intersected, and a cursor advances while its value
        /// is below either of the others. Example: lists 2, 5 / 5 / 1, 5 move the first cursor past
        /// 2 and the third past 1, then meet at 5, and FindFace is called for that element.
        /// </summary>
        public bool IsCellOverlapping(Triangle4 a, ScratchSet b, UIntVector c, UIntVector d)
        {
	        uint i, n, m, n2, m2, n4, n5, k;
	        bool ok;

	        uint n1 = a.CountSides();
	        ok = false;

	        // start of array
	        for (k = 0; k < n1; k++)
	        {
		        m = a.NodeAt(k);
		        if (m >= Labels.GetLength() || Labels.GetValueAt(m) == uint.MaxValue)
		        {
			        return false;
		        }
	        }

	        i = b.Lookup(a.NodeAt(0u));
	        if (i == uint.MaxValue)
	        {
		        return false;
	        }

	        k = c.GetValueAt(i);
	        n = d.GetBaseOffset() + k;

	        k = c.GetValueAt(i + 1u);
	        n2 = d.GetBaseOffset() + k;

	        i = b.Lookup(a.NodeAt(1u));
	        if (i == uint.MaxValue)
	        {
		        return false;
	        }

	        k = c.GetValueAt(i);
	        m = d.GetBaseOffset() + k;

	        k = c.GetValueAt(i + 1u);
	        m2 = d.GetBaseOffset() + k;

	        i = b.Lookup(a.NodeAt(2u));
	        if (i == uint.MaxValue)
	        {
		        return false;
	        }

	        k = c.GetValueAt(i);
	        n4 = d.GetBaseOffset() + k;

	        k = c.GetValueAt(i + 1u);
	        n5 = d.GetBaseOffset() + k;

	        while (ok == false && (n < n2 && m < m2 && n4 < n5))
	        {
		        if (d.GetValueAt(n) < d.GetValueAt(m) || d.GetValueAt(n) < d.GetValueAt(n4))
		        {
			        n++;
		        }
		        else if (d.GetValueAt(m) < d.GetValueAt(n) || d.GetValueAt(m) < d.GetValueAt(n4))
		        {
			        m++;
		        }
		        else if (d.GetValueAt(n4) < d.GetValueAt(n) || d.GetValueAt(n4) < d.GetValueAt(m))
		        {
			        n4++;
		        }
		        else
		        {
			        // element found that contains all three nodes
                    TetraElement.FindFace(a,
				        GetAdjacencyStart(d.GetValueAt(n)),
				        d);

			        ok = true;
		        }
	        }

	        return ok;
        }

        /// <summary>
        /// Builds a node mapping in both directions: c lists old ids in new order, and d maps old
        /// ids to new ones. Surface nodes come first, then boundary edge nodes, then NodeFlags nodes, and
        /// all remaining nodes after them.
        /// </summary>
        public void ExtendTopology(Configuration.ErrorCatalog a, uint b, UIntVector c, UIntVector d)
        {
	        // local
	        uint i, j, e, n1e, n, n2, m, m2;
	        uint new_node_id;
	        int status;

	        UIntVector old2newNodeId = new UIntVector();
	        UIntVector surfNodes = new UIntVector();
	        IndexedBuffer t6 = new IndexedBuffer();
	        blo baryCh = new blo();

	        // init
	        status = 0;

	        // enough storage?
	        c.Clear();
	        d.Clear();

	        // Room for b entries in both vectors is reserved first; a failure records a memory
	        // error and returns with both vectors cleared.
	        if (!c.Reserve(b, 1u) || !d.Reserve(b, 1u)) status = -199;

	        if (status < 0)
	        {
		        var st = new StackTrace(true);
		        var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
		        var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
		        msg += ": No Memory";
		        Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "Out of memory", msg);
		        return;
	        }

	        // boundary triangles
	        status = SparseGraphAlgorithms.BuildAdjacency(a.gwu, old2newNodeId, surfNodes);

	        // A negative status from BuildAdjacency is reported the same way as a reservation
	        // failure.
	        if (status < 0)
	        {
		        var st2 = new StackTrace(true);
		        var num_line2 = st2.GetFrame(0).GetFileLineNumber() + 2;
		        var msg = "In File: " + st2.GetFrame(0).GetFileName() + ": " + num_line2.ToString();
		        msg += ": No Memory";
		        Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "Out of memory", msg);
		        return;
	        }

	        t6.AppendPair(old2newNodeId, surfNodes);

	        baryCh.vru(t6, c, false);

	        // initialize coordinates of refined node set
	        n1e = c.GetLength();

	        // Both maps grow to b entries, and uint.MaxValue marks a slot as unassigned. The loop
	        // below fills d as the inverse of the first n1e entries of c, so d[c[j]] = j.
	        c.ResizeFill(b, uint.MaxValue);
            d.ResizeFill(b, uint.MaxValue);

            n2 = c.GetBaseOffset();
		    n = d.GetBaseOffset();

            j = 0u;
            while (j < n1e)
            {
                d.SetAt(n + c.GetValueAt(n2),
                    j);								// mapping new node -> old node
                j++;
                n2++;
            }

		    n2 = c.GetBaseOffset();

            // Each phase adds only nodes that are still unassigned, and only while fewer than b
            // are numbered; node ids in FaceData and NodeFlags must be below b because they index
            // d directly.
            if (n1e < b && !a.FaceData.IsEmpty())
            {
                for (e = 0u; e < a.FaceData.GetHeight(); e++)
                {
                    m = a.FaceData.ElementIndex(0u, e);
                    i = m;

                    if (d.GetValueAt(n + i) == uint.MaxValue)
                    {
                        new_node_id = n1e;
                        d.SetAt(n + i, new_node_id);		// new node also needs back pointer
                        m = i;

                        c.SetAt(n2 + n1e, m);
                        n1e++;
                    }

                    m = a.FaceData.ElementIndex(1u, e);
                    i = m;

                    if (d.GetValueAt(n + i) == uint.MaxValue)
                    {
	                    var uiui = n1e;
                        d.SetAt(n + i, uiui);
                        m = i;

                        c.SetAt(n2 + n1e, m);
                        n1e++;
                    }
                }
            }

            if (n1e < b && !a.NodeFlags.IsEmpty())
            {
                m2 = a.NodeFlags.GetBaseOffset();
                e = 0u;
                while (e < a.NodeFlags.GetLength())
                {
                    m = a.NodeFlags.GetValueAt(m2);
                    i = m;

                    if (d.GetValueAt(n + i) == uint.MaxValue)
                    {
                        d.SetAt(n + i, n1e);						// new node also needs back pointer
                        m = i;

                        c.SetAt(n2 + n1e, m);
                        n1e++;
                    }

                    e++;
                    m2++;
                }
            }

            // The rotate moves the unfilled tail of c to the front. Leftover nodes then take the
            // lowest new ids in old-id order, and every earlier assignment shifts up by their
            // count. Example: b 5 with c = 2, 0, 3 gives d = 1, -, 0, 2, -; afterwards c = 1, 4,
            // 2, 0, 3 and d = 3, 0, 2, 4, 1, still with c[d[x]] = x.
            if (n1e < b)
            {
                var Free_Mesh_Nodes_ = b - n1e;

                // order again new node array
                ArrayFiller.Rotate(c.GetBaseOffset(), c.GetBaseOffset() + n1e, c.GetEndOffset(), c);

                n1e = 0u;
                for (e = 0u; e < b; e++)
                {
                    if (d.GetValueAt(n + e) == uint.MaxValue)
                    {
                        d.SetAt(n + e, n1e);
                        m = e;

                        c.SetAt(n2 + n1e, m);
                        n1e++;

	                    continue;
                    }

                    // shift index in equivalence mapped node
                    d.SetAt(n + e, d.GetValueAt(n + e) + Free_Mesh_Nodes_);
                }
            }
        }

        /// <summary>
        /// Turns a false result of MeshContext.aalw for buffer a and index list b into a memory
        /// error; RunFullPipeline calls it once with each map.
        /// </summary>
        public void ValidateBuffer(IDoubleVector a, UIntVector b)
        {
	        if (!MeshContext.aalw(a, b))
	        {
		        StackTrace st = new StackTrace(true);
		        var num_line = st.GetFrame(0).GetFileLineNumber() + 2;
		        var msg = "In File: " + st.GetFrame(0).GetFileName() + ": " + num_line.ToString();
		        msg += ": Could Not Allocate Memory";
		        Session.SetErrorCode(Configuration.ErrorCatalog.ErrorCodes.CM2_SYSTEM_MEMORY_ERROR, "Cannot reserve space for Newly Added Mesh Nodes", msg);
	        }
        }

        /// <summary>
        /// Applies one node map b to six index tables (gxa, gwu, FaceData, NodeFlags, gwy, gxd) and
        /// to gxh, keeping them all in the same numbering. RunFullPipeline calls it with the
        /// old-to-new map before meshing and with the other map afterwards.
        /// </summary>
        public void CopyMeshArrays(Configuration.ErrorCatalog a, UIntVector b)
        {
            MeshElementUtils.Remap(a.gxa, b);
            MeshElementUtils.Remap(a.gwu, b);
            MeshElementUtils.Remap(a.FaceData, b);
            MeshElementUtils.Remap(a.NodeFlags, b);
            MeshElementUtils.Remap(a.gwy, b);		// mesh requests
            MeshElementUtils.Remap(a.gxd, b);

            GeometryChecks.CompareElements(a.gxh, b);		// local size get remapped
        }

        /// <summary>
        /// Builds a six-entry weight vector indexed by MeshStage and attaches it to a. Mode 0
        /// spreads 0.01, 0.09, 0.1, 0.55 and 0.25 over INIT to REGUL (sum 1.0), while ow.bax and
        /// ow.cax give 0.1 to INIT and 0.9 to REGUL or FRONT. FINAL always gets 0.0, and any other
        /// gvq leaves every weight at 0.0.
        /// </summary>
        public void ConfigureStageWeights(WeightNode a)
        {
            IDoubleVector stepStats = new IDoubleVector(Convert.ToUInt32(MeshStage.FINAL) + 1u, 0.0);

		    if (Options.gvq == 0)
		    {
			    stepStats.SetAt(Convert.ToUInt32(MeshStage.INIT), 0.01);
			    stepStats.SetAt(Convert.ToUInt32(MeshStage.FRONT), 0.09);
			    stepStats.SetAt(Convert.ToUInt32(MeshStage.ENFORC), 0.1);
			    stepStats.SetAt(Convert.ToUInt32(MeshStage.REFINE), 0.55);
			    stepStats.SetAt(Convert.ToUInt32(MeshStage.REGUL), 0.25);
		    }
		    else if (Options.gvq == Configuration.MeshOptions.ow.bax)
		    {
			    stepStats.SetAt(Convert.ToUInt32(MeshStage.INIT), 0.1);
			    stepStats.SetAt(Convert.ToUInt32(MeshStage.REGUL), 0.9);
		    }
		    else if (Options.gvq == Configuration.MeshOptions.ow.cax)
		    {
			    stepStats.SetAt(Convert.ToUInt32(MeshStage.INIT), 0.1);
			    stepStats.SetAt(Convert.ToUInt32(MeshStage.FRONT), 0.9);
		    }

		    a.AddChildren(stepStats);
	    }
	}
