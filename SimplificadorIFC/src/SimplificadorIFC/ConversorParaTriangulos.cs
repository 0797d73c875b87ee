/*
 * Turns the point data of an ObjetoIFC into an IFC4 tessellated body and installs it as the only
 * representation of that object's product definition shape. The points of every geo entry are
 * flattened into one IfcCartesianPointList3D. Consecutive groups of three points become the
 * triangles of an IfcTriangulatedFaceSet, which is then wrapped in a Body shape representation.
 * IFC2x3 models are handed to ConversorParaBreps instead.
 */
using System;
using System.Linq;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.RepresentationResource;
using AppSimplificadorIFC;

namespace SimplificadorIFC
{
    /// <summary>
    /// Creates IFC4 entity types. IFC2x3 has no triangulated face set, so an IFC2x3 model gets
    /// the same triangles as a faceted brep of its own schema.
    /// </summary>
    public class ConversorParaTriangulos : ConversorParaGeometriaSimplificada
    {
        #region Métodos Públicos

        public override IIfcRepresentation GeraNovaRepresentacaoGeometrica(IfcStore modelo, ObjetoIFC entidadeIFC)
        {
            if (modelo.SchemaVersion == XbimSchemaVersion.Ifc2X3)
            {
                return new ConversorParaBreps().GeraNovaRepresentacaoGeometrica(modelo, entidadeIFC);
            }

            // Point order matters: the face set built next treats every three consecutive points
            // as one triangle, so each triangle's three corners must sit next to each other in the
            // geo point lists.
            var ifcCartesianPointList3D = GetListaDePontosCartesianos(modelo, entidadeIFC);

            var ifcTriangulatedFaceSet = GetFacesTriangulares(modelo, ifcCartesianPointList3D);

            return MudaParaMalhasTriangularizadas(modelo, entidadeIFC.definicaoFormato, ifcTriangulatedFaceSet);
        }

        private IfcCartesianPointList3D GetListaDePontosCartesianos(IfcStore modelo, ObjetoIFC objetoIfc)
        {
            var ifcCartesianPointList3D = modelo.Instances.New<IfcCartesianPointList3D>();

            // The index runs across all geo entries, so the coordinate list holds one entry per
            // point in overall order.
            int indiceCoordenadaAtual = 0;
            for (var i = 0; i < objetoIfc.geo.Count; i++)
            {
                var qtd = objetoIfc.geo[i].pontos.Count;
                for (var j = 0; j < qtd; j++)
                {
                    // Each call with the next index supplies the inner list that receives one
                    // point's x, y and z.
                    var tripleCoord = ifcCartesianPointList3D.CoordList.GetAt(indiceCoordenadaAtual++);
                    tripleCoord.Add(Convert.ToDouble(objetoIfc.geo[i].pontos[j][0]));
                    tripleCoord.Add(Convert.ToDouble(objetoIfc.geo[i].pontos[j][1]));
                    tripleCoord.Add(Convert.ToDouble(objetoIfc.geo[i].pontos[j][2]));
                }
            }

            return ifcCartesianPointList3D;
        }

        private IfcTriangulatedFaceSet GetFacesTriangulares(IfcStore modelo, IfcCartesianPointList3D ifcCartesianPointList3D)
        {
            var ifcTriangulatedFaceSet = modelo.Instances.New<IfcTriangulatedFaceSet>();
            ifcTriangulatedFaceSet.Coordinates = ifcCartesianPointList3D;

            // CoordIndex is 1-based, so triangle i uses points 3i+1 to 3i+3. Integer division
            // drops trailing points: 7 points give triangles (1,2,3) and (4,5,6), and point 7
            // stays unused.
            for (var i = 0; i < ifcCartesianPointList3D.CoordList.Count / 3; i++)
            {
                var coordinates = ifcTriangulatedFaceSet.CoordIndex.GetAt(i);

                coordinates.Add((i * 3) + 1);
                coordinates.Add((i * 3) + 2);
                coordinates.Add((i * 3) + 3);
            }

            return ifcTriangulatedFaceSet;
        }

        private IfcRepresentation MudaParaMalhasTriangularizadas(IfcStore model,
            IIfcProductDefinitionShape ifcProductDefinition,
            IfcTriangulatedFaceSet ifcTriangulatedFaceSet)
        {
            IfcRepresentation representation = model.Instances.New<IfcShapeRepresentation>();
            // Uses the first geometric representation context in the model; if there is none,
            // ContextOfItems stays null.
            var representationContext = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();

            representation.ContextOfItems = representationContext;
            representation.RepresentationIdentifier = "Body";
            representation.RepresentationType = "Tessellation";
            representation.Items.Add(ifcTriangulatedFaceSet);

            // Clearing first leaves the new tessellation as the only representation of the shape,
            // whatever others it had before.
            ifcProductDefinition.Representations.Clear();
            ifcProductDefinition.Representations.Add(representation);

            return representation;
        }

        #endregion
    }
}
