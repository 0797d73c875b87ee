using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal interface IDataSourceFile : IValidator
{
    DataSource2 OpenReader(string path);
    void Write(DataSource2 source, string path);
    void Write(DataSource2 source, Stream stream);
}

internal interface IPartProcessor
{
    void Process(Document2 document, IProgress<double> progress);
    void Process(Document2 document, int index, IProgress<double> progress);
}

internal interface IModelBuilder
{
    Document2 Create(DataSource2 source, FilterSettings settings);
    Document2 Create(DataSource2 source, FlagState flags, FilterSettings settings);
}

internal interface IEntityContainer
{
    NodeBase[] GetItems();
    ICollection<ILayer> GetChildren();
    IEnumerable<Base2> GetEntities();
}

internal interface IIndexedSource : Base2
{
    Element3 GetSlot(int index);
    FaceInput GetPart(int index);
}

internal interface IGeometryKernel
{
    void Reserve(int vertices, int edges, int faces);
    void Reset();
    Point2D3 CreatePosition(double u, double v);
    Edge3 CreateEdge(Point2D3 position, Face2 face);
    Face2 GetFace(Element3 element);
}

internal interface ICreator
{
    Document2 Create(DataSource2 source);
    Document2 Create(DataSource2 source, FlagState flags);
}

internal interface IGeometryOps
{
    /// <summary>
    /// Three nodes, which suggests a triangle. The shown code does not define how the area is
    /// measured.
    /// </summary>
    double ComputeArea(NodeBase first, NodeBase second, NodeBase third);
    double ComputeVolume(NodeBase first, NodeBase second, NodeBase third, NodeBase fourth);
    NodeBase FindCenter(NodeBase first, NodeBase second, NodeBase third, ref double u, ref double v);
    /// <summary>
    /// Overload that takes an explicit tolerance. u and v are passed by ref and may be written
    /// back.
    /// </summary>
    NodeBase FindCenter(NodeBase first, NodeBase second, NodeBase third, ref double u, ref double v, double tolerance);
}
