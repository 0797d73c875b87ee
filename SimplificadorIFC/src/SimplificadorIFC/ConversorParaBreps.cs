/*
 * Turns an object's flat list of triangle vertices into a faceted brep representation that lives
 * in the target model. GeraNovaRepresentacaoGeometrica drives the work. GetFaces first creates a
 * new point for each vertex and a face for each triple of points. Those faces go into one closed
 * shell, the shell becomes the brep's outer boundary, and MudaParaBrep wraps the brep in a Body
 * shape representation. Each Construa helper creates its entity through modelo.Instances.New,
 * using the IFC2x3 class when the model's schema is IFC2X3 and the IFC4 class otherwise. The
 * triangle converter passes IFC2x3 models to this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc2x3.GeometricModelResource;
using Xbim.Ifc2x3.GeometryResource;
using Xbim.Ifc2x3.RepresentationResource;
using Xbim.Ifc2x3.TopologyResource;
using Xbim.Ifc4.Interfaces;
using AppSimplificadorIFC;

namespace SimplificadorIFC
{
    /// <summary>
    /// Holds no fields, so every call works only through the model and object passed in, and one
    /// instance can serve any number of objects.
    /// </summary>
    public class ConversorParaBreps : ConversorParaGeometriaSimplificada
    {
        #region Métodos públicos considerando warnings

        /// <summary>
        /// Builds one closed shell from the object's points, taken three at a time as triangles,
        /// and wraps it in a new faceted brep representation.
        /// </summary>
        public override IIfcRepresentation GeraNovaRepresentacaoGeometrica(IfcStore modelo, ObjetoIFC entidadeIFC)
        {
            // The faces have to be built first because they create and hold the new points. An
            // object with fewer than three points in total yields no faces, and the shell below
            // stays empty.
            var faces = GetFaces(modelo, entidadeIFC);
            
            var closedShell = ConstruaClosedShell(modelo);
            foreach (var ifcFace in faces)
            {
                closedShell.CfsFaces.Add(ifcFace);
            }

            var facetedBrep = ConstruaFacetedBrep(modelo);
            // The shell is the brep's only boundary, so the result never carries inner voids.
            facetedBrep.Outer = closedShell;

            
            return MudaParaBrep(modelo, entidadeIFC.definicaoFormato, facetedBrep);
        }
        
        private List<IIfcFace> GetFaces(IfcStore modelo, ObjetoIFC objetoIfc)
        {
            var faces = new List<IIfcFace>();
            var cartesianPoints = new List<IIfcCartesianPoint>();

            // Points from every part of geo are merged into one list, so a triangle may span two
            // parts if a part's count is not a multiple of three.
            for (var i = 0; i < objetoIfc.geo.Count; i++)
            {
                var qtd = objetoIfc.geo[i].pontos.Count;
                for (var j = 0; j < qtd; j++)
                {
                    // A new point is made for every vertex, so a vertex shared by several
                    // triangles is stored once per use. For example, a cube sent as 12 triangles
                    // adds 36 points to the model.
                    var ifcCartesianPoint = ConstruaCartesianPoint(modelo);

                    // Only components 0, 1 and 2 of each vertex are read, as x, y and z. Any
                    // further components are ignored, and a vertex with fewer than three
                    // components throws here.
                    ifcCartesianPoint.Coordinates.Add(Convert.ToDouble(objetoIfc.geo[i].pontos[j][0]));
                    ifcCartesianPoint.Coordinates.Add(Convert.ToDouble(objetoIfc.geo[i].pontos[j][1]));
                    ifcCartesianPoint.Coordinates.Add(Convert.ToDouble(objetoIfc.geo[i].pontos[j][2]));

                    cartesianPoints.Add(ifcCartesianPoint);
                }
            }

            // Leftover points past the last full triple are dropped. For example, 7 points give 2
            // faces and the 7th point is unused.
            for (var i = 0; i < cartesianPoints.Count / 3; i++)
            {
                // Triangle i takes the consecutive points 3i, 3i+1 and 3i+2. For example, i = 1
                // uses the zero-based points 3, 4 and 5.
                var ifcPolyLoop = ConstruaPolyLoop(modelo);
                
                ifcPolyLoop.Polygon.Add(cartesianPoints[(i * 3)]);
                ifcPolyLoop.Polygon.Add(cartesianPoints[(i * 3) + 1]);
                ifcPolyLoop.Polygon.Add(cartesianPoints[(i * 3) + 2]);

                var ifcFaceOuterBound = ConstruaFaceOuterBound(modelo);
                ifcFaceOuterBound.Bound = ifcPolyLoop;
                // True keeps the winding order of the stored points as the face normal direction.
                ifcFaceOuterBound.Orientation = true;

                var ifcFace = ConstruaFace(modelo);
                // The outer bound is the face's only bound, so every face is a plain triangle with
                // no holes.
                ifcFace.Bounds.Add(ifcFaceOuterBound);

                faces.Add(ifcFace);
            }

            return faces;
        }


        /// <summary>
        /// Returns true when both values have the same sign, with zero matching either sign. The
        /// units argument is ignored.
        /// </summary>
        public static bool HasMinimalDifference(double value1, double value2, int units)
        {
            return (value1 >= 0 && value2 >= 0) || (value1 <= 0 && value2 <= 0);
        }

        /// <summary>
        /// Unlike the triangle converter, this does not replace the representations on the shape
        /// definition. The caller gets the new representation only.
        /// </summary>
        private IIfcRepresentation MudaParaBrep(IfcStore model, IIfcProductDefinitionShape ifcProductDefinition,
            IIfcFacetedBrep facetedBrep)
        {
            IIfcRepresentation representation = ConstruaShapeRepresentation(model);
            // FirstOrDefault gives null when the model has no geometric representation context,
            // and the representation is then left without one.
            IIfcGeometricRepresentationContext representationContext =
                model.Instances.OfType<IIfcGeometricRepresentationContext>().FirstOrDefault();

            representation.ContextOfItems = representationContext;
            // These labels, together with the faceted brep item, are what BrepConhecido in
            // ReconhecedorDeGeometrias checks for, so a later recognition pass counts this result
            // as a known geometry.
            representation.RepresentationIdentifier = "Body";
            representation.RepresentationType = "Brep";
            representation.Items.Add(facetedBrep);

            return representation;
        }

        #endregion

        #region Métodos Privados

        /// <summary>
        /// Each helper repeats the same schema test. An IFC2x3 model needs entities from the Ifc2x3
        /// namespace, and every other schema gets the IFC4 class. Any new entity helper has to
        /// follow the same split, or the entity will not match the schema of the file.
        /// </summary>
        private IIfcCartesianPoint ConstruaCartesianPoint(IfcStore modelo)
        {
            IIfcCartesianPoint ifcCartesianPoint;
            if (modelo.SchemaVersion == XbimSchemaVersion.Ifc2X3)
            {
                ifcCartesianPoint = modelo.Instances.New<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint>();
            }
            else
            {
                ifcCartesianPoint = modelo.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>();
            }

            return ifcCartesianPoint;
        }

        private IIfcPolyLoop ConstruaPolyLoop(IfcStore modelo)
        {
            IIfcPolyLoop ifcPolyLoop;
            if (modelo.SchemaVersion == XbimSchemaVersion.Ifc2X3)
            {
                ifcPolyLoop = modelo.Instances.New<Xbim.Ifc2x3.TopologyResource.IfcPolyLoop>();
            }
            else
            {
                ifcPolyLoop = modelo.Instances.New<Xbim.Ifc4.TopologyResource.IfcPolyLoop>();
            }

            return ifcPolyLoop;
        }

        private IIfcFaceOuterBound ConstruaFaceOuterBound(IfcStore modelo)
        {
            IIfcFaceOuterBound ifcFaceOuterBound;
            if (modelo.SchemaVersion == XbimSchemaVersion.Ifc2X3)
            {
                ifcFaceOuterBound = modelo.Instances.New<Xbim.Ifc2x3.TopologyResource.IfcFaceOuterBound>();
            }
            else
            {
                ifcFaceOuterBound = modelo.Instances.New<Xbim.Ifc4.TopologyResource.IfcFaceOuterBound>();
            }

            return ifcFaceOuterBound;
        }

        private IIfcFace ConstruaFace(IfcStore modelo)
        {
            IIfcFace ifcFace;
            if (modelo.SchemaVersion == XbimSchemaVersion.Ifc2X3)
            {
                ifcFace = modelo.Instances.New<Xbim.Ifc2x3.TopologyResource.IfcFace>();
            }
            else
            {
                ifcFace = modelo.Instances.New<Xbim.Ifc4.TopologyResource.IfcFace>();
            }

            return ifcFace;
        }
        
        private IIfcClosedShell ConstruaClosedShell(IfcStore modelo)
        {
            IIfcClosedShell ifcClosedShell;
            if (modelo.SchemaVersion == XbimSchemaVersion.Ifc2X3)
            {
                ifcClosedShell = modelo.Instances.New<Xbim.Ifc2x3.TopologyResource.IfcClosedShell>();
            }
            else
            {
                ifcClosedShell = modelo.Instances.New<Xbim.Ifc4.TopologyResource.IfcClosedShell>();
            }

            return ifcClosedShell;
        }

        private IIfcFacetedBrep ConstruaFacetedBrep(IfcStore modelo)
        {
            IIfcFacetedBrep ifcFacetedBrep;
            if (modelo.SchemaVersion == XbimSchemaVersion.Ifc2X3)
            {
                ifcFacetedBrep = modelo.Instances.New<Xbim.Ifc2x3.GeometricModelResource.IfcFacetedBrep>();
            }
            else
            {
                ifcFacetedBrep = modelo.Instances.New<Xbim.Ifc4.GeometricModelResource.IfcFacetedBrep>();
            }

            return ifcFacetedBrep;
        }

        private IIfcShapeRepresentation ConstruaShapeRepresentation(IfcStore modelo)
        {
            IIfcShapeRepresentation ifcShapeRepresentation;
            if (modelo.SchemaVersion == XbimSchemaVersion.Ifc2X3)
            {
                ifcShapeRepresentation = modelo.Instances.New<Xbim.Ifc2x3.RepresentationResource.IfcShapeRepresentation>();
            }
            else
            {
                ifcShapeRepresentation = modelo.Instances.New<Xbim.Ifc4.RepresentationResource.IfcShapeRepresentation>();
            }

            return ifcShapeRepresentation;
        }

        #endregion

    }
}
