/*
 * Builds IBodyModel meshes through an IBodyFactory with a shared ConstraintSet, or as a structured
 * rectangular grid. The document path has the factory produce a ContourData, attaches a
 * TriangulationRefiner, lets an EdgeSplitter apply intersections, then refines and returns that
 * contour. CreateRectangularMesh lays out grid points, adds marked boundary edges and splits each
 * cell into two triangles for MeshBuilder3.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.v2025;

internal sealed class ShapeBuilder
{
    /// <summary>
    /// Shared by the factory, splitter and refiner of every build; constructors without one create
    /// a fresh ConstraintSet, and those without a factory use MeshBuilder.
    /// </summary>
    private ConstraintSet constraints;

    private IBodyFactory factory;

    public ShapeBuilder()
        : this(new MeshBuilder(), new ConstraintSet())
    {
    }

    public ShapeBuilder(IBodyFactory bodyFactory)
        : this(bodyFactory, new ConstraintSet())
    {
    }

    public ShapeBuilder(ConstraintSet constraintSet)
        : this(new MeshBuilder(), constraintSet)
    {
    }

    public ShapeBuilder(IBodyFactory bodyFactory, ConstraintSet constraintSet)
    {
        constraints = constraintSet;
        factory = bodyFactory;
    }

    public IBodyModel BuildMesh(IList<TaggedPlanePoint> points)
    {
        return factory.Create(points, constraints);
    }

    public IBodyModel BuildMesh(IDocumentModel document)
    {
        return BuildMesh(document, null, null);
    }

    public IBodyModel BuildMesh(IDocumentModel document, BuildOptions options)
    {
        return BuildMesh(document, options, null);
    }

    public IBodyModel BuildMesh(IDocumentModel document, ScanOptions scanOptions)
    {
        return BuildMesh(document, null, scanOptions);
    }

    public IBodyModel BuildMesh(IDocumentModel document, BuildOptions options, ScanOptions scanOptions)
    {
        // The cast requires the factory to return a ContourData for the document's elements; any
        // other IBodyModel throws InvalidCastException here.
        ContourData contour = (ContourData)factory.Create(document.GetElements(), constraints);
        EdgeSplitter splitter = new EdgeSplitter(contour, constraints);
        TriangulationRefiner refiner = new TriangulationRefiner(contour, constraints);
        contour.SetRefiner(refiner);
        splitter.ApplyIntersections(document, options);
        refiner.Refine(scanOptions, false);
        return contour;
    }

    public static IBodyModel CreateRectangularMesh(double width, double height, int columns, int rows)
    {
        if (width <= 0.0)
        {
            throw new ArgumentException(StringResources.GetString(923149032));
        }

        if (height <= 0.0)
        {
            throw new ArgumentException(StringResources.GetString(923149020));
        }

        return CreateRectangularMesh(new BoundingBox2D(0.0, 0.0, width, height), columns, rows);
    }

    public static IBodyModel CreateRectangularMesh(BoundingBox2D bounds, int columns, int rows)
    {
        Graph graph = new Graph((columns + 1) * (rows + 1));
        double stepX = bounds.GetWidth() / columns;
        double stepY = bounds.GetHeight() / rows;
        double minX = bounds.GetMinX();
        double minY = bounds.GetMinY();
        int index = 0;
        // Points are stored column by column, so column i, row j sits at index i·(rows + 1) + j; 2
        // columns and 1 row give (0,0), (0,1), (1,0), (1,1), (2,0), (2,1).
        var points = new TaggedPlanePoint[(columns + 1) * (rows + 1)];
        for (int i = 0; i <= columns; i++)
        {
            double x = minX + i * stepX;
            for (int j = 0; j <= rows; j++)
            {
                double y = minY + j * stepY;
                points[index++] = new TaggedPlanePoint(x, y);
            }
        }

        graph.GetElements().AddRange(points);
        index = 0;
        // Each point's sequence and hashValue equal its array index, the numbers the triangles
        // below use.
        foreach (TaggedPlanePoint point in points)
        {
            var current = index++;
            point.sequence = current;
            point.hashValue = current;
        }

        List<IElementSource> edges = graph.GetViews();
        // The loops below add exactly 2·(columns + rows) boundary edges; 2 columns and 1 row give
        // 6.
        edges.Capacity = 2 * (columns + rows);
        for (int k = 0; k < rows; k++)
        {
            // Indices k and k + 1 are consecutive rows of column 0, and the columns·(rows + 1)
            // offset moves to the last column; each edge and both endpoints get marker 1.
            TaggedPlanePoint start = points[k];
            TaggedPlanePoint end = points[k + 1];
            edges.Add(new PairNode(start, end, 1));
            end.SetMarker(1);
            start.SetMarker(1);
            start = points[columns * (rows + 1) + k];
            end = points[columns * (rows + 1) + (k + 1)];
            edges.Add(new PairNode(start, end, 1));
            end.SetMarker(1);
            start.SetMarker(1);
        }

        for (int l = 0; l < columns; l++)
        {
            // Stepping by rows + 1 walks row 0, and starting at index rows walks the top row.
            TaggedPlanePoint start = points[(rows + 1) * l];
            TaggedPlanePoint end = points[(rows + 1) * (l + 1)];
            edges.Add(new PairNode(start, end, 1));
            end.SetMarker(1);
            start.SetMarker(1);
            start = points[rows + (rows + 1) * l];
            end = points[rows + (rows + 1) * (l + 1)];
            edges.Add(new PairNode(start, end, 1));
            end.SetMarker(1);
            start.SetMarker(1);
        }

        var triangles = new IndexedTriangle[2 * columns * rows];
        index = 0;
        for (int m = 0; m < columns; m++)
        {
            for (int n = 0; n < rows; n++)
            {
                // lower is corner (m, n) and upper (m + 1, n); the diagonal alternates like a
                // checkerboard, and with positive steps every triangle runs counterclockwise. With
                // rows 1, cell (0,0) gives (0,2,3) and (0,3,1).
                int lower = n + (rows + 1) * m;
                int upper = n + (rows + 1) * (m + 1);
                if ((m + n) % 2 == 0)
                {
                    triangles[index++] = new IndexedTriangle(lower, upper, upper + 1);
                    triangles[index++] = new IndexedTriangle(lower, upper + 1, lower + 1);
                }
                else
                {
                    triangles[index++] = new IndexedTriangle(lower, upper, lower + 1);
                    triangles[index++] = new IndexedTriangle(upper, upper + 1, lower + 1);
                }
            }
        }

        IIndexedValues[] faces = triangles;
        return MeshBuilder3.BuildMesh(graph, faces);
    }
}
