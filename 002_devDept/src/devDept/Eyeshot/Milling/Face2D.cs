using System.ComponentModel;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Serialization;
using devDept.Eyeshot.Entities;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Drawing;
using utl = devDept.Geometry.Utility;
using uex = devDept.Geometry.UtilityEx;
using devDept.Graphics;
using Point2D = devDept.Geometry.Point2D;
using Point3D = devDept.Geometry.Point3D;

namespace devDept.Eyeshot.Milling
{
	public class Face2D : Machining
	{
		public Face2D(EndMill cutter, Setup setup, double zHeight, double stepOver, double angleInRadians, double verticalLeadAmount) : base(cutter, setup)
		{
			this.InitializeGeometry(setup, zHeight, stepOver, angleInRadians, verticalLeadAmount);
		}

		public Face2D(EndMill cutter, Setup setup, double stepOver, double angleInRadians, double verticalLeadAmount) : base(cutter, null)
		{
			this.InitializeGeometry(setup, setup.Geometry.BoxMax.Z, stepOver, angleInRadians, verticalLeadAmount);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double zHeight;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point2D startingPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point2D endingPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double angleInRadians;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double verticalLeadIn;

		private void InitializeGeometry(Setup setup, double zHeight, double stepOver, double angleInRadians, double verticalLeadAmount)
		{
			this.stepOver = stepOver;
			this.angleInRadians = angleInRadians;
			this.zHeight = zHeight;
			this.verticalLeadIn = verticalLeadAmount;

			if (setup.Stock != null)
				setup.Stock.GetSizeOnPlane(setup.Plane, out startingPoint, out endingPoint);
			else if (setup.Geometry != null)
			{
				startingPoint = new Point2D(setup.Geometry.BoxMin.X, setup.Geometry.BoxMin.Y);
				endingPoint = new Point2D(setup.Geometry.BoxMax.X, setup.Geometry.BoxMax.Y);
			}
			else
				throw new EyeshotException("Setup must have a geometry or a stock to define the machining zone."); 
			
			LinearPath geo = new LinearPath(setup.Plane, startingPoint, endingPoint);
			geo.Regen(0.0);
			geometry = new Geometry2D(geo)
			{
				modelTransformation = setup.Transformation,
				pathTransformation = setup.toSetupCSTransformation
			};
            geometry.BuildTessellation();

			CutDirectionMode = cutDirectionType.Mixed;

			LeadIn = null;
			Ramp = null;
		}

		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
				Point2D startingPointWithOffset = (Point2D)startingPoint.Clone();
				Point2D endingPointWithOffset = (Point2D)endingPoint.Clone();
				startingPointWithOffset.X -= RadialStockToLeave;
				startingPointWithOffset.Y -= RadialStockToLeave;
				endingPointWithOffset.X += RadialStockToLeave;
				endingPointWithOffset.Y += RadialStockToLeave;

				ToolpathBase[][] cameForeachPass = new[] { GenerateRasterToolPaths(startingPointWithOffset, endingPointWithOffset,
																						  angleInRadians, stepOver, zHeight, CutDirectionMode, 0) };

				SetComputedMillingPasses((IList<ToolpathBase[]>)cameForeachPass, log,false,verticalLeadIn, null);
		}

		internal static ToolpathBase[] GenerateRasterToolPaths(Point2D startingPoint, Point2D endingPoint, double angleInRadians, double stepOver, double zHeight, cutDirectionType cutDirectionType, double offsetForThin)
		{
			Entities.Region reg = new Entities.Region(new LinearPath(startingPoint,
															 endingPoint));
			reg.Regen(0);
			if (offsetForThin != 0)
				reg = uex.DetectRegionsFromContours(reg.QuickOffset(offsetForThin, 0.0), 0, null, false)[0];

			List<IList<Line>> parallelLinesWithLinkMoves = ParallelLinesBetweenPointsRepeating(reg, angleInRadians, stepOver, reg.BoxMin, reg.BoxMax); 

			ToolpathBase[] toolpaths = new ToolpathBase[parallelLinesWithLinkMoves.Count];
			Point3D[] wholePathLine;
			for (int i = 0; i < parallelLinesWithLinkMoves.Count; i++)
			{
				wholePathLine = new Point3D[parallelLinesWithLinkMoves[i].Count * 2];
				if (cutDirectionType == cutDirectionType.Conventional || (cutDirectionType == cutDirectionType.Mixed && i % 2 == 1))
					for (int j = (parallelLinesWithLinkMoves[i].Count - 1); j >= 0; j--)
						foreach (Line matCombination in parallelLinesWithLinkMoves[i])
						{
							wholePathLine[1] = new Point3D(matCombination.StartPoint.X, matCombination.StartPoint.Y, zHeight);
							wholePathLine[0] = new Point3D(matCombination.EndPoint.X, matCombination.EndPoint.Y, zHeight);
						}
				else
					for (int j = 0; j < parallelLinesWithLinkMoves[i].Count; j++)
						foreach (Line matCombination in parallelLinesWithLinkMoves[i])
						{
							wholePathLine[0] = new Point3D(matCombination.StartPoint.X, matCombination.StartPoint.Y, zHeight);
							wholePathLine[1] = new Point3D(matCombination.EndPoint.X, matCombination.EndPoint.Y, zHeight);
						}
				toolpaths[i] = new ClosedPointChain(wholePathLine, false);
			}

			if(cutDirectionType == cutDirectionType.Mixed)
			{
				List<Point3D> wholePathLines = new List<Point3D>(toolpaths.Length*2);
				foreach (var line in toolpaths)
					wholePathLines.AddRange(line.Vertices);
				return new ToolpathBase[] { new ClosedPointChain(wholePathLines.ToArray(), false) };
			}
			else	
				return toolpaths;
		}
	}
}
