/*
 * Turns one product's tessellated WPF mesh into an ObjetoIFC holding the product, its shape
 * definition, vertex coordinates, normals, triangle indices and per-triangle faces.
 * GeraEntidadeIFC copies positions and normals into plain [x, y, z] arrays. LimpaFace then filters
 * the index array, and CriaGeometria builds one FaceIFC per remaining triangle. Both steps change
 * and return the same object, and CriaGeometria must run after LimpaFace so that discarded
 * triangles never get a face.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Presentation;

public class CriadorObjetoIFC
{
    /// <summary>
    /// The normal list is later read by vertex index, so it keeps the mesh's order, one entry per
    /// position.
    /// </summary>
    public ObjetoIFC GeraEntidadeIFC (IIfcProduct ifcProduct, IIfcProductDefinitionShape definicaoFormato, WpfMeshGeometry3D geometryMesh)
    {
        ObjetoIFC objetoIFC = new ObjetoIFC();

        objetoIFC.produtoIfc = ifcProduct;
        objetoIFC.definicaoFormato = definicaoFormato;
        objetoIFC.pontos = GeraListaDePontos(geometryMesh.Mesh.Positions);
        objetoIFC.numeroNosTriangulos = geometryMesh.Mesh.TriangleIndices.ToArray();
        objetoIFC.normal = GeraListaDePontos(geometryMesh.Mesh.Normals);
        objetoIFC = LimpaFace(objetoIFC);
        objetoIFC = CriaGeometria(objetoIFC);
        return objetoIFC;
    }

    /// <summary>
    /// Normals arrive as vectors. The explicit cast to Point3D keeps X, Y and Z unchanged, so both
    /// overloads can share GeraCoordenadaPonto.
    /// </summary>
    private List<double[]> GeraListaDePontos(ICollection<Vector3D> pontos)
    {
        List<double[]> listaPontos = new List<double[]>();
        
        foreach (Vector3D vector in pontos)
        {        
            Point3D ponto = (Point3D)vector;
            listaPontos.Add(GeraCoordenadaPonto(ponto));        
        }

        return listaPontos;
    }

    private List<double[]> GeraListaDePontos(ICollection<Point3D> pontos)
    {
        List<double[]> listaPontos = new List<double[]>();

        foreach (Point3D ponto in pontos)
        {
            listaPontos.Add(GeraCoordenadaPonto(ponto));            
        }
        return listaPontos;
    }

    private double[] GeraCoordenadaPonto(Point3D point)
    {
        return new double[] { point.X, point.Y, point.Z };
    }

    /// <summary>
    /// Rebuilds the index array from the triples that pass PlanoNulo, in their original order, and
    /// leaves the point list untouched so kept indices stay valid. Leftover indices past a multiple
    /// of three are ignored: 10 indices give 3 triangles and at most 9 kept indices.
    /// </summary>
    public ObjetoIFC LimpaFace(ObjetoIFC faceALimpar)
    {
        int[] numeroNosTriangulos = faceALimpar.numeroNosTriangulos;
        int numeroPontosTriangulos = numeroNosTriangulos.GetLength(0) / 3;
        List<double[]> pontos = faceALimpar.pontos;
        List<int> nosMantidos = new List<int>();
        
        for (int i = 0; i < numeroPontosTriangulos; i++)
        {
            int numeroPontoTriangulo1 =  numeroNosTriangulos[(i * 3)];
            int numeroPontoTriangulo2 = numeroNosTriangulos[1 + (i * 3)];
            int numeroPontoTriangulo3 = numeroNosTriangulos[2 + (i * 3)];

            Point3D ponto1 = new Point3D(pontos[numeroPontoTriangulo1][0], pontos[numeroPontoTriangulo1][1], pontos[numeroPontoTriangulo1][2]);
            Point3D ponto2 = new Point3D(pontos[numeroPontoTriangulo2][0], pontos[numeroPontoTriangulo2][1], pontos[numeroPontoTriangulo2][2]);
            Point3D ponto3 = new Point3D(pontos[numeroPontoTriangulo3][0], pontos[numeroPontoTriangulo3][1], pontos[numeroPontoTriangulo3][2]);

            if (!PlanoNulo(ponto1, ponto2, ponto3))
            {
                nosMantidos.Add(numeroPontoTriangulo1);
                nosMantidos.Add(numeroPontoTriangulo2);
                nosMantidos.Add(numeroPontoTriangulo3);
            }          
        }

        int[] nosMantidosArray = new int[nosMantidos.Count];

        for (int i = 0; i < nosMantidos.Count; i++)
        {
            nosMantidosArray[i] = nosMantidos[i];
        }

        faceALimpar.numeroNosTriangulos = nosMantidosArray;

        return faceALimpar;
    }

    /// <summary>
    /// True when all three points agree in two coordinates, meaning they lie on one line parallel
    /// to an axis. For example, (0,0,0), (0,0,1) and (0,0,5) share X and Y and are rejected. The
    /// comparisons use exact double equality.
    /// </summary>
    public bool PlanoNulo (Point3D ponto1, Point3D ponto2, Point3D ponto3)
    {
        var planoNulo = false;

        if (ponto1.X == ponto2.X && ponto2.X == ponto3.X && ponto1.Y == ponto2.Y && ponto2.Y == ponto3.Y)
        {          
            planoNulo = true;
        }
        
        if (ponto1.X == ponto2.X && ponto2.X == ponto3.X && ponto1.Z == ponto2.Z && ponto2.Z == ponto3.Z)
        {
            planoNulo = true;
        }

        if (ponto1.Y == ponto2.Y && ponto2.Y == ponto3.Y && ponto1.Z == ponto2.Z && ponto2.Z == ponto3.Z)
        {
            planoNulo = true;
        }

        return planoNulo;
    }
    /// <summary>
    /// Clears geo first, so repeated calls don't duplicate faces. Each face holds references to the
    /// shared vertex arrays. Its normal is the first corner's normal when that index is in range;
    /// otherwise it keeps its default of null.
    /// </summary>
    public ObjetoIFC CriaGeometria (ObjetoIFC objetoIFC)
    {
        var quantidadeFacesTriagulos = objetoIFC.numeroNosTriangulos.Count()/3;
        var pontos = objetoIFC.pontos;
        var numeroNoPontos = objetoIFC.numeroNosTriangulos;

        objetoIFC.geo.Clear();
        for (int i = 0; i < quantidadeFacesTriagulos; i++)
        {
            FaceIFC face = new FaceIFC();
            var ponto1 = numeroNoPontos[i * 3];
            var ponto2 = numeroNoPontos[1 + (i * 3)];
            var ponto3 = numeroNoPontos[2 + (i * 3)];
            face.pontos.Add(pontos[ponto1]);
            face.pontos.Add(pontos[ponto2]);
            face.pontos.Add(pontos[ponto3]);

            if (ponto1 < objetoIFC.normal.Count)
            {
                face.normal = objetoIFC.normal[ponto1];
            }

            objetoIFC.geo.Add(face);
        }

        return objetoIFC;
    }
}
