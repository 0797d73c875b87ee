/*
 * Holds two independent classes. MatrixMultiplier updates result in place as alpha times op(A)
 * times vector plus beta times result, where A is a column-major matrix and op(A) is A or its
 * transpose depending on trans. Offsets are arbitrary and strides are nonzero. Invalid arguments
 * are reported to an ErrorLog with a numeric code instead of throwing. ItemPools recycles
 * VertexFan, Body and NodeCursor objects across builds: each pool hands out its stored objects in
 * order, creates and keeps new ones when it runs out, and Reset makes all stored objects available
 * again.
 */
using System;
using System.Collections.Generic;

internal sealed class MatrixMultiplier {
    private StringMatcher matcher;
    /// <summary>
    /// Receives the routine name and the argument code when validation fails.
    /// </summary>
    private ErrorLog errorLog;
    public MatrixMultiplier(StringMatcher matcher, ErrorLog errorLog) {
        this.matcher = matcher;
        this.errorLog = errorLog;
    }
    public MatrixMultiplier() {
        StringMatcher defaultMatcher = new StringMatcher();
        ErrorLog defaultLog;
        defaultLog = new ErrorLog();
        {
            matcher = defaultMatcher;
            errorLog = defaultLog;
        }
    }
    /// <summary>
    /// All index arithmetic is 1-based, with the offsets folded into the shift values. Element (i,
    /// j) of the matrix is therefore matrix[matrixOffset + (i - 1) + (j - 1) * leadingDimension].
    /// result is updated element by element; the reference itself is never reassigned.
    /// </summary>
    public void Multiply(string trans, int rows, int columns, double alpha, double[] matrix, int matrixOffset, int leadingDimension, double[] vector, int vectorOffset, int vectorStride, double beta, ref double[] result, int resultOffset, int resultStride) {
        int i, j;
        double temp;
        temp = 0d;
        i = 0;
        int iy;
        int info;
        info = 0;
        int jx;
        int matrixBase;
        int resultShift;
        int jy;
        int lengthY;
        int vectorShift;
        int startY;
        int ix;
        ix = 0;
        iy = 0;
        j = 0;
        jx = 0;
        jy = 0;
        int startX;
        startX = 0;
        startY = 0;
        int matrixShift;
        int lengthX;
        lengthX = 0;
        lengthY = 0;
        matrixBase = 0;
        // Example: with matrixOffset 0 and leadingDimension 3, matrixShift is -4. Then (i, j) =
        // (2, 2) maps to 2 + 2*3 - 4 = 4, which is the second entry of the second column.
        matrixShift = -1 - leadingDimension + matrixOffset;
        vectorShift = -1 + vectorOffset;
        resultShift = -1 + resultOffset;
        // Only the first character of trans is kept, so an empty string throws
        // ArgumentOutOfRangeException here.
        trans = trans.Substring(0, 1);
        info = 0;
        // Checks run in order and only the first failure is reported. The codes are: 1 for a trans
        // that matches none of the three accepted initials, 2 for negative rows, 3 for negative
        // columns, 6 for a leadingDimension below max(1, rows), 8 for a zero vector stride and 11
        // for a zero result stride.
        if (!matcher.IsSameInitial(trans, StringResources.GetString(923160896)) && !matcher.IsSameInitial(trans, StringResources.GetString(923160620)) && !matcher.IsSameInitial(trans, StringResources.GetString(923160612))) {
            info = 1;
        } else if (rows < 0) {
            info = 2;
        } else if (columns < 0) {
            info = 3;
        } else if (leadingDimension < Math.Max(1, rows)) {
            info = 6;
        } else if (vectorStride == 0) {
            info = 8;
        } else if (resultStride == 0) {
            info = 11;
        }
        if (info != 0) {
            errorLog.ReportIllegalValue(StringResources.GetString(923160174), info);
            return;
        }
        // An empty matrix leaves result untouched even when beta is not 1, and alpha 0 with beta 1
        // changes nothing.
        if (rows == 0 || columns == 0 || alpha == 0d && beta == 1d) {
            return;
        }
        // When trans matches the first accepted initial, the product uses A itself, so the vector
        // has columns entries and result has rows entries. Otherwise it uses A transposed and the
        // two lengths swap.
        if (matcher.IsSameInitial(trans, StringResources.GetString(923160896))) {
            lengthX = columns;
            lengthY = rows;
        } else {
            lengthX = rows;
            lengthY = columns;
        }
        // With a negative stride the walk starts at the far end. Example: lengthX 4 and stride -2
        // give startX 7, visiting 7, 5, 3 and 1, which are offsets +6, +4, +2 and +0 from
        // vectorOffset.
        if (vectorStride > 0) {
            startX = 1;
        } else {
            startX = 1 - (lengthX - 1) * vectorStride;
        }
        if (resultStride > 0) {
            startY = 1;
        } else {
            startY = 1 - (lengthY - 1) * resultStride;
        }
        // Scales result by beta first. A beta of 0 writes zeros rather than multiplying, so a NaN
        // or infinity already in result does not survive.
        if (beta != 1d) {
            if (resultStride == 1) {
                if (beta == 0d) {
                    i = 1;
                    for (; i <= lengthY; i++) {
                        result[i + resultShift] = 0d;
                    }
                } else {
                    i = 1;
                    for (; i <= lengthY; i++) {
                        result[i + resultShift] *= beta;
                    }
                }
            } else {
                iy = startY;
                if (beta == 0d) {
                    i = 1;
                    for (; i <= lengthY; i++) {
                        result[iy + resultShift] = 0d;
                        iy += resultStride;
                    }
                } else {
                    i = 1;
                    for (; i <= lengthY; i++) {
                        result[iy + resultShift] *= beta;
                        iy += resultStride;
                    }
                }
            }
        }
        // With alpha 0, only the beta scaling applies.
        if (alpha == 0d) {
            return;
        }
        // Column-oriented pass: for each column j, alpha times vector[j] times column j is added
        // to result. Columns whose vector entry is zero are skipped.
        if (matcher.IsSameInitial(trans, StringResources.GetString(923160896))) {
            jx = startX;
            // A unit result stride indexes result directly; the branch below walks iy from startY
            // in steps of resultStride.
            if (resultStride == 1) {
                j = 1;
                for (; j <= columns; j++) {
                    if (vector[jx + vectorShift] != 0d) {
                        temp = alpha * vector[jx + vectorShift];
                        matrixBase = j * leadingDimension + matrixShift;
                        i = 1;
                        for (; i <= rows; i++) {
                            result[i + resultShift] += temp * matrix[i + matrixBase];
                        }
                    }
                    jx += vectorStride;
                }
                return;
            }
            j = 1;
            for (; j <= columns; j++) {
                if (vector[jx + vectorShift] != 0d) {
                    temp = alpha * vector[jx + vectorShift];
                    iy = startY;
                    matrixBase = j * leadingDimension + matrixShift;
                    i = 1;
                    for (; i <= rows; i++) {
                        result[iy + resultShift] += temp * matrix[i + matrixBase];
                        iy += resultStride;
                    }
                }
                jx += vectorStride;
            }
            return;
        }
        // Transposed pass: each result entry j receives alpha times the dot product of column j
        // with the vector.
        jy = startY;
        // A unit vector stride indexes the vector directly; otherwise ix walks from startX in
        // steps of vectorStride.
        if (vectorStride == 1) {
            j = 1;
            for (; j <= columns; j++) {
                temp = 0d;
                matrixBase = j * leadingDimension + matrixShift;
                i = 1;
                for (; i <= rows; i++) {
                    temp += matrix[i + matrixBase] * vector[i + vectorShift];
                }
                result[jy + resultShift] += alpha * temp;
                jy += resultStride;
            }
            return;
        }
        j = 1;
        for (; j <= columns; j++) {
            temp = 0d;
            ix = startX;
            matrixBase = j * leadingDimension + matrixShift;
            i = 1;
            for (; i <= rows; i++) {
                temp += matrix[i + matrixBase] * vector[ix + vectorShift];
                ix += vectorStride;
            }
            result[jy + resultShift] += alpha * temp;
            jy += resultStride;
        }
    }
}
/// <summary>
/// Builder that reuses objects between builds. Calling Resize or Reset before a build makes each
/// pool hand out its stored objects from the start. Objects created beyond what is stored are added
/// to the pool and can be reused after the next Reset.
/// </summary>
internal sealed class ItemPools : IMeshBuilder {
    private ItemPools.ObjectPool<VertexFan> vertexPool;
    private ItemPools.ObjectPool<Body> bodyPool;
    private ItemPools.ObjectPool<NodeCursor> nodePool;
    public ItemPools() {
        vertexPool = new ObjectPool<VertexFan>(3);
        bodyPool = new ObjectPool<Body>(3);
        nodePool = new ObjectPool<NodeCursor>(3);
    }
    /// <summary>
    /// Creates placeholder objects until each pool holds at least the requested count, then
    /// rewinds. The Reset is needed because Push also marks each new object as handed out. Example:
    /// a vertex pool holding 2 with vertexCount 5 gets 3 new placeholders, and after Reset all 5
    /// are available.
    /// </summary>
    public void Resize(int vertexCount, int bodyCount, int nodeCount) {
        vertexPool.Reserve(vertexCount);
        bodyPool.Reserve(bodyCount);
        nodePool.Reserve(nodeCount);
        for (int index = vertexPool.Count(); index < vertexCount; index++) {
            vertexPool.Push(new VertexFan(0d, 0d));
        }
        for (int index = bodyPool.Count(); index < bodyCount; index++) {
            bodyPool.Push(new Body((VertexFan)null));
        }
        for (int index = nodePool.Count(); index < nodeCount; index++) {
            nodePool.Push(new NodeCursor((PlanePoint)null));
        }
        Reset();
    }
    public void Reset() {
        vertexPool.Rewind();
        bodyPool.Rewind();
        nodePool.Rewind();
    }
    /// <summary>
    /// A reused vertex has every field overwritten, including Edge, so no link from an earlier
    /// build remains.
    /// </summary>
    public VertexFan CreateFan(double x, double y) {
        VertexFan vertex;
        if (vertexPool.TryPop(out vertex)) {
            vertex.X = x;
            vertex.Y = y;
            vertex.Edge = null;
            return vertex;
        }
        vertex = new VertexFan(x, y);
        // A newly created vertex is also stored, so the pool grows to fit the largest build seen
        // so far.
        vertexPool.Push(vertex);
        return vertex;
    }
    public Body BuildPath(VertexFan vertex, NodeCursor node) {
        Body body;
        if (bodyPool.TryPop(out body)) {
            body.Block = vertex;
            body.Entity = node;
            body.Next = null;
            body.Previous = null;
            // On reuse, the node's First is set to this body only when the node has none, so the
            // first body built for a node stays its First.
            if (node != null && node.First == null) {
                node.First = body;
            }
            return body;
        }
        body = new Body(vertex, node);
        bodyPool.Push(body);
        return body;
    }
    public NodeCursor GetTransform(TaggedPlanePoint point) {
        NodeCursor node;
        if (nodePool.TryPop(out node)) {
            // A reused node takes the point's Id as its Height.
            node.Height = point.Id;
            node.Owner = point;
            node.First = null;
            return node;
        }
        node = new NodeCursor((PlanePoint)point);
        nodePool.Push(node);
        return node;
    }
    /// <summary>
    /// items[0..count) holds every object the pool owns, and next counts how many of them have been
    /// handed out since the last Rewind. Objects are never removed, only reused.
    /// </summary>
    private sealed class ObjectPool<T> where T : class {
        private int next;
        private int count;
        private T[] items;
        public ObjectPool(int capacity = 3) {
            next = 0;
            count = 0;
            items = new T[capacity];
        }
        public ObjectPool(T[] items) {
            next = 0;
            count = 0;
            this.items = items;
        }
        public int Count() {
            return count;
        }
        public int Capacity() {
            return items.Length;
        }
        public void Reserve(int capacity) {
            Grow(capacity);
        }
        /// <summary>
        /// Hands out stored objects in insertion order without removing them.
        /// </summary>
        public bool TryPop(out T item) {
            if (next < count) {
                item = items[next++];
                return true;
            }
            item = null;
            return false;
        }
        /// <summary>
        /// Doubles the array when it is full, and also advances next, so a freshly pushed object
        /// counts as handed out. Example: length 3 with count 3 grows to 6 before the item is
        /// stored at index 3.
        /// </summary>
        public void Push(T item) {
            int length;
            length = items.Length;
            if (length <= count) {
                Grow(2 * length);
            }
            items[count++] = item;
            next++;
        }
        public void Rewind() {
            next = 0;
        }
        /// <summary>
        /// Resizes to exactly capacity whenever capacity exceeds count, which can also trim unused
        /// slots beyond count. A capacity that is not above count leaves the array as it is.
        /// </summary>
        private void Grow(int capacity) {
            if (capacity > count) {
                System.Array.Resize<T>(ref items, capacity);
            }
        }
    }
}
