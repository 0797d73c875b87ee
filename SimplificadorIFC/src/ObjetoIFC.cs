/*
 * Holds one product's geometry: [x, y, z] vertex and normal arrays, a flat triangle index array
 * read in triples, and the faces built from it.
 */
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using Xbim.Ifc;
using Xbim.ModelGeometry.Scene;
using Xbim.Ifc4.Interfaces;
using Xbim.Common.Step21;

public class ObjetoIFC
{
    public IIfcProduct produtoIfc;
    public IIfcProductDefinitionShape definicaoFormato;
    public int[] numeroNosTriangulos { get; set; }
    public List<double[]> pontos = new List<double[]>();
    public List<double[]> normal = new List<double[]>();
    public List<FaceIFC> geo = new List<FaceIFC>();
}

public class FaceIFC
{
    public double[] normal { get; set; }
    public List<double[]> pontos = new List<double[]>();
}
