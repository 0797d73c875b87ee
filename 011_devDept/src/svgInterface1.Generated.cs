/*
 * Projects section curves of hidden-line entities into 2D view space, reduces a dense matrix with
 * blocked reflectors, invokes keyed entries read from an embedded resource, encrypts text to a
 * file, builds report headers and reads ranged operand values. GetSectionCurves cuts a Brep or
 * Surface with a plane and gives the resulting 3D curves to ProjectCurves, which maps each piece
 * through Camera.Project into one HdlCurve per piece. BandSolver either receives its collaborators
 * or builds the whole graph itself, then uses them in a fixed order for each column block.
 * RemoteInvoker passes arguments as object arrays to a fresh cache-slot invoker for every call.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using devDept.Eyeshot.v2025;

internal partial class HiddenLineWireData : devDept.Eyeshot.SilhoWireData
{
   /// <summary>
   /// Projects bReps and Surfaces, sections them, extracts wires.
   /// </summary>
   internal System.Collections.Generic.List<devDept.Eyeshot.HiddenLinesView.HdlCurve> GetSectionCurves (devDept.Geometry.Plane i_plane,devDept.Graphics.RenderContextBase i_renderContext,System.Double[] i_m,System.Int32[] i_n)
   {
      System.Collections.Generic.List<devDept.Eyeshot.HiddenLinesView.HdlCurve> res = new System.Collections.Generic.List<devDept.Eyeshot.HiddenLinesView.HdlCurve>();

      // Only Brep and Surface entities produce curves; any other entity type returns a new empty
      // list rather than throwing.
      devDept.Eyeshot.Entities.Brep brep = this.Entity as devDept.Eyeshot.Entities.Brep;

      if (brep != null)
      {
         // The plane is sectioned in the entity's own coordinates; ProjectCurves later applies the
         // entity Transformation before projecting.
         devDept.Eyeshot.Entities.ICurve[] sectionedCurves = brep.Section (i_plane, 0);
         res = this.ProjectCurves (sectionedCurves, i_renderContext, i_m, i_n, i_plane);
      }
      else
      {
         devDept.Eyeshot.Entities.Surface surface = this.Entity as devDept.Eyeshot.Entities.Surface;

         if (surface != null)
         {
            devDept.Eyeshot.Entities.ICurve[] sectionedCurves = surface.Section (i_plane, 0);
            res = this.ProjectCurves (sectionedCurves, i_renderContext, i_m, i_n, i_plane);
         }
         else
         {
            return new System.Collections.Generic.List<devDept.Eyeshot.HiddenLinesView.HdlCurve>();
         }
      }

      return res;
   }

   /// <summary>
   /// Every projected piece is tagged with this.Entity, index -1, Parents and Attributes, so the
   /// output stays linked to the source entity. Pieces whose projected size is at most 1e-12 are
   /// skipped rather than emitted.
   /// </summary>
   private System.Collections.Generic.List<devDept.Eyeshot.HiddenLinesView.HdlCurve> ProjectCurves (System.Collections.Generic.IReadOnlyList<devDept.Eyeshot.Entities.ICurve> i_curves,devDept.Graphics.RenderContextBase i_renderContext,System.Double[] i_m,System.Int32[] i_n,devDept.Geometry.Plane i_plane)
   {
      // Count only sets the initial capacity; splitting into individual curves and skipping
      // degenerate pieces make the final count differ.
      System.Collections.Generic.List<devDept.Eyeshot.HiddenLinesView.HdlCurve> res = new System.Collections.Generic.List<devDept.Eyeshot.HiddenLinesView.HdlCurve>(i_curves.Count);

      devDept.Geometry.Vector3D planeNormal = i_plane.AxisZ;
      // The normal is cloned before transforming so that the AxisZ of the caller's plane is not
      // changed in place.
      if (this.Transformation != null)
      {
         planeNormal = (devDept.Geometry.Vector3D)planeNormal.Clone ();
         planeNormal.TransformBy (this.Transformation);
      }

      foreach (devDept.Eyeshot.Entities.ICurve curve in i_curves)
      {
         // Each individual curve is transformed in place, which changes the curves returned by
         // Section; this happens before any projection so all points are in world space.
         foreach (devDept.Eyeshot.Entities.ICurve individualCurve in curve.GetIndividualCurves())
         {
            if (this.Transformation != null)
               ((devDept.Eyeshot.Entities.Entity)individualCurve).TransformBy (this.Transformation);

            System.Double projx;
            System.Double projy;
            // Only projx and projy are used; the third projected value is discarded for every
            // curve type.
            System.Double tmpProj;

            // An Arc whose IsCircle is true does not enter this branch and falls through to the
            // later type tests.
            if (individualCurve is devDept.Eyeshot.Entities.Arc arc && !arc.IsCircle)
            {
               // project center, start and endpoint
               devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                  arc.Center.X, arc.Center.Y, arc.Center.Z, out projx, out projy, out tmpProj);

               Point2D projectedArcCenter = new Point2D (projx, projy);

               devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                  arc.StartPoint.X, arc.StartPoint.Y, arc.StartPoint.Z, out projx, out projy, out tmpProj);

               Point2D projectedArcStart = new Point2D (projx, projy);

               devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                  arc.EndPoint.X, arc.EndPoint.Y, arc.EndPoint.Z, out projx, out projy, out tmpProj);

               Point2D projectedArcEnd = new Point2D (projx, projy);

               // sorting start and endpoint by the plane axis
               if (devDept.Geometry.Vector3D.AreOpposite (arc.Plane.AxisZ, planeNormal))
                  devDept.Geometry.Utility.Swap (ref projectedArcStart, ref projectedArcEnd);

               // A zero projected radius (for example an arc seen edge-on) is dropped instead of
               // building a degenerate arc.
               if (projectedArcCenter.DistanceTo (projectedArcStart) <= 1e-12)
                  continue;

               // The temporary arc on the XY plane is used only to derive Radius and Angle from
               // the three projected points.
               devDept.Eyeshot.Entities.Arc projArc = new devDept.Eyeshot.Entities.Arc (devDept.Geometry.Plane.XY, projectedArcCenter, projectedArcStart, projectedArcEnd);

               res.Add (new devDept.Eyeshot.HiddenLinesView.HdlArc (projectedArcCenter,
                  projArc.Radius,
                  projArc.Angle,
                  this.Entity, -1, this.Parents, this.Attributes));
            }
            else if (individualCurve is devDept.Eyeshot.Entities.Circle circle)
            {
               // The projected radius comes from the start point alone. For example, a center
               // projecting to (10,20) and a start point to (13,24) give radius 5.
               System.Double projradius;

               // Project the center
               devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                  circle.Center.X, circle.Center.Y, circle.Center.Z, out projx, out projy, out tmpProj);

               Point2D projectedCircleCenter = new Point2D (projx, projy);

               // pick a point on the circle and project it
               devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                  circle.StartPoint.X, circle.StartPoint.Y, circle.StartPoint.Z, out projx, out projy, out tmpProj);
               
               Point2D startHdlArcpt = new Point2D (projx, projy);

               projradius = projectedCircleCenter.DistanceTo (startHdlArcpt);

               // A circle whose projected radius is at most 1e-12 is skipped.
               if (projradius <= 1e-12)
                  continue;
               
               res.Add (new devDept.Eyeshot.HiddenLinesView.HdlArc (projectedCircleCenter,
                  projradius,
                  new devDept.Geometry.Interval (0, 2 * System.Math.PI),
                  this.Entity, -1, this.Parents, this.Attributes));
            }
            else if (individualCurve is devDept.Eyeshot.Entities.Curve curve2)
            {
               // Control points are projected one by one and the degree and knot vector are reused
               // unchanged, so the spline keeps its parameterization.
               Point4D[] cpts = new Point4D[curve2.ControlPoints.Length];
               for (System.Int32 j = 0; j < cpts.Length; j++)
               {
                  Point4D current = curve2.ControlPoints[j];
                  Point3D tmp = current.Euclid;
                  devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                     tmp.X, tmp.Y, tmp.Z, out projx, out projy, out tmpProj);

                  System.Double w = current.W;
                  // The projected point is stored in weighted form. For example, w = 0.5 and a
                  // projected (4, 6) give (2, 3, 0, 0.5).
                  cpts[j] = new devDept.Geometry.Point4D (projx * w, projy * w, 0, w);
               }

               // The control-polygon length is summed over the stored X and Y values; with a
               // single control point the loop does not run and the length stays 0, so the spline
               // is skipped.
               System.Double tmpLength = 0;
               for (System.Int32 j = 0; j < cpts.Length - 1; j++)
                  tmpLength += devDept.Geometry.Point2D.Distance (cpts[j], cpts[j + 1]);

               if (tmpLength <= 1e-12)
                  continue;

               res.Add (new devDept.Eyeshot.HiddenLinesView.HdlSpline (curve2.Degree, curve2.KnotVector, cpts,
                  this.Entity, -1, this.Parents, this.Attributes));
            }
            else if (individualCurve is devDept.Eyeshot.Entities.Ellipse ellipse)
            {
               // Reversing happens before the points are sampled, so PointAt(0) and PointAt(π/2)
               // reflect the orientation that matches planeNormal. The ellipse is changed in
               // place.
               if (devDept.Geometry.Vector3D.AreOpposite (ellipse.Plane.AxisZ, planeNormal))
                  ellipse.Reverse();

               // projected ellipse
               devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                  ellipse.Center.X, ellipse.Center.Y, ellipse.Center.Z, out projx, out projy, out tmpProj);

               Point2D center = new Point2D (projx, projy);

               // The points at parameters 0 and π/2 are projected to give the two semi-axis
               // lengths a and b as distances from the projected center.
               Point3D tmp = ellipse.PointAt (0);
               devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                  tmp.X, tmp.Y, tmp.Z, out projx, out projy, out tmpProj);

               Point3D tmp_1 = new Point3D (projx, projy);

               System.Double a = center.DistanceTo (tmp_1);

               if (a <= 1e-12)
                  continue;

               tmp = ellipse.PointAt (System.Math.PI / 2);
               devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                  tmp.X, tmp.Y, tmp.Z, out projx, out projy, out tmpProj);

               Point3D tmp_2 = new Point3D (projx, projy);

               System.Double b = center.DistanceTo (tmp_2);

               if (b <= 1e-12)
                  continue;

               // The plane passes through the projected center and the two projected axis points,
               // all at Z = 0, so its axes follow the projected semi-axes.
               Plane projectionPlane = new Plane (new Point3D (center.X, center.Y), tmp_1, tmp_2);
               
               devDept.Geometry.Interval angle;
               // Only an open elliptical arc keeps its own angle interval; closed ones and plain
               // ellipses get the full 0 to 2π range.
               if (ellipse is devDept.Eyeshot.Entities.EllipticalArc eArc && !eArc.IsClosed)
                  angle = new devDept.Geometry.Interval (eArc.Angle.Low, eArc.Angle.High);
               else
                  angle = new devDept.Geometry.Interval (0, 2 * System.Math.PI);

               res.Add (new devDept.Eyeshot.HiddenLinesView.HdlEllipticalArc (projectionPlane, a, b, angle,
                  this.Entity, -1, this.Parents, this.Attributes));
            }
            else if (individualCurve is devDept.Eyeshot.Entities.Line line)
            {
               // A line becomes a two-point HdlLinearPath and is skipped when both ends project to
               // the same point within 1e-12.
               devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                  line.StartPoint.X, line.StartPoint.Y, line.StartPoint.Z, out projx, out projy, out tmpProj);

               Point2D proStart = new Point2D (projx, projy);

               devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                  line.EndPoint.X, line.EndPoint.Y, line.EndPoint.Z, out projx, out projy, out tmpProj);

               Point2D proEnd = new Point2D (projx, projy);

               if (proStart.DistanceTo (proEnd) <= 1e-12)
                  continue;

               res.Add (new devDept.Eyeshot.HiddenLinesView.HdlLinearPath (new Point2D[] { proStart, proEnd },
                  this.Entity, -1, this.Parents, this.Attributes));
            }
            else if (individualCurve is devDept.Eyeshot.Entities.LinearPath linearPath)
            {
               // Every vertex is projected, and the path is dropped when the summed projected
               // segment length is at most 1e-12.
               Point2D[] pnts = new devDept.Geometry.Point2D[linearPath.Vertices.Length];
               for (System.Int32 j = 0; j < pnts.Length; j++)
               {
                  Point3D tmp = linearPath.Vertices[j];
                  devDept.Eyeshot.Camera.Project (i_renderContext, i_m, i_n, 
                     tmp.X, tmp.Y, tmp.Z, out projx, out projy, out tmpProj);

                  pnts[j] = new devDept.Geometry.Point2D (projx, projy);
               }

               System.Double tmpLength = 0;
               for (System.Int32 j = 0; j < pnts.Length - 1; j++)
                  tmpLength += devDept.Geometry.Point2D.Distance (pnts[j], pnts[j + 1]);

               if (tmpLength <= 1e-12)
                  continue;

               res.Add (new devDept.Eyeshot.HiddenLinesView.HdlLinearPath (pnts,
                  this.Entity, -1, this.Parents, this.Attributes));
            }
            else
            {
               // Any other curve type aborts the whole call with this exception, and the curves
               // already collected are discarded.
               throw new System.ArgumentOutOfRangeException(StringResources.GetString(923206315));
            }
         }
      }

      return res;
   }
}

/// <summary>
/// Reduces the columns ilo..ihi of a column-major matrix in blocks of up to 64 columns, then
/// handles the remaining columns with a single unblocked call. It reports the workspace size it
/// used in work[1].
/// </summary>
internal sealed class BandSolver
{
   private Buffer3 buffer;
   private ReflectorSolver reflectorSolver;
   private Builder builder;
   private ReflectorSolver2 blockReflectorSolver;
   private Assembler2 assembler;
   private GradientCalc gradientCalc;
   private ErrorLog errorLog;
   private BufferPool2 bufferPool;
   /// <summary>
   /// The size 4160 is 65 × 64: a leading dimension of 65 (passed as 65 below) times the block size
   /// cap of 64.
   /// </summary>
   private System.Double[] workspace = new System.Double[4160];

   /// <summary>
   /// Takes already-built collaborators, so one collaborator graph can be shared between instances.
   /// </summary>
   public BandSolver (Buffer3 iBuffer,ReflectorSolver iReflectorSolver,Builder iBuilder,
      ReflectorSolver2 iBlockReflectorSolver,Assembler2 iAssembler,GradientCalc iGradientCalc,
      ErrorLog iErrorLog,BufferPool2 iBufferPool)
   {
      this.buffer = iBuffer;
      this.reflectorSolver = iReflectorSolver;
      this.builder = iBuilder;
      this.blockReflectorSolver = iBlockReflectorSolver;
      this.assembler = iAssembler;
      this.gradientCalc = iGradientCalc;
      this.errorLog = iErrorLog;
      this.bufferPool = iBufferPool;
   }

   #region Constructors

   /// <summary>
   /// Default constructor
   /// </summary>
   public BandSolver ()
   {
      // Each dependency is created before the objects that take it, and shared instances such as
      // matcher, errorLog, context, builder, gradientCalc and dispatcher are passed to several
      // consumers. These locals hide the fields until they are assigned at the end.
      Buffer3 buffer = new Buffer3();
      StringMatcher matcher = new StringMatcher();
      ErrorLog errorLog = new ErrorLog();
      Context context = new Context();
      MagnitudeCalculator magnitude = new MagnitudeCalculator();
      VectorMath4 vectorMath = new VectorMath4();
      MatrixColumnScaler columnScaler = new MatrixColumnScaler();
      WorkspaceBuffer workspaceBuffer = new WorkspaceBuffer();
      ArrayPool arrayPool = new ArrayPool();
      TimerSource timer = new TimerSource();
      MatrixMultiplier multiplier = new MatrixMultiplier(matcher, errorLog);
      BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(errorLog);
      MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
      MachineParameters machineParameters = new MachineParameters(context);
      ArrayReader arrayReader = new ArrayReader(context);
      LevelEstimator levelEstimator = new LevelEstimator(context);
      Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
      Dispatcher2 dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline),
         magnitude, vectorMath, columnScaler);
      ReflectorSolver reflectorSolver = new ReflectorSolver(updater, dispatcher, errorLog);
      Builder builder = new Builder(matcher, errorLog);
      LayoutConverter layoutConverter = new LayoutConverter(matcher);
      GradientCalc gradientCalc = new GradientCalc(matcher, errorLog);
      TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, errorLog);
      ReflectorSolver2 blockReflectorSolver = new ReflectorSolver2(buffer, workspaceBuffer,
         builder, multiplier, layoutConverter, dispatcher, columnScaler, gradientCalc,
         triangularSolver);
      Assembler2 assembler = new Assembler2(matcher, workspaceBuffer, builder, gradientCalc);
      BufferPool2 bufferPool = new BufferPool2(arrayPool, timer);
      this.buffer = buffer;
      this.reflectorSolver = reflectorSolver;
      this.builder = builder;
      this.blockReflectorSolver = blockReflectorSolver;
      this.assembler = assembler;
      this.gradientCalc = gradientCalc;
      this.errorLog = errorLog;
      this.bufferPool = bufferPool;
   }

   #endregion Constructors

   #region Methods

   /// <summary>
   /// A workspace query is made by passing iLwork = -1, which returns at once with the suggested
   /// size in iWork[iOffWork]. Invalid arguments set oInfo to a negative argument position and
   /// return after logging it.
   /// </summary>
   public void SolveBanded (System.Int32 iN,System.Int32 iIlo,System.Int32 iIhi,
         ref System.Double[] iA,System.Int32 iOffA,System.Int32 iLda,
         ref System.Double[] iTau,System.Int32 iOffTau,ref System.Double[] iWork,
         System.Int32 iOffWork,System.Int32 iLwork,ref System.Int32 oInfo)
   {
      System.Int32 i;
      System.Int32 j;
      System.Int32 ib;
      System.Int32 nb;
      System.Int32 nh;
      System.Int32 nbMin;
      System.Int32 nx = 0;
      System.Int32 iws;
      System.Int32 ldWork;
      System.Int32 lwkOpt;
      System.Int32 tOff = 0;
      System.Int32 iInfo = 0;
      System.Double ei;
      System.Boolean lQuery = false;

      // The offsets let the body use 1-based indices: element (r, c) is at r + c·lda + aOff. For
      // example, with offA = 0 and lda = 10, element (1,1) maps to 1 + 10 − 1 − 10 = 0.
      System.Int32 aOff = -1 - iLda + iOffA;
      System.Int32 tauOff = -1 + iOffTau;
      System.Int32 workOff = -1 + iOffWork;
      oInfo = 0;
      // The block size is capped at 64. The suggested size n·nb is written before validation, so
      // iWork must hold at least one element even when the call fails.
      nb = System.Math.Min(64, this.bufferPool.ResolveParameter(1, StringResources.GetString(923160484),
            StringResources.GetString(923160859), iN, iIlo, iIhi, -1));
      lwkOpt = iN * nb;
      iWork[1 + workOff] = lwkOpt;
      lQuery = (iLwork == -1);

      // Checks run in order and only the first failure is kept; for example, n = 5 with ilo = 0
      // gives -2.
      if (iN < 0)
         oInfo = -1;
      else if (iIlo < 1 || iIlo > System.Math.Max(1, iN))
         oInfo = -2;
      else if (iIhi < System.Math.Min(iIlo, iN) || iIhi > iN)
         oInfo = -3;
      else if (iLda < System.Math.Max(1, iN))
         oInfo = -5;
      else if (iLwork < System.Math.Max(1, iN) && !lQuery)
         oInfo = -8;

      if (oInfo != 0)
      {
         this.errorLog.ReportIllegalValue(StringResources.GetString(923160484), -oInfo);
         return;
      }

      // A query returns here, after validation, so a query with bad arguments still reports an
      // error.
      if (lQuery)
         return;

      // The tau entries outside ilo..ihi−1 are set to zero because no reflector is produced for
      // those columns.
      for (i = 1; i <= iIlo - 1; i++)
         iTau[i + tauOff] = 0.0;

      for (i = System.Math.Max(1, iIhi); i <= iN - 1; i++)
         iTau[i + tauOff] = 0.0;

      // With at most one column in range there is nothing to reduce, so the reported workspace is
      // 1.
      nh = iIhi - iIlo + 1;
      if (nh <= 1)
      {
         iWork[1 + workOff] = 1.0;
         return;
      }

      nb = System.Math.Min(64, this.bufferPool.ResolveParameter(1, StringResources.GetString(923160484),
            StringResources.GetString(923160859), iN, iIlo, iIhi, -1));
      nbMin = 2;
      iws = 1;

      // Blocking is used only when 1 < nb < nh. The crossover nx is at least nb; when nx ≥ nh, iws
      // stays 1 and the later loop does not run.
      if (nb > 1 && nb < nh)
      {
         nx = System.Math.Max(nb, this.bufferPool.ResolveParameter(3, StringResources.GetString(923160484),
               StringResources.GetString(923160859), iN, iIlo, iIhi, -1));
         if (nx < nh)
         {
            iws = iN * nb;

            // When the workspace is short, nb shrinks to fit. For example, n = 100, nb = 32 and
            // lwork = 1000 give iws = 3200, which is too large; with nbMin = 2, 1000 ≥ 200, so nb
            // becomes 10.
            if (iLwork < iws)
            {
               nbMin = System.Math.Max(2, this.bufferPool.ResolveParameter(2, StringResources.GetString(923160484),
                     StringResources.GetString(923160859), iN, iIlo, iIhi, -1));
               if (iLwork >= iN * nbMin)
                  nb = (iLwork / iN);
               else
                  nb = 1;
            }
         }
      }

      ldWork = iN;
      // In this case i stays at ilo and every column is left to the unblocked call after the loop.
      if (nb < nbMin || nb >= nh)
      {
         i = iIlo;
      }
      else
      {
         i = iIlo;
         // nb is at least nbMin (2) here, so the loop advances upward and stops nx columns before
         // ihi.
         while ((nb >= 0) ? (i <= iIhi - 1 - nx) : (i >= iIhi - 1 - nx))
         {
            // The last block is trimmed so it never runs past column ihi.
            ib = System.Math.Min(nb, iIhi - i);

            // Builds the block for columns i..i+ib−1, using this.workspace with leading dimension
            // 65 and iWork with leading dimension n; the later calls read both.
            this.blockReflectorSolver.ApplyBlockedReflectors(iIhi, i, ib, ref iA,
                  1 + i * iLda + aOff, iLda, ref iTau, i + tauOff, ref this.workspace,
                  tOff, 65, ref iWork, iOffWork, ldWork);

            // This element is temporarily set to 1.0 so the following multiply sees a unit leading
            // entry, and it must be restored afterwards; reordering these three steps would
            // corrupt the matrix.
            ei = iA[i + ib + (i + ib - 1) * iLda + aOff];
            iA[i + ib + (i + ib - 1) * iLda + aOff] = 1.0;
            // Updates rows 1..ihi of columns i+ib..ihi with a scale of -1.0 and beta 1.0, using
            // the ib-column work block.
            this.builder.MultiplyMatrices(StringResources.GetString(923160699),
                  StringResources.GetString(923160564), iIhi, iIhi - i - ib + 1, ib, -1.0,
                  iWork, iOffWork, ldWork, iA, i + ib + i * iLda + aOff, iLda, 1.0,
                  ref iA, 1 + (i + ib) * iLda + aOff, iLda);
            iA[i + ib + (i + ib - 1) * iLda + aOff] = ei;

            // Operates on the first i rows of the work block against the ib−1 columns of A that
            // start at row i+1.
            this.gradientCalc.Multiply(StringResources.GetString(923160509),
                  StringResources.GetString(923160643), StringResources.GetString(923160564),
                  StringResources.GetString(923160631), i, ib - 1, 1.0, iA,
                  i + 1 + i * iLda + aOff, iLda, ref iWork, iOffWork, ldWork);

            // Subtracts work column j from column i+j+1 of A for the first i rows, once for each
            // of the first ib−1 block columns.
            for (j = 0; j <= ib - 2; j++)
               this.buffer.Apply(i, -1.0, iWork, ldWork * j + 1 + workOff, 1, ref iA,
                     1 + (i + j + 1) * iLda + aOff, 1);

            // Applies the block to rows i+1..ihi of the trailing columns i+ib..n, using the block
            // stored in this.workspace.
            this.assembler.ApplyPanelUpdate(StringResources.GetString(923160654),
                  StringResources.GetString(923160564), StringResources.GetString(923160432),
                  StringResources.GetString(923160418), iIhi - i, iN - i - ib + 1, ib, iA,
                  i + 1 + i * iLda + aOff, iLda, this.workspace, tOff, 65, ref iA,
                  i + 1 + (i + ib) * iLda + aOff, iLda, ref iWork, iOffWork, ldWork);

            i += nb;
         }
      }

      // Update remaining part
      this.reflectorSolver.ApplyReflector(iN, i, iIhi, ref iA, iOffA, iLda, ref iTau,
            iOffTau, ref iWork, iOffWork, ref iInfo);

      // Reports the workspace actually required, which is 1 when the blocked path was not set up;
      // any status returned by the remainder call in iInfo is not passed on.
      iWork[1 + workOff] = iws;
   }
   #endregion Methods
}

/// <summary>
/// Each method packs its arguments into an object array and calls Invoke on a new CacheSlots
/// instance with a new resource stream and a fixed key string, then casts the result.
/// </summary>
internal static class RemoteInvoker
{
   internal static LicenseData InvokeWithOutFlag (
         System.String iArgument,out System.Boolean oFlag)
   {
      // Slot 1 starts as false and is read back after the call, so the invoked target can return
      // the flag through the array.
      object[] invokeParams = new object[2];
      invokeParams[0] = iArgument;
      invokeParams[1] = false;

      CacheSlots slots = ResourceHelper.CreateCacheSlots();
      System.IO.Stream mustream = ResourceHelper.GetResourceStream();

      try
      {
         return (LicenseData)slots.Invoke(mustream,
            "C;Rg&a2Z*S", invokeParams);
      }
      finally
      {
         // Because this runs in finally, oFlag is copied from slot 1 even when Invoke throws; it
         // stays false if the call left the slot unchanged.
         oFlag = (System.Boolean)invokeParams[1];
      }
   }

   /// <summary>
   /// The three strings are passed in order and the result is cast to string.
   /// </summary>
   internal static string InvokeWithThreeStrings (System.String iFirst,System.String iSecond,
         System.String iThird)
   {
      object[] invokeParams = new object[3];
      invokeParams[0] = iFirst;
      invokeParams[1] = iSecond;
      invokeParams[2] = iThird;

      return (System.String)ResourceHelper.CreateCacheSlots().Invoke(
         ResourceHelper.GetResourceStream(), "&Al9!a2Z*\\",
         invokeParams);
   }

   /// <summary>
   /// AES.Create defaults to CBC mode with PKCS7 padding. The key and IV are the UTF-8 bytes of the
   /// given strings, so the key must encode to 16, 24 or 32 bytes and the IV to 16 bytes, or the
   /// setters throw.
   /// </summary>
   internal static void EncryptToFile (System.String iPlainText,
         System.String iFilePath,System.String iKey,System.String iIv)
   {
      using (System.Security.Cryptography.Aes aes =
         System.Security.Cryptography.Aes.Create())
      {
         // A non-ASCII character takes more than one byte, so a 16-character key is 16 bytes only
         // when every character is ASCII.
         aes.Key = System.Text.Encoding.UTF8.GetBytes(iKey);
         aes.IV = System.Text.Encoding.UTF8.GetBytes(iIv);

         System.Security.Cryptography.ICryptoTransform encryptor =
            aes.CreateEncryptor(aes.Key, aes.IV);

         using (System.IO.MemoryStream msEncrypt =
            new System.IO.MemoryStream())
         {
            // Disposing the writer and then the crypto stream flushes the last padded block into
            // msEncrypt; reading the buffer inside these blocks would miss it.
            using (System.Security.Cryptography.CryptoStream csEncrypt =
               new System.Security.Cryptography.CryptoStream(msEncrypt,
               encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
            {
               using (System.IO.StreamWriter swEncrypt =
                  new System.IO.StreamWriter(csEncrypt))
               {
                  swEncrypt.Write(iPlainText);
               }
            }

            // MemoryStream.ToArray still works after the crypto stream has closed it, so the
            // ciphertext is read here and Base64-encoded as text.
            System.String encoded = System.Convert.ToBase64String(
               msEncrypt.ToArray());

            FileHelper.WriteFileSafely (encoded, iFilePath);
         }
      }
   }

   /// <summary>
   /// Takes one LicenseData and returns the invoked result cast to bool.
   /// </summary>
   private static System.Boolean Validate (
         LicenseData iLicense)
   {
      object[] invokeParams = new object[1];
      invokeParams[0] = iLicense;

      return (System.Boolean)ResourceHelper.CreateCacheSlots().Invoke(
         ResourceHelper.GetResourceStream(), ",/V13a2Z*V", invokeParams);
   }

   /// <summary>
   /// Takes one LicenseData and returns the invoked result cast to string.
   /// </summary>
   private static System.String Describe (
         LicenseData iLicense)
   {
      object[] invokeParams = new object[1];
      invokeParams[0] = iLicense;

      return (System.String)ResourceHelper.CreateCacheSlots().Invoke(
         ResourceHelper.GetResourceStream(), ",Jq:4a2Z*c", invokeParams);
   }
}

internal static class ReportTemplate
{
   public static System.String HeaderText;
   public static System.String FullHeader;

   static ReportTemplate()
   {
      // Five resource strings are joined with Environment.NewLine, so the header has five lines
      // and no trailing newline.
      HeaderText = $"{StringResources.GetString(923172645)}{System.Environment.NewLine}{StringResources.GetString(923172596)}{System.Environment.NewLine}{StringResources.GetString(923172551)}{System.Environment.NewLine}{StringResources.GetString(923172498)}{System.Environment.NewLine}{StringResources.GetString(923172442)}";
      // FullHeader depends on HeaderText, so this line must stay after the assignment above.
      FullHeader = StringResources.GetString(923172425) + System.Environment.NewLine + HeaderText;
   }

   /// <summary>
   /// Passes straight to String.Format, which throws FormatException when a placeholder index
   /// exceeds the argument count.
   /// </summary>
   public static String FormatMessage (System.String iFormat,
         System.Object[] iArgs)
   {
      return System.String.Format(iFormat, iArgs);
   }
}

/// <summary>
/// Exposes the value, minimum, maximum and clamp mode of a RangedOperand taken from an ItemWrapper.
/// </summary>
internal sealed class PointAccessor
{
   /// <summary>
   /// After the parameterless constructor this stays null, so the getters need an instance built
   /// from an ItemWrapper.
   /// </summary>
   private RangedOperand operand = null;

   public PointAccessor ()
   {
   }

   public PointAccessor (ItemWrapper iStream)
   {
      // Wrappers whose handle is not RangedOperand are rejected with a plain Exception before
      // Inner is read.
      if (iStream.GetHandle() != ValueKind.RangedOperand)
         throw new System.Exception();

      RangedOperand tmp =
         iStream.Inner as RangedOperand;

      operand = tmp;
   }

   public System.Double GetX ()
   {
      // GetX, GetY and GetZ return the value, the minimum and the maximum of the operand, in that
      // order.
      return operand.ReadValue();
   }

   public System.Double GetY ()
   {
      return operand.ReadMinimum();
   }

   public System.Double GetZ ()
   {
      return operand.ReadMaximum();
   }

   public ClampMode GetDirection ()
   {
      return operand.ReadClampMode();
   }
}
