/*
 * Plans a 3D pocket on top of Contour3D. Waterline slices of the 3D geometry, taken either from a
 * Z range with a step-down or from explicit heights, become flat work areas. Each area is filled
 * with toolpaths on a plane at its own Z. An optional Region boundary limits the cut; when no
 * boundary is found, the stock outline is used instead. Leads are turned off and a helix ramp is
 * the default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using devDept.Geometry;
using Point2D = devDept.Geometry.Point2D;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Milling
{
    /// <summary>
    /// Defines the pocket cut.
    /// </summary>
    /// <remarks>
    /// The geometry must be closed.
    /// </remarks>
    public class Pocket3D : Contour3D
    {
        #region Fields

        /// <summary>
        /// The stock comes from the setup and is used both for computing waterlines and as a
        /// fallback boundary.
        /// </summary>
        private Stock stock;

        #endregion

        #region Constructors

        public Pocket3D(Setup setup, EndMill cutter, Geometry3D geometry, Interval zRange, double stepDown, double stepOver)
            : base(setup, cutter, geometry, zRange, stepDown)
        {
            CommonPocket3DMembersInitialization(setup, cutter, stepOver);
        }

        public Pocket3D(Setup setup, EndMill cutter, Geometry3D geometry, double[] zHeights, double stepOver)
            : base(setup, cutter, geometry, zHeights)
        {
            CommonPocket3DMembersInitialization(setup, cutter, stepOver);
        }

        /// <summary>
        /// This chains to the constructor without a boundary, so the boundary is stored only after
        /// the common initialization has run.
        /// </summary>
        public Pocket3D(Setup setup, EndMill cutter, Geometry3D geometry, Region boundary, Interval zRange, double stepDown, double stepOver)
            : this(setup, cutter, geometry, zRange, stepDown, stepOver)
        {
            this.boundary = boundary;
        }

        public Pocket3D(Setup setup, EndMill cutter, Geometry3D geometry, Region boundary, double[] zHeights, double stepOver)
            : this(setup, cutter, geometry, zHeights, stepOver)
        {
            this.boundary = boundary;
        }

        #endregion

        #region Properties

        public override Ramp Ramp
        {
            get { return pocketRamp; }
            set { pocketRamp = value; }
        }

        #endregion

        #region Methods

        private void CommonPocket3DMembersInitialization(Setup setup, EndMill cutter, double stepOver)
        {
            this.stepOver = stepOver;

            stock = setup.Stock;

            // The tolerance is fixed at 0.1 mm and converted into the setup's units; for an inch
            // setup that gives about 0.1 / 25.4 ≈ 0.0039.
            Tolerance = 0.1 * Utility.GetLinearUnitsConversionFactor(linearUnitsType.Millimeters, setup.Units);

            //----------
            // Defaults
            //----------
            LeadIn = null;
            LeadOut = null;

            // Ramping -----
            pocketRamp = new HelixRamp(GetDefaultHelixRampRadius(cutter), DefaultHelixRampAngle, GetDefaultRampClearanceHeight(cutter), true);
            Ramp = pocketRamp;
        }

        public override void DoWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
        {
            // Each pair holds a slice Z and the work areas found at that height.
            var rawPasses = GetRawPasses(worker, doWorkEventArgs);

            var millingPasses = new List<ToolpathBase[]>();
            foreach (var ptPlane2DPair in rawPasses)
            {
                foreach (var workArea in ptPlane2DPair.Item2)
                {
                    // The plane at the slice's Z places the region at its real height. That Z is
                    // also passed to BuildToolPaths, so no Transpose step is needed, unlike in
                    // Pocket2D.
                    var regionWorkArea = workArea.ToRegion(new Plane(new Point3D(0, 0, ptPlane2DPair.Item1), Vector3D.AxisX, Vector3D.AxisY));
                    millingPasses.Add(RegionToolpath.BuildToolPaths(regionWorkArea, ApproximateContours(regionWorkArea.ContourList, Tolerance), cutter, stepOver, 0, ptPlane2DPair.Item1, true,
                        CutDirectionMode == cutDirectionType.Conventional, StringResources.GetString(923209735), this, worker, doWorkEventArgs));
                }
            }

            // The passes are stored in the order the slices and areas were returned, and are never
            // reordered by depth.
            SetComputedMillingPasses(millingPasses.ToArray(), log, true, 0d, false);
        }

        /// <summary>
        /// Computes the raw passes.
        /// </summary>
        /// <param name="worker">The worker.</param>
        /// <param name="doWorkEventArgs">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        /// <returns>The work areas paired with their Z height.</returns>
        protected Tuple<double, PolyRegion2D[]>[] GetRawPasses(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // Computing the waterlines may also produce the boundary polyline through the out
            // parameter.
            var waterlines = GetWaterlines(stock, worker, doWorkEventArgs, out var boundaryPolyLine);

            if (waterlines == null)
            {
                // With no waterlines, DoWork receives this empty array and stores an empty pass
                // list.
                return Array.Empty<Tuple<double, PolyRegion2D[]>>();
            }

            // The stock, cast to Region, serves as the boundary only when no boundary was
            // returned; if there is no stock either, the boundary stays null.
            if (boundaryPolyLine == null && stock != null)
                boundaryPolyLine = new PolyRegion2D((Region)stock, tolerance, Math.PI / 6);

            return GetRawPasses(waterlines, boundaryPolyLine, worker, doWorkEventArgs);
        }

#endregion
    }
}
