using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.v2025;

namespace devDept.Eyeshot.Milling
{
    /// <summary>
    /// Powerful 3D roughing operation that extracts the maximum performance from your cutter while keeping the cutting path as direct as possible. Trochoidal technology is used automatically when slot milling is required.
    /// </summary>
    /// <remarks>The Clearing operation features a patent-pending newly engineered controlled engagement tool-path technology that maintains a constant chip load, limits tool engagement angle and avoid sharp corners.
    /// This way, cutting power and cutter wear are kept at a minimum.
    /// Area Clearing is ideal when projecting the 3D model (select the model Bottom View as Direction for roughing), when working with curves, or when part can be milled with 3 axis machines from its Top View. <img src="../img/tp-clearing2d-01.png"/></remarks>
    public class Clearing3D : Contour3D
    {
		/// <summary>
		/// Area clearing constructor.
		/// </summary>
		/// <param name="setup">Setup which contains the operation.</param>
		/// <param name="cutter">Cutter to be used for the operation.</param>
		/// <param name="geometry">Geometry to be machined.</param>
		/// <param name="zRange">Range to be machined.</param>
		/// <param name="stepDown">Tool depth</param>
		/// <param name="stepOver">Tool offset</param>
        public Clearing3D(Setup setup, EndMill cutter, Geometry3D geometry, Eyeshot.Entities.Region boundary, Interval zRange, double stepDown, double stepOver) : this(setup, cutter, geometry, zRange, stepDown, stepOver)
        {
            this.boundary = boundary;
        }

        /// <summary>
        /// Area Clearing constructor.
        /// </summary>
        /// <param name="setup">Setup which contains the operation.</param>
        /// <param name="cutter">Cutter to be used for the operation.</param>
        /// <param name="geometry">Geometry to be waterlined.</param>
        /// <param name="zRange">Range to be machined.</param>
        /// <param name="stepDown">Tool depth</param>
        /// <param name="stepOver">Tool offset</param>
        public Clearing3D(Setup setup, EndMill cutter, Geometry3D geometry, Interval zRange, double stepDown, double stepOver) : base(setup, cutter, geometry, zRange, stepDown)
        {
            this.stepOver = stepOver;
            stock = setup.Stock;
            EstimateSafetyHeights(stock);

            // The default tolerance is 0.1 mm, converted into the setup's units. For example, in
            // inches this is about 0.0039.
            Tolerance = 0.1 * Utility.GetLinearUnitsConversionFactor(linearUnitsType.Millimeters, setup.Units);
            // Clearing passes are built without lead-in or lead-out moves.
            LeadIn = null;
            LeadOut = null;

            pocketRamp = new HelixRamp(GetDefaultHelixRampRadius(cutter), DefaultHelixRampAngle, GetDefaultRampClearanceHeight(cutter), true);
            Ramp = pocketRamp;
        }

        /// <summary>
        /// Ramp specification used for the operation
        /// </summary>
        /// <remarks>Right after construction, set to a HelixRamp with radius equal to 1/16 the cutting edge diameter and cutting angle equal to 5 degrees.</remarks>
        public override Ramp Ramp
        {
            get { return pocketRamp; }
            set { pocketRamp = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Stock stock;

        /// <summary>
        /// The heavy job is done here. Checks whether the operation has been cancelled, performs computations and checks again. Runs on a different thread.
        /// </summary>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {

            Eyeshot.Entities.Region outerRegion;
            // A null result means no waterlines were produced, and the method returns without
            // adding motions.
            Tuple<double, Point2D[][]>[] waterlinesData = GetWaterlines(null, worker, doWorkEventArgs, out var waterlinesPolyRegion);
            if (waterlinesData == null)
                return;

            // The stock is moved into the transformMatrix frame before the outer region is built, so it
            // matches the aligned geometry box.
            Region transformedStock = GetTransformedBoundary(stock, transformMatrix);
            outerRegion = GetOuterRegion(cutter, transformedStock, geometry.GetBoxMin(transformMatrix), geometry.GetBoxMax(transformMatrix), tolerance);


            ComputingPassesText = StringResources.GetString(923209735);

            bool cutDirClockwise = CutDirectionMode != cutDirectionType.Conventional;


            List<ToolpathBase[]> computeOffsets = new List<ToolpathBase[]>();
            for (int index = 0; index < waterlinesData.Length; index++)
            {
                var waterline = waterlinesData[index];
                double z = waterline.Item1;
                ToolpathBase[] clearing;
                // Levels that have waterlines are cleared by the pocket planner within the outer
                // region.
                if (waterline.Item2.Length > 0)
                {
                    clearing = PocketPlanner.CreatePocketToolPaths(waterline, cutter, outerRegion, waterlinesPolyRegion, outerRegion.BoxMin, outerRegion.BoxMax,
                        stepOver, 0, z, tolerance, cutDirClockwise, ComputingPassesText, this, worker, doWorkEventArgs);
                    computeOffsets.Add(clearing);
                }
                else
                {
                    // A level with no waterlines is skipped unless it is at or above the geometry
                    // top, within tolerance. Only the level at the top, or above it, gets a full
                    // facing pass.
                    if (!AreEqualZ(z, geometry.GetBoxMax(transformMatrix).Z, tolerance) && z <= geometry.GetBoxMax(transformMatrix).Z)
                        continue;

                    // offset from entire extents of outerRegion when no waterlines at this Z level
                    clearing = Face2D.GenerateRasterToolPaths(outerRegion.BoxMin, outerRegion.BoxMax,
                       0, stepOver, z, CutDirectionMode, BoundaryOffset);
                    computeOffsets.Add(clearing);
                }

                // Progress is counted over all waterline levels, including the skipped ones.
                if (!UpdateProgressAndCheckCancelled(index, waterlinesData.Length, ComputingPassesText, worker, doWorkEventArgs))
                    return;
            }
            SetComputedMillingPasses(computeOffsets.ToArray(), log, true);
        }
    }
}
