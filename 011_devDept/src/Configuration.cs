using System;
using System.IO;

/// <summary>
/// Settings and in/out data of one run of the mesher (MeshBuilder2): the options, the catalog that
/// carries the input arrays, the output statistics and the error state, and the progress callback.
/// </summary>
internal static class Configuration
{
    /// <summary>
    /// Progress callback: gets the current step label and the progress in percent; a false return
    /// asks the run to stop.
    /// </summary>
    public delegate bool MeshSource(string label, int percent);

    /// <summary>
    /// Options of a run. MeshBuilder2.Run clamps gwg and switches off the settings that cannot be
    /// used together before it starts.
    /// </summary>
    internal sealed class MeshOptions
    {
        /// <summary>
        /// What Run does: ax runs the full pipeline, bax only regularizes the given mesh, cax
        /// meshes the given points and regularizes them.
        /// </summary>
        public enum ow
        {
            ax = 0,
            bax = 1,
            cax = 2,
        }

        public ow gvq = ow.ax;
        public bool gvr;
        /// <summary>Number of classes passed to SplitInto.</summary>
        public int gvs;
        /// <summary>Refinement on.</summary>
        public bool gvt;
        public bool gvu;
        /// <summary>The five operations of the regularization passes (GraphRefiner.Optimize).</summary>
        public bool gvv = true;
        public bool gvw = true;
        public bool gvx = true;
        public bool gvy = true;
        public bool gvz = true;
        public bool gwa;
        /// <summary>Compute the edge length histogram (FillDistances) at the end.</summary>
        public bool gwb;
        /// <summary>Largest number of nodes the run may create.</summary>
        public uint gwc = uint.MaxValue;
        /// <summary>Number of regularization passes; 0 skips regularization.</summary>
        public uint gwd;
        public double gwe;
        /// <summary>Energy limit of the size estimate; double.MaxValue means none.</summary>
        public double gwf = double.MaxValue;
        /// <summary>Weight of the optimal size near boundaries, in [0, 1].</summary>
        public double gwg;
        public double gwh;
        /// <summary>Base value and limit of the progress counter of the run.</summary>
        public double gwl;
        public double gwm = 1.0;
        /// <summary>Log of the run; messages of level 0 and 1 are written to it when set.</summary>
        public StreamWriter LogWriter;
        /// <summary>Report progress through the MeshSource callback.</summary>
        public bool UseTimer;
    }

    /// <summary>
    /// In/out data of a run: input nodes and connectivities, the lists of discarded entities, the
    /// statistics and the error state that the run copies back.
    /// </summary>
    internal sealed class ErrorCatalog
    {
        public enum ErrorCodes
        {
            CM2_NO_ERROR = 0,
            CM2_LICENSE_ERROR,
            CM2_MODE_ERROR,
            CM2_DATA_ERROR,
            CM2_NODES_LIMIT_ERROR,
            CM2_NODE_ERROR,
            CM2_EDGE_ERROR,
            CM2_FACE_ERROR,
            CM2_BOUNDARY_ERROR,
            CM2_DEGENERATED_ELEMENT,
            CM2_SYSTEM_MEMORY_ERROR,
        }

        public enum MeshWarning
        {
            CM2_NO_WARNING = 0,
            CM2_INTERRUPTION,
            CM2_NODES_LIMIT_WARNING,
            CM2_NODE_DISCARDED,
            CM2_EDGE_DISCARDED,
            CM2_FACE_DISCARDED,
            CM2_SHAPE_QUALITY_WARNING,
            CM2_BOUNDARY_WARNING,
        }

        /// <summary>Node coordinates, one node per column.</summary>
        public Context2 NodeData = new Context2(Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM));
        /// <summary>Triangles, one per row.</summary>
        public PixelGrid gwu = new PixelGrid();
        /// <summary>Boundary edges, one per row.</summary>
        public PixelGrid FaceData = new PixelGrid();
        /// <summary>Nodes to mesh that belong to no edge.</summary>
        public UIntVector NodeFlags = new UIntVector();
        public UIntVector gwx = new UIntVector();
        public PixelGrid gwy = new PixelGrid();
        /// <summary>Size values, one per node.</summary>
        public IDoubleVector gwz = new IDoubleVector();
        public PixelGrid gxa = new PixelGrid();
        /// <summary>Discarded triangles, discarded edges, discarded nodes and nodes off the mesh.</summary>
        public UIntVector gxb = new UIntVector();
        public UIntVector gxc = new UIntVector();
        public UIntVector gxd = new UIntVector();
        public UIntVector gxe = new UIntVector();
        /// <summary>Element colours; when not empty only the elements it selects are meshed.</summary>
        public IIntVector gxf = new IIntVector();
        /// <summary>Neighbour of each element across each face, element scores and the label of
        /// each node, as DomainGraph.SaveState leaves them.</summary>
        public PixelGrid AdjacencyOrder = new PixelGrid();
        public IDoubleVector Scores = new IDoubleVector();
        public UIntVector Labels = new UIntVector();
        public UIntVector gxh = new UIntVector();
        /// <summary>Histogram of the element scores.</summary>
        public ResultSink ScoreSink = new ResultSink();
        /// <summary>Histogram of the edge lengths.</summary>
        public ResultSink gxk = new ResultSink();
        /// <summary>Counts before and after the run.</summary>
        public uint NodesBefore;
        public uint FacesBefore;
        public uint TetrasBefore;
        public uint NodesAfter;
        public uint FacesAfter;
        public uint TetrasAfter;
        /// <summary>Counts of the mesh DomainGraph.CheckpointState leaves.</summary>
        public uint LabeledPointCount;
        public uint PointCount;
        public uint NodeCount;
        public int TagCount;
        public uint gxu;
        public double gxv;
        public double gxw;
        public double gxx;
        public double gxy;
        public double[] gxz = new double[Convert.ToInt32(ConfigHost.DimensionSettings.REFERENCE_DIM)];
        public double[] gya = new double[Convert.ToInt32(ConfigHost.DimensionSettings.REFERENCE_DIM)];
        public int gyb;
        public int gyc;
        /// <summary>Seconds spent in the front, refine and regularize stages.</summary>
        public double gyd;
        public double gye;
        public double gyf;
        public ErrorCodes Error = ErrorCodes.CM2_NO_ERROR;
        public MeshWarning Warning = MeshWarning.CM2_NO_WARNING;
        public string ErrorMessage = string.Empty;
        public string WarningMessage = string.Empty;

        public ErrorCatalog()
        {
        }

        /// <summary>
        /// Copies every array and value of other; the arrays are new, so resetting them here leaves
        /// other as it was.
        /// </summary>
        public ErrorCatalog(ErrorCatalog other)
        {
            NodeData.CopyFrom(other.NodeData);
            gwu = new PixelGrid(other.gwu);
            FaceData = new PixelGrid(other.FaceData);
            NodeFlags = new UIntVector(other.NodeFlags);
            gwx = new UIntVector(other.gwx);
            gwy = new PixelGrid(other.gwy);
            gwz = new IDoubleVector(other.gwz);
            gxa = new PixelGrid(other.gxa);
            gxb = new UIntVector(other.gxb);
            gxc = new UIntVector(other.gxc);
            gxd = new UIntVector(other.gxd);
            gxe = new UIntVector(other.gxe);
            gxf = new IIntVector(other.gxf);
            AdjacencyOrder = new PixelGrid(other.AdjacencyOrder);
            Scores = new IDoubleVector(other.Scores);
            Labels = new UIntVector(other.Labels);
            gxh = new UIntVector(other.gxh);
            ScoreSink = new ResultSink(other.ScoreSink);
            gxk = new ResultSink(other.gxk);
            NodesBefore = other.NodesBefore;
            FacesBefore = other.FacesBefore;
            TetrasBefore = other.TetrasBefore;
            NodesAfter = other.NodesAfter;
            FacesAfter = other.FacesAfter;
            TetrasAfter = other.TetrasAfter;
            LabeledPointCount = other.LabeledPointCount;
            PointCount = other.PointCount;
            NodeCount = other.NodeCount;
            TagCount = other.TagCount;
            gxu = other.gxu;
            gxv = other.gxv;
            gxw = other.gxw;
            gxx = other.gxx;
            gxy = other.gxy;
            gxz = (double[])other.gxz.Clone();
            gya = (double[])other.gya.Clone();
            gyb = other.gyb;
            gyc = other.gyc;
            gyd = other.gyd;
            gye = other.gye;
            gyf = other.gyf;
            Error = other.Error;
            Warning = other.Warning;
            ErrorMessage = other.ErrorMessage;
            WarningMessage = other.WarningMessage;
        }

        public bool HasError()
        {
            return Error != ErrorCodes.CM2_NO_ERROR;
        }

        /// <summary>
        /// Clears the output of an earlier run: the discarded-entity lists, the histograms, the
        /// counts, the statistics, the times and the error state. The input arrays stay.
        /// </summary>
        public void gyx()
        {
            gxb.Clear();
            gxc.Clear();
            gxd.Clear();
            gxe.Clear();
            ScoreSink.ClearBins();
            gxk.ClearBins();
            LabeledPointCount = PointCount = NodeCount = 0u;
            TagCount = 0;
            NodesBefore = FacesBefore = TetrasBefore = 0u;
            NodesAfter = FacesAfter = TetrasAfter = 0u;
            gxu = 0u;
            gxv = gxw = gxx = gxy = 0.0;
            Array.Clear(gxz, 0, gxz.Length);
            Array.Clear(gya, 0, gya.Length);
            gyb = gyc = 0;
            gyd = gye = gyf = 0.0;
            Error = ErrorCodes.CM2_NO_ERROR;
            Warning = MeshWarning.CM2_NO_WARNING;
            ErrorMessage = string.Empty;
            WarningMessage = string.Empty;
        }
    }
}
