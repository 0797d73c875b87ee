/*
 * Gathers several independent helpers for numeric linear algebra, mesh processing, parsed records
 * and value formatting. BandSolver walks the first blockSize rows and columns of a 1-based
 * column-major matrix. At each step it corrects a column and a row with the workX and workY panels
 * built so far, passes them through solver.ryi, and records the results in diagonal, offDiagonal,
 * tauQ and tauP. TriangularFiller writes constants into the same layout, and ShapeAssembler
 * consumes a face sequence, gathers neighbors through a MeshModel and remaps nodal entries.
 * CompositeNode resolves child and parent indices from its expression over successive ClearDirty
 * calls; the remaining types are data holders and extension methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;

internal sealed class DefaultStatus : ModelBase {
    public DefaultStatus() {
    }
}
/// <summary>
/// Plain data holder with no logic: every member except buffer is a public field, and buffer is
/// reached only through GetBuffer and SetBuffer.
/// </summary>
internal sealed class WorkspaceState {
    private Annotation buffer;
    public uint length;
    public Vec3Store primary;
    public Vec3Store secondary;
    public Vec3Store tertiary;
    public Vertex3 anchor;
    public ushort code;
    public char firstMark;
    public char secondMark;
    public char thirdMark;
    public char fourthMark;
    public char fifthMark;
    public ushort flags;
    public uint count;
    public Vertex3[] anchors;
    public BlockInfo startToken;
    public BlockInfo endToken;
    public WorkspaceState() {
    }
    public Annotation GetBuffer() {
        return buffer;
    }
    public void SetBuffer(Annotation value) {
        buffer = value;
    }
}
/// <summary>
/// Holds three collaborators and does all arithmetic through them: matrix-vector products through
/// pipeline, vector reductions through solver.ryi and vector scaling through scaler.
/// </summary>
internal sealed class BandSolver {
    private MatrixVectorPipeline pipeline;
    private avn solver;
    private ArrayScaler scaler;
    public BandSolver(MatrixVectorPipeline pipeline, avn solver, ArrayScaler scaler) {
        this.pipeline = pipeline;
        this.solver = solver;
        this.scaler = scaler;
    }
    /// <summary>
    /// Builds the default collaborator graph: one comparer is shared by the pipeline and the
    /// Evaluator2, one SettingsStore is shared by the edge, series, vertex and topology objects,
    /// and the same ArrayScaler instance is given to avn and kept as scaler.
    /// </summary>
    public BandSolver() {
        FirstLetterComparer comparer = new FirstLetterComparer();
        ArrayScaler arrayScaler;
        ErrorSink errors = new ErrorSink();
        SettingsStore settings = new SettingsStore();
        cdg second = new cdg();
        rr third = new rr();
        arrayScaler = new ArrayScaler();
        MatrixVectorPipeline newPipeline = new MatrixVectorPipeline(comparer, errors);
        EdgeTable edges = new EdgeTable(settings);
        SeriesSolver series = new SeriesSolver(settings);
        VertexTable vertices = new VertexTable(settings);
        TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
        avn newSolver = new avn(new Evaluator2(comparer, topology), second, third, arrayScaler);
        pipeline = newPipeline;
        solver = newSolver;
        scaler = arrayScaler;
    }
    /// <summary>
    /// Processes blockSize steps, filling diagonal[k], tauQ[k] and tauP[k] for each step k. It
    /// fills offDiagonal[k] only when k &lt; min(rows, cols) in the respective branch. Columns k of
    /// workX and workY are written at step k and read by every later step, so steps must run in
    /// order and both panels must have at least blockSize columns with room for rows and cols
    /// entries.
    /// </summary>
    public void ApplyBlockUpdates(int rows, int cols, int blockSize, ref double[] matrix, int matrixOffset, int lda, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] tauQ, int tauQOffset, ref double[] tauP, int tauPOffset, ref double[] workX, int workXOffset, int ldx, ref double[] workY, int workYOffset, int ldy) {
        // Each base turns 1-based (row, col) into a flat index: element (i, j) is at i + j*lda +
        // aBase = matrixOffset + (i-1) + (j-1)*lda. For example, with lda=5 and offset 0, element
        // (2,3) is at 2 + 15 - 1 - 5 = 11.
        int aBase = -1 - lda + matrixOffset;
        int xBase = -1 - ldx + workXOffset;
        int yBase = -1 - ldy + workYOffset;
        int qBase = -1 + tauQOffset;
        int pBase = -1 + tauPOffset;
        int dBase = -1 + diagonalOffset;
        int eBase = -1 + offDiagonalOffset;
        // Empty input returns before any string lookup or array access, leaving every output
        // untouched.
        if (rows <= 0 || cols <= 0) {
            return;
        }
        // These two strings are passed through to MultiplyMatrixVector to pick its two operation
        // modes; their text is not interpreted here.
        string noTrans = StringLookup.GetString(1159766185);
        string trans = StringLookup.GetString(1159773984);
        // Tall or square matrices handle the column of step i before its row. Wide matrices use
        // the mirrored order in the loop further down.
        if (rows >= cols) {
            for (int i = 1; i <= blockSize; i++) {
                // Before column i, rows i..rows, is reduced, it is corrected by the contributions
                // of the i-1 earlier steps, first through workY and then through workX. Both calls
                // use alpha -1 and beta 1, so they subtract in place; at i=1 the inner dimension
                // is 0 and nothing changes.
                pipeline.MultiplyMatrixVector(noTrans, rows - i + 1, i - 1, -1d, matrix, i + lda + aBase, lda, workY, i + ldy + yBase, ldy, 1d, ref matrix, i + i * lda + aBase, 1);
                pipeline.MultiplyMatrixVector(noTrans, rows - i + 1, i - 1, -1d, workX, i + ldx + xBase, ldx, matrix, 1 + i * lda + aBase, 1, 1d, ref matrix, i + i * lda + aBase, 1);
                // ryi takes the column length, the leading entry by reference and the rest of the
                // column, and writes tauQ[i]. Math.Min keeps the start of the tail inside the
                // matrix when i equals rows, where the tail length is 0. For rows=4 and i=4, it
                // starts at row 4 instead of 5.
                solver.ryi(rows - i + 1, ref matrix[i + i * lda + aBase], ref matrix, Math.Min(i + 1, rows) + i * lda + aBase, 1, ref tauQ[i + qBase]);
                // The leading value left by ryi is saved in diagonal before the matrix entry is
                // overwritten with 1. The 1 is needed because the following products use column i
                // as a vector with that leading entry. The entry is not restored afterwards, so
                // callers read the value from diagonal.
                diagonal[i + dBase] = matrix[i + i * lda + aBase];
                if (i < cols) {
                    matrix[i + i * lda + aBase] = 1d;
                    // Builds column i of workY, rows i+1..cols, in five products. The first two
                    // write fresh results (beta 0), and the next three subtract earlier-step
                    // contributions. The result is then multiplied by tauQ[i].
                    pipeline.MultiplyMatrixVector(trans, rows - i + 1, cols - i, 1d, matrix, i + (i + 1) * lda + aBase, lda, matrix, i + i * lda + aBase, 1, 0d, ref workY, i + 1 + i * ldy + yBase, 1);
                    pipeline.MultiplyMatrixVector(trans, rows - i + 1, i - 1, 1d, matrix, i + lda + aBase, lda, matrix, i + i * lda + aBase, 1, 0d, ref workY, 1 + i * ldy + yBase, 1);
                    pipeline.MultiplyMatrixVector(noTrans, cols - i, i - 1, -1d, workY, i + 1 + ldy + yBase, ldy, workY, 1 + i * ldy + yBase, 1, 1d, ref workY, i + 1 + i * ldy + yBase, 1);
                    pipeline.MultiplyMatrixVector(trans, rows - i + 1, i - 1, 1d, workX, i + ldx + xBase, ldx, matrix, i + i * lda + aBase, 1, 0d, ref workY, 1 + i * ldy + yBase, 1);
                    pipeline.MultiplyMatrixVector(trans, i - 1, cols - i, -1d, matrix, 1 + (i + 1) * lda + aBase, lda, workY, 1 + i * ldy + yBase, 1, 1d, ref workY, i + 1 + i * ldy + yBase, 1);
                    scaler.ScaleValues(cols - i, tauQ[i + qBase], ref workY, i + 1 + i * ldy + yBase, 1);
                    // Updates row i to the right of the diagonal with every step up to i,
                    // including the workY column just built. The row must be corrected this way
                    // before it is reduced.
                    pipeline.MultiplyMatrixVector(noTrans, cols - i, i, -1d, workY, i + 1 + ldy + yBase, ldy, matrix, i + lda + aBase, lda, 1d, ref matrix, i + (i + 1) * lda + aBase, lda);
                    pipeline.MultiplyMatrixVector(trans, i - 1, cols - i, -1d, matrix, 1 + (i + 1) * lda + aBase, lda, workX, i + ldx + xBase, ldx, 1d, ref matrix, i + (i + 1) * lda + aBase, lda);
                    // Same reduction for row i, columns i+1..cols, stepping by lda. The result
                    // goes into tauP[i], and Math.Min clamps the tail start when i+1 equals cols.
                    solver.ryi(cols - i, ref matrix[i + (i + 1) * lda + aBase], ref matrix, i + Math.Min(i + 2, cols) * lda + aBase, lda, ref tauP[i + pBase]);
                    // As with the diagonal, the leading value is kept in offDiagonal and its
                    // matrix entry becomes 1 for the workX products that follow.
                    offDiagonal[i + eBase] = matrix[i + (i + 1) * lda + aBase];
                    matrix[i + (i + 1) * lda + aBase] = 1d;
                    // Builds column i of workX, rows i+1..rows, from the trailing submatrix, the
                    // panels and the reduced row, then multiplies it by tauP[i]. Later steps read
                    // this column in their first two products.
                    pipeline.MultiplyMatrixVector(noTrans, rows - i, cols - i, 1d, matrix, i + 1 + (i + 1) * lda + aBase, lda, matrix, i + (i + 1) * lda + aBase, lda, 0d, ref workX, i + 1 + i * ldx + xBase, 1);
                    pipeline.MultiplyMatrixVector(trans, cols - i, i, 1d, workY, i + 1 + ldy + yBase, ldy, matrix, i + (i + 1) * lda + aBase, lda, 0d, ref workX, 1 + i * ldx + xBase, 1);
                    pipeline.MultiplyMatrixVector(noTrans, rows - i, i, -1d, matrix, i + 1 + lda + aBase, lda, workX, 1 + i * ldx + xBase, 1, 1d, ref workX, i + 1 + i * ldx + xBase, 1);
                    pipeline.MultiplyMatrixVector(noTrans, i - 1, cols - i, 1d, matrix, 1 + (i + 1) * lda + aBase, lda, matrix, i + (i + 1) * lda + aBase, lda, 0d, ref workX, 1 + i * ldx + xBase, 1);
                    pipeline.MultiplyMatrixVector(noTrans, rows - i, i - 1, -1d, workX, i + 1 + ldx + xBase, ldx, workX, 1 + i * ldx + xBase, 1, 1d, ref workX, i + 1 + i * ldx + xBase, 1);
                    scaler.ScaleValues(rows - i, tauP[i + pBase], ref workX, i + 1 + i * ldx + xBase, 1);
                }
            }
            return;
        }
        // Mirrored order for rows < cols: row i is corrected and reduced first with tauP, then
        // column i below the diagonal with tauQ. As a result, offDiagonal here holds entries taken
        // from below the diagonal.
        for (int i = 1; i <= blockSize; i++) {
            pipeline.MultiplyMatrixVector(noTrans, cols - i + 1, i - 1, -1d, workY, i + ldy + yBase, ldy, matrix, i + lda + aBase, lda, 1d, ref matrix, i + i * lda + aBase, lda);
            pipeline.MultiplyMatrixVector(trans, i - 1, cols - i + 1, -1d, matrix, 1 + i * lda + aBase, lda, workX, i + ldx + xBase, ldx, 1d, ref matrix, i + i * lda + aBase, lda);
            // Reduces row i, columns i..cols, with stride lda. Math.Min keeps the tail start in
            // range when i equals cols.
            solver.ryi(cols - i + 1, ref matrix[i + i * lda + aBase], ref matrix, i + Math.Min(i + 1, cols) * lda + aBase, lda, ref tauP[i + pBase]);
            diagonal[i + dBase] = matrix[i + i * lda + aBase];
            // The last step on the final row, i == rows, stops after the diagonal. It leaves tauQ,
            // offDiagonal and the step's panel columns unwritten.
            if (i < rows) {
                matrix[i + i * lda + aBase] = 1d;
                // Builds column i of workX from the reduced row, whose leading entry was just set
                // to 1, and then multiplies it by tauP[i].
                pipeline.MultiplyMatrixVector(noTrans, rows - i, cols - i + 1, 1d, matrix, i + 1 + i * lda + aBase, lda, matrix, i + i * lda + aBase, lda, 0d, ref workX, i + 1 + i * ldx + xBase, 1);
                pipeline.MultiplyMatrixVector(trans, cols - i + 1, i - 1, 1d, workY, i + ldy + yBase, ldy, matrix, i + i * lda + aBase, lda, 0d, ref workX, 1 + i * ldx + xBase, 1);
                pipeline.MultiplyMatrixVector(noTrans, rows - i, i - 1, -1d, matrix, i + 1 + lda + aBase, lda, workX, 1 + i * ldx + xBase, 1, 1d, ref workX, i + 1 + i * ldx + xBase, 1);
                pipeline.MultiplyMatrixVector(noTrans, i - 1, cols - i + 1, 1d, matrix, 1 + i * lda + aBase, lda, matrix, i + i * lda + aBase, lda, 0d, ref workX, 1 + i * ldx + xBase, 1);
                pipeline.MultiplyMatrixVector(noTrans, rows - i, i - 1, -1d, workX, i + 1 + ldx + xBase, ldx, workX, 1 + i * ldx + xBase, 1, 1d, ref workX, i + 1 + i * ldx + xBase, 1);
                scaler.ScaleValues(rows - i, tauP[i + pBase], ref workX, i + 1 + i * ldx + xBase, 1);
                // Corrects column i below the diagonal with the earlier workY rows and the workX
                // column computed in this step. The row pass must therefore come first.
                pipeline.MultiplyMatrixVector(noTrans, rows - i, i - 1, -1d, matrix, i + 1 + lda + aBase, lda, workY, i + ldy + yBase, ldy, 1d, ref matrix, i + 1 + i * lda + aBase, 1);
                pipeline.MultiplyMatrixVector(noTrans, rows - i, i, -1d, workX, i + 1 + ldx + xBase, ldx, matrix, 1 + i * lda + aBase, 1, 1d, ref matrix, i + 1 + i * lda + aBase, 1);
                // Reduces column i, rows i+1..rows; Math.Min clamps the tail start when i+1 equals
                // rows. The leading value goes to offDiagonal and is replaced by 1 for the workY
                // products that follow.
                solver.ryi(rows - i, ref matrix[i + 1 + i * lda + aBase], ref matrix, Math.Min(i + 2, rows) + i * lda + aBase, 1, ref tauQ[i + qBase]);
                offDiagonal[i + eBase] = matrix[i + 1 + i * lda + aBase];
                matrix[i + 1 + i * lda + aBase] = 1d;
                // Builds column i of workY, rows i+1..cols, from the trailing submatrix and the
                // column just reduced, then multiplies it by tauQ[i].
                pipeline.MultiplyMatrixVector(trans, rows - i, cols - i, 1d, matrix, i + 1 + (i + 1) * lda + aBase, lda, matrix, i + 1 + i * lda + aBase, 1, 0d, ref workY, i + 1 + i * ldy + yBase, 1);
                pipeline.MultiplyMatrixVector(trans, rows - i, i - 1, 1d, matrix, i + 1 + lda + aBase, lda, matrix, i + 1 + i * lda + aBase, 1, 0d, ref workY, 1 + i * ldy + yBase, 1);
                pipeline.MultiplyMatrixVector(noTrans, cols - i, i - 1, -1d, workY, i + 1 + ldy + yBase, ldy, workY, 1 + i * ldy + yBase, 1, 1d, ref workY, i + 1 + i * ldy + yBase, 1);
                pipeline.MultiplyMatrixVector(trans, rows - i, i, 1d, workX, i + 1 + ldx + xBase, ldx, matrix, i + 1 + i * lda + aBase, 1, 0d, ref workY, 1 + i * ldy + yBase, 1);
                pipeline.MultiplyMatrixVector(trans, i, cols - i, -1d, matrix, 1 + (i + 1) * lda + aBase, lda, workY, 1 + i * ldy + yBase, 1, 1d, ref workY, i + 1 + i * ldy + yBase, 1);
                scaler.ScaleValues(cols - i, tauQ[i + qBase], ref workY, i + 1 + i * ldy + yBase, 1);
            }
        }
    }
}
internal sealed class ShapeAssembler {
    public ShapeAssembler() {
    }
    /// <summary>
    /// Consumes faces: every return path leaves the sequence empty, either because it already was
    /// or through the final Clear. Nodal entries in the model are rewritten for each face that
    /// survives the trimming.
    /// </summary>
    public static void Assemble(IndexedSequence faces, MeshModel model, ModelNamespace.xr options) {
        if (faces.IsEmpty()) {
            return;
        }
        IndexedSequence collected;
        uint end, index;
        ModelNamespace.ExportRecord record;
        uint count, item;
        NodalVector nodal;
        MetricSet metrics = model.huc();
        nodal = model.hue();
        collected = new IndexedSequence();
        IndexedSequence neighbors = new IndexedSequence();
        bdx mapper;
        uint previousLength;
        ayo sorter;
        uint mapped;
        bool flag = false;
        // hux returns a new end position for the range, and the sequence is cut to it. An empty
        // result after trimming ends the method.
        end = model.hux(faces.GetStartIndex(), faces.GetEndIndex(), faces, false);
        faces.Resize(end - faces.GetStartIndex());
        if (faces.IsEmpty()) {
            return;
        }
        count = faces.Length();
        // For each face, hxg fills neighbors and hvn adds them to collected. The part past the
        // previous length is then passed to bdz.uwb and cut to the position bdz.uvw returns, and
        // the result is trimmed again by hux.
        for (index = 0u; index < count; index++) {
            item = faces.GetAt(index);
            model.hxg(item, neighbors, ref flag, uint.MaxValue);
            previousLength = collected.Length();
            model.hvn(neighbors, collected.GetStartIndex(), collected);
            end = collected.GetStartIndex() + previousLength;
            bdz.uwb(end, collected.GetEndIndex(), collected);
            collected.Resize(bdz.uvw(end, collected.GetEndIndex(), collected) - collected.GetStartIndex());
            end = model.hux(end, collected.GetEndIndex(), collected, true);
            collected.Resize(end - collected.GetStartIndex());
        }
        // Only when more entries were collected than the value of REFERENCE_DIM converted to uint
        // does a separate helper MeshModel process an export record built from metrics and
        // collected. ApplyOperation runs when record.jss() is false. Faces are then trimmed again,
        // and an empty result returns.
        if (collected.Length() > Convert.ToUInt32(AngleCalculator.SpaceDimension.REFERENCE_DIM)) {
            MeshModel helperModel = new MeshModel();
            record = new ModelNamespace.ExportRecord();
            record.jqi = metrics;
            record.jql = collected;
            helperModel.xnr.jsu = (ModelNamespace.xs.xt)2;
            helperModel.xnr.jth = 6u;
            helperModel.xny(record, options);
            if (!record.jss()) {
                BoundsOps.BoundsHelper.ApplyOperation(record.jqi, record.jqp, record.jqv, record.jqw, nodal, faces);
            }
            end = model.hux(faces.GetStartIndex(), faces.GetEndIndex(), faces, false);
            faces.Resize(end - faces.GetStartIndex());
            count = faces.Length();
            if (count == 0u) {
                return;
            }
        }
        // The whole collected range goes through the same uwb/uvw pass and then through azy.tpc
        // with a sorter built from 1u, before mapper is built from metrics and collected. uuy
        // lookups depend on this order.
        mapper = new bdx();
        sorter = new ayo(1u);
        bdz.uwb(collected.GetStartIndex(), collected.GetEndIndex(), collected);
        collected.Resize(bdz.uvw(collected.GetStartIndex(), collected.GetEndIndex(), collected) - collected.GetStartIndex());
        azy.tpc(collected, sorter);
        mapper.uuw(metrics, collected);
        // Each remaining face gets the nodal entry that mapper.uuy returns for it.
        for (index = 0u; index < count; index++) {
            item = faces.GetAt(index);
            mapped = mapper.uuy(item);
            nodal.SetEntry(item, nodal, mapped);
        }
        faces.Clear();
    }
}
/// <summary>
/// The root node seen through BindableBase and the session are the same field, so setting either
/// one changes both.
/// </summary>
internal sealed class MaterialSessionBinding : BindableBase {
    private OwnerRef session;
    public aaz Adapter;
    public MaterialSessionBinding() {
    }
    [System.Runtime.CompilerServices.SpecialName]
    public OwnerRef GetSession() {
        return session;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void SetSession(OwnerRef value) {
        session = value;
    }

    OwnerRef BindableBase.GetRootNode() { return GetSession(); }
    void BindableBase.SetRootNode(OwnerRef value) { SetSession(value); }
}
internal static class InvariantNumberExtensions {
    /// <summary>
    /// Created directly rather than taken from the current culture, so parsing and formatting give
    /// the same text on every machine. Only the decimal separator is set.
    /// </summary>
    private static System.Globalization.NumberFormatInfo numberFormat;
    static InvariantNumberExtensions() {
        numberFormat = new System.Globalization.NumberFormatInfo();
        numberFormat.NumberDecimalSeparator = StringLookup.GetString(1159769408);
    }
    /// <summary>
    /// double.Parse throws on text that does not match this format; the same applies to
    /// ParseSingle.
    /// </summary>
    public static double ParseDouble(this string text) {
        return double.Parse(text, numberFormat);
    }
    public static float ParseSingle(this string text) {
        return float.Parse(text, numberFormat);
    }
    public static string FormatDouble(this double value) {
        return value.ToString(numberFormat);
    }
    public static string FormatSingle(this float value) {
        return value.ToString(numberFormat);
    }
    /// <summary>
    /// The enum type comes from the runtime type of the current target, so target must already hold
    /// a value. Enum.Parse throws on a name it does not recognise.
    /// </summary>
    public static void ParseEnumInPlace<T>(this string text, ref T target) {
        target = (T)Enum.Parse(target.GetType(), text);
    }
    public static T ParseEnum<T>(this string text) {
        return (T)Enum.Parse(typeof(T), text);
    }
    /// <summary>
    /// Runs action on each item immediately and in enumeration order; nothing is deferred.
    /// </summary>
    public static void ForEachItem<T>(this System.Collections.Generic.IEnumerable<T> items, Action<T> action) {
        foreach (var item in items) {
            action(item);
        }
    }
    public static void Swap<T>(ref T first, ref T second) {
        T temp = first;
        first = second;
        second = temp;
    }
}
internal sealed class TriangularFiller {
    private FirstLetterComparer comparer;
    public TriangularFiller(FirstLetterComparer comparer) {
        this.comparer = comparer;
    }
    public TriangularFiller() {
        FirstLetterComparer newComparer = new FirstLetterComparer();
        comparer = newComparer;
    }
    /// <summary>
    /// Uses the same 1-based column-major layout as the matrix routines, where (row, col) is at
    /// offset + (row-1) + (col-1)*stride. Only the first character of part chooses the region, and
    /// an empty part makes Substring throw. After the chosen region is filled, the first min(rows,
    /// cols) diagonal entries are set last, so they always hold diagonalValue.
    /// </summary>
    public void FillTriangular(string part, int rows, int cols, double offValue, double diagonalValue, ref double[] matrix, int offset, int stride) {
        int row;
        int col;
        int colBase;
        int baseIndex = -1 - stride + offset;
        part = part.Substring(0, 1);
        if (comparer.CompareFirstLetter(part, StringLookup.GetString(1159766492))) {
            // Strictly above the diagonal. For rows=3 and cols=4, this writes (1,2); (1,3),(2,3);
            // and (1,4),(2,4),(3,4).
            for (col = 2; col <= cols; (col)++) {
                colBase = col * stride + baseIndex;
                for (row = 1; row <= Math.Min(col - 1, rows); (row)++) {
                    matrix[row + colBase] = offValue;
                }
            }
        } else if (comparer.CompareFirstLetter(part, StringLookup.GetString(1159766484))) {
            // Strictly below the diagonal, limited to the first min(rows, cols) columns.
            for (col = 1; col <= Math.Min(rows, cols); (col)++) {
                colBase = col * stride + baseIndex;
                for (row = col + 1; row <= rows; (row)++) {
                    matrix[row + colBase] = offValue;
                }
            }
        } else {
            // Any other letter fills every rows-by-cols entry.
            for (col = 1; col <= cols; (col)++) {
                colBase = col * stride + baseIndex;
                for (row = 1; row <= rows; (row)++) {
                    matrix[row + colBase] = offValue;
                }
            }
        }
        for (row = 1; row <= Math.Min(rows, cols); (row)++) {
            matrix[row + row * stride + baseIndex] = diagonalValue;
        }
    }
}
internal sealed class CompositeNode : ParsedRecord {
    internal List<int> childIndices;
    internal int parentIndex;
    internal List<ParsedRecord> children;
    internal ParsedRecord parent;
    internal List<Face3> sources;
    /// <summary>
    /// Fields are reset before ClearDirty runs, so the parse in state 0 starts from empty lists and
    /// a parent index of -1.
    /// </summary>
    internal CompositeNode(int index, string name, string expression, Dictionary<int, ParsedRecord> records, ref int position, bool resolve) : base(index, name, expression, records, ref position, resolve) {
        childIndices = null;
        parentIndex = -1;
        sources = null;
        children = null;
        parent = null;
        ClearDirty(records, resolve);
    }
    /// <summary>
    /// Each call advances the record by at most one state, so resolving the indices takes a second
    /// call after parsing. State 0 and a failed state 1 leave IsDirty false, and IsDirty becomes
    /// true only once state 2 is reached.
    /// </summary>
    internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool resolve) {
        IsDirty = false;
        string text, token;
        int e, f, value, openPos, closePos;
        switch (Kind) {
        case (ParseState)0:
            text = Expression;
            openPos = text.IndexOf(StringLookup.GetString(1159768709));
            closePos = text.IndexOf(StringLookup.GetString(1159768733));
            childIndices = new List<int>();
            // The child list is the text between the first opening marker and the first closing
            // marker.
            string list = text.Substring(openPos + 1, closePos - openPos - 1);
            token = string.Empty;
            value = -1;
            // Each yeq call takes one token from list. The loop ends only once yeq has used up
            // list. The first character of each token is dropped before parsing, and a failed
            // int.TryParse adds 0.
            while (list.Length > 0) {
                TextScanner.yeq(ref list, ref token);
                token = token.Trim();
                token = token.Remove(0, 1);
                int.TryParse(token, out value);
                childIndices.Add(value);
            }
            // The parent index is read from the first token after the closing marker and the next
            // separator, again with its first character dropped. A failed parse sets it to 0.
            text = text.Remove(0, closePos + 1);
            int separatorPos = text.IndexOf(StringLookup.GetString(1159775992));
            text = text.Remove(0, separatorPos + 1);
            text = text.Trim();
            TextScanner.yeq(ref text, ref token);
            token = token.Trim();
            token = token.Remove(0, 1);
            int.TryParse(token, out parentIndex);
            IsDirty = false;
            Kind = (ParseState)1;
            break;
        case (ParseState)1:
            children = new List<ParsedRecord>();
            sources = new List<Face3>();
            // Children that resolve to Face3 are also gathered into sources. children keeps every
            // lookup result in index order, whatever its type.
            for (e = 0; e < childIndices.Count; (e)++) {
                if ((object)FindByIndex(childIndices[e], records) is Face3) {
                    Face3 face = (object)FindByIndex(childIndices[e], records) as Face3;
                    sources.Add(face);
                }
            }
            for (f = 0; f < childIndices.Count; (f)++) {
                value = childIndices[f];
                ParsedRecord child = FindByIndex(value, records);
                children.Add(child);
            }
            parent = FindByIndex(parentIndex, records);
            // If no children or no parent resolve, the state stays at 1 and a later call rebuilds
            // both lists from scratch.
            if (children.Count > 0 && parent != null) {
                IsDirty = true;
                Kind = (ParseState)2;
            }
            break;
        case (ParseState)2:
            IsDirty = true;
            break;
        }
    }
}
internal sealed class LeafNode2 : ParsedRecord {
    private string label;
    private string description;
    private int value;
    internal LeafNode2(FunctionCall call, Dictionary<int, ParsedRecord> records, ref int position, bool resolve) : base(call.Index, call.Name, string.Empty, records, ref position, resolve) {
        value = -1;
        // The cast truncates toward zero, and negative results are clamped to 0. For example, 3.9
        // gives 3 and -2.7 gives -2, which becomes 0.
        value = (int)call.GetDouble(0, 0);
        if (value < 0) {
            value = 0;
        }
    }
}
internal sealed class Point3d {
    private double x;
    private double y;
    private double z;
    public Point3d(double x, double y, double z) {
        SetX(x);
        SetY(y);
        SetZ(z);
    }
    public double GetX() {
        return x;
    }
    public void SetX(double value) {
        x = value;
    }
    public double GetY() {
        return y;
    }
    public void SetY(double value) {
        y = value;
    }
    public double GetZ() {
        return z;
    }
    public void SetZ(double value) {
        z = value;
    }
    public devDept.Serialization.ODA.Point3dSurrogate ToSurrogate() {
        return new devDept.Serialization.ODA.Point3dSurrogate(this);
    }
}
internal static class PointFExtensions {
    public static PointF Clone(this PointF point) {
        return new PointF(point.X, point.Y);
    }
    /// <summary>
    /// Only NaN counts as invalid; infinite coordinates pass.
    /// </summary>
    public static bool IsValid(this PointF point) {
        return !float.IsNaN(point.X) && !float.IsNaN(point.Y);
    }
}
