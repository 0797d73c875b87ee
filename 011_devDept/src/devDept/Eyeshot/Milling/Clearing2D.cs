using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.v2025;
using devDept.Serialization;

namespace devDept.Eyeshot.Milling
{
    /// <summary>
    /// Powerful 2D roughing operation that extracts the maximum performance from your cutter while keeping the cutting path as direct as possible. Trochoidal technology is used automatically when slot milling is required.
    /// </summary>
    /// <remarks>
    /// The Clearing operation features a patent-pending newly engineered controlled engagement tool-path technology that maintains a constant chip load, limits tool engagement angle and avoid sharp corners. This way, cutting power and cutter wear are kept at a minimum.
    /// Area Clearing is ideal when projecting the 3D model (select the model Bottom View as Direction for roughing), when working with curves, or when part can be milled with 3 axis machines from its Top View.
    /// <img src="../img/tp-clearing2d-01.png" />
    /// Trochoidal technology in narrow areas: <img src="../img/tp-clearing2d-02.png" />
    /// </remarks>
    public class Clearing2D : Machining
    {
		/// <summary>
		/// Area clearing constructor.
		/// </summary>
		/// <param name="setup">Setup which contains the operation.</param>
		/// <param name="cutter">Cutter to be used for the operation.</param>
		/// <param name="geometry">Geometry to be machined.</param>
		/// <param name="zRange">Range to be machined.</param>
		/// <param name="stepOver">Tool offset</param>
		/// <param name="stepDown">Tool depth</param>
		public Clearing2D(Setup setup, EndMill cutter, Geometry2D geometry, Interval zRange, double stepOver, double stepDown) : base(setup, cutter, geometry, zRange, stepDown)
        {
            // The stock has to be stored before DoWork, because it sets both the upper Z bound of
            // the depth steps and the outer clearing region.
            stock = setup.Stock;
            this.stepOver = stepOver;
            EstimateSafetyHeights(stock);

            // The helix ramp is sized from the cutter. Ramp reads and writes pocketRamp directly,
            // so replacing Ramp replaces this default.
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
        private Stock stock = null;

        /// <summary>
        /// The heavy job is done here. Checks whether the operation has been cancelled, performs computations and checks again. Runs on a different thread.
        /// </summary>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            double leftLimitOrig = zRange.Low;
            double rightLimit = zRange.High;
            // The top of the stepping range is the higher of zRange.High and the stock top, so
            // passes start above any stock that sits above the requested range.
            double[] steps = ComputeStepsZ(leftLimitOrig, Math.Max(rightLimit, stock.RangeZ.High), stepDown, tolerance);

            Region outerRegion;
            bool cutDirClockwise;

            outerRegion = GetOuterRegion(cutter, stock, geometry.GetBoxMin(transformMatrix), geometry.GetBoxMax(transformMatrix), tolerance);

            // Any mode other than Conventional, including climb, cuts clockwise.
            cutDirClockwise = CutDirectionMode != cutDirectionType.Conventional;

            var tessellatedLoops = ((Geometry2D)geometry).GetPolylines(transformMatrix);
            List<ToolpathBase> computeOffsets = new List<ToolpathBase>(tessellatedLoops.Length);
            // The offset distance is the cutter radius plus the radial stock to leave. For
            // example, a 10 diameter cutter with 0.5 stock gives 5.5.
            computeOffsets.AddRange(PocketPlanner.CreateOffsetToolPaths(Tuple.Create(0.0, tessellatedLoops),
                 outerRegion.BoxMin, outerRegion.BoxMax, cutter.Diameter / 2 + RadialStockToLeave, stepOver, 0, outerRegion, false, cutDirClockwise, out var outerCircularRegions));

            // Circular regions returned by the planner get their own toolpaths, cut in the
            // opposite rotation (!cutDirClockwise).
            foreach (Region outerCircularRegion in outerCircularRegions)
                computeOffsets.AddRange(RegionToolpath.BuildToolPaths(outerCircularRegion, ApproximateContours(outerCircularRegion.ContourList, tolerance),
                    cutter, stepOver, RadialStockToLeave,
                                0, false, !cutDirClockwise, StringResources.GetString(923209735), this, worker, doWorkEventArgs));

            ComputingPassesText = StringResources.GetString(923209735);

            ToolpathBase[][] passes = new ToolpathBase[steps.Length][];
            for (int i = 0; i < steps.Length; i++)
            {
                // The same 2D offsets are reused at every depth. Each step only places them at
                // steps[i].
                passes[i] = Transpose(computeOffsets, steps[i]);

                // Cancelling returns before AddMotions, so a cancelled run adds no motions.
                if (!UpdateProgressAndCheckCancelled(i, steps.Length, ComputingPassesText, worker, doWorkEventArgs))
                    return;
            }

            SetComputedMillingPasses(passes, log, true);
        }
    }
}
