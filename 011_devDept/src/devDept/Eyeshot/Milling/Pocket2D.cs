/*
 * Plans a 2D pocket. The closed 2D geometry, clipped to the stock outline when there is a stock,
 * is turned once into flat work areas. Each area is filled with toolpaths on the XY plane, and
 * those toolpaths are then copied to every Z step of the range. OrderByDepth sets whether the
 * copies are grouped by area or by depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
    /// <summary>
    /// Defines the pocket cut.
    /// </summary>
    /// <remarks>
    /// The geometry must be closed.
    /// </remarks>
    public class Pocket2D : Machining
    {
        #region Fields

        private Stock stock;

        #endregion

        #region Constructors

        public Pocket2D(Setup setup, EndMill cutter, Geometry2D geometry, Interval zRange, double stepDown, double stepOver)
            : base(setup, cutter, geometry, zRange, stepDown)
        {
            // The stock is read once here; if it is null, GetRawPass builds no boundary.
            this.stock = setup.Stock;

            this.stepOver = stepOver;

            // The safety heights come from the stock before the lead and ramp defaults below are
            // set.
            EstimateSafetyHeights(stock);

            //----------
            // Defaults
            //----------
            LeadIn = null;

            pocketRamp = new HelixRamp(GetDefaultHelixRampRadius(cutter), DefaultHelixRampAngle, GetDefaultRampClearanceHeight(cutter), true);
            // The Ramp override reads and writes pocketRamp directly, so this assignment only
            // stores the same helix again.
            Ramp = pocketRamp;
        }

        #endregion


        #region Properties

        /// <summary>
        /// When false, each work area is cut at all depths before the next area; when true, all
        /// areas are cut at one depth before the next depth.
        /// </summary>
        public bool OrderByDepth { get; set; }

        public override Ramp Ramp
        {
            get { return pocketRamp; }
            set { pocketRamp = value; }
        }


        #endregion

        #region Methods


        public override void DoWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
        {
            // These Z levels come from zRange and stepDown; the toolpaths are built only once and
            // then copied to each level.
            double[] zHeights = ComputeStepsZ(zRange.Low, zRange.High, stepDown, tolerance, 0d);

            PolyRegion2D[] rawPasses = GetRawPass(worker, doWorkEventArgs);

            var millingPasses = new List<ToolpathBase[]>();
            
            for (int i = 0; i < rawPasses.Length; i++)
            {
                var workArea = rawPasses[i].ToRegion(Plane.XY);
                // The toolpaths are built at Z 0, and Transpose adds the Z offset later.
                millingPasses.Add(RegionToolpath.BuildToolPaths(workArea, ApproximateContours(workArea.ContourList, Tolerance), cutter, stepOver, 0, 0, false,
                    CutDirectionMode == cutDirectionType.Conventional, StringResources.GetString(923209735), this, worker, doWorkEventArgs));
            }

            // For example, areas A and B with heights z1 and z2 give A z1, A z2, B z1, B z2 when
            // OrderByDepth is false, and A z1, B z1, A z2, B z2 when it is true.
            var newMillingPaths = new List<ToolpathBase[]>(zHeights.Length * millingPasses.Count);
            if (!OrderByDepth)
            {
                for (int i = 0; i < millingPasses.Count; i++)
                {
                    foreach (var stepZ in zHeights)
                        newMillingPaths.Add(Transpose(millingPasses[i], stepZ));

                    // Returning on cancel skips SetComputedMillingPasses, so no passes are stored.
                    if (!UpdateProgressAndCheckCancelled(i, millingPasses.Count, ComputingPassesText, worker, doWorkEventArgs))
                        return;
                }
            }
            else
            {
                for (int j = 0; j < zHeights.Length; j++)
                {
                    foreach (var mp in millingPasses)
                        newMillingPaths.Add(Transpose(mp, zHeights[j]));

                    if (!UpdateProgressAndCheckCancelled(j, zHeights.Length, ComputingPassesText, worker, doWorkEventArgs))
                        return;
                }
            }

            SetComputedMillingPasses(newMillingPaths.ToArray(), log, true, 0d, false);
        }

        protected PolyRegion2D[] GetRawPass(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
        {
            // The stock outline, moved by transformMatrix, becomes a PolyRegion2D using the
            // tolerance and an angle of Math.PI / 6.
            var boundaryPolyLine = stock != null ? new PolyRegion2D(GetTransformedBoundary(stock, transformMatrix), tolerance, Math.PI / 6) : null;

            var polylines = ((Geometry2D)geometry).GetPolylines(transformMatrix);

            // The whole geometry is sent as one slice at Z 0, so only the first result is read.
            var passes = GetRawPasses(new[] { Tuple.Create(0d, polylines) }, boundaryPolyLine, worker, doWorkEventArgs);
            return passes[0].Item2;
        }



        #endregion
    }
}
