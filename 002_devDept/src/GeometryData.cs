/*
 * Reads a flat vertex list from a binary data source, choosing the layout by a format code. Read
 * takes a node count, a component count and the format from the reader. Format 0 reads paired
 * index and tag lists for each component and packs them together. A format above zero reads tag,
 * X, Y and Z lists and samples one point per node. A negative format is rejected. Each node adds
 * three doubles in the order X, Y, Z, and the returned instance exposes them through Values.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class GeometryData
{
    private IList<double> vertices;

    public GeometryData(int numNodes, int numElements, int numComponents,IList<IList<int>> nodesComponentList,
        IList<IList<int>> tagsComponentList, IList<int> elementType, IList<int> elementNumComponents,
        IList<int> elementInitialIndex, IList<int> elementTags, long elementTagIndex,IList<IList<int>> numberElementComponent, IList<double> vertices)
    {
        // Only the vertex list is stored; the other arguments are accepted but not kept.
        this.vertices = vertices;
    }

    /// <summary>
    /// Returns vertices.
    /// </summary>
    public IList<double> Values()
    {
        return vertices;
    }


    #region Methods

    public static GeometryData Read(DataSource source)
    {
        BinaryReader2 reader = source.GetReader();
        int numNodes = reader.ReadInt32();
        int numComponents = reader.ReadInt32Size();
        int format = reader.ReadInt32Size();
        List<IList<int>> nodesComponentList = new List<IList<int>>();
        List<IList<int>> tagsComponentList = new List<IList<int>>();
        IList<int> nodeTags = new List<int>();
        IList<int> nodeTagX = new List<int>();
        IList<int> nodeTagY = new List<int>();
        IList<int> nodeTagZ = new List<int>();
        List<double> vertices = new List<double>();
        IList<int> nodeNumComponentList;
        List<IList<int>> numberNodeComponent = new List<IList<int>>();
        int i;
        int j;
        //
        if (format == 0) 
        {
            for (i = 0; i < numComponents; i++)
            {
                nodeNumComponentList = IndexListReader.ReadIndicesMapped(source, ReadMode.Integer);
                IList<int> tagsList;
                tagsList = IndexListReader.ReadIndicesMapped(source, ReadMode.Integer);
                List<int> nodesComponentCount = new List<int>();
                //
                for (j = 0; j < nodeNumComponentList.Count; ++j)
                {
                    // The index goes into bit 23 and up, and the tag goes into the low bits. For
                    // example, index 2 and tag 5 give 2 << 23 = 16777216, then OR 5 = 16777221.
                    nodesComponentCount.Add((nodeNumComponentList[j] << 23) | tagsList[j]);
                }
                numberNodeComponent.Add(nodesComponentCount);
                //
                nodesComponentList.Add(nodeNumComponentList);
                tagsComponentList.Add(tagsList);
            }
            // Components 0, 1 and 2 act as the X, Y and Z lists, so format 0 needs at least three
            // components. The loop below also assumes the Y and Z lists are at least as long as
            // the X list.
            IList<int> nodeTagXListTemp = numberNodeComponent[0];
            IList<int> nodeTagYListTemp = numberNodeComponent[1];
            IList<int> nodeTagZListTemp = numberNodeComponent[2];

            for (i = 0; i < nodeTagXListTemp.Count; ++i)
            {
                vertices.Add((double)ArrayCopier.ToNumericValue(nodeTagXListTemp[i]));
                vertices.Add((double)ArrayCopier.ToNumericValue(nodeTagYListTemp[i]));
                vertices.Add((double)ArrayCopier.ToNumericValue(nodeTagZListTemp[i]));
            }
        }
        else if (format > 0)
        {
            nodeTags = IndexListReader.ReadIndicesMapped(source, ReadMode.Integer);
            nodeTagX = IndexListReader.ReadIndicesMapped(source, ReadMode.Integer);
            nodeTagY = IndexListReader.ReadIndicesMapped(source, ReadMode.Integer);
            nodeTagZ = IndexListReader.ReadIndicesMapped(source, ReadMode.Integer);
            OrientationSampler sampler = new OrientationSampler(format);
            // The loop length comes from the Z list, and the tag, X and Y lists are read at the
            // same position.
            for (i = 0; i < nodeTagZ.Count; ++i)
            {
                Point3D point = sampler.SamplePoint(nodeTags[i], nodeTagX[i], nodeTagY[i], nodeTagZ[i]);
                vertices.Add(point.X);
                vertices.Add(point.Y);
                vertices.Add(point.Z);
            }
        }
        else
        {
            throw new ArgumentException("wrong format code: " + format);
        }
        
        // Both format branches read this after the vertex data, and it is passed on to the
        // constructor.
        long elementTagIndex = reader.ReadInt64Size();

        return new GeometryData(numNodes, numComponents, format, nodesComponentList, 
            tagsComponentList, nodeTags, nodeTagX, nodeTagY, nodeTagZ, elementTagIndex, numberNodeComponent, vertices);
    }


    #endregion Methods
}
