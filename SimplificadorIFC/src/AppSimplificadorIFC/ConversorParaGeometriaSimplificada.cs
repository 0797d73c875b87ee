/*
 * Replaces a product's geometry with a simplified representation while keeping its colour and
 * layer membership. Callers first feed it every styled item and layer assignment in the model,
 * then call ConverteGeometria per product; those registrations are the state it later reads. A
 * subclass builds the new representation; this class swaps it in inside one transaction, re-points
 * the styles and layers that referred to the old geometry, and commits only when there was mesh
 * data. The mesh helpers extract a product's triangles either untransformed or under the world
 * placement's matrix, depending on whether placements are being accumulated.
 */
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.IO;
using System.Collections.Concurrent;
using System.Windows.Media.Media3D;
using Xbim.Ifc;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.RepresentationResource;
using Xbim.ModelGeometry.Scene;
using Xbim.Presentation;
using System.Collections.Generic;
using System.Linq;


namespace AppSimplificadorIFC
{
    public abstract class ConversorParaGeometriaSimplificada
    {
        /// <summary>
        /// Styled items keyed by the entity label of the geometry item they style, as a string, so
        /// a geometry item can be looked up from its label during colour transfer.
        /// </summary>
        private ConcurrentDictionary<string, IIfcStyledItem> styledItems = new ConcurrentDictionary<string, IIfcStyledItem>();
        /// <summary>
        /// Every layer assignment seen in the model; scanned in full for each converted product.
        /// </summary>
        private ConcurrentBag<IIfcPresentationLayerAssignment> presentationLayerAssignments = new ConcurrentBag<IIfcPresentationLayerAssignment>();

        /// <summary>
        /// Builds the replacement representation from the mesh data held in the ObjetoIFC;
        /// ConverteGeometria calls it only when that mesh data is non-empty.
        /// </summary>
        public abstract IIfcRepresentation GeraNovaRepresentacaoGeometrica(IfcStore modelo, ObjetoIFC entidadeIFC);
        public void AddStyledItem(IIfcStyledItem styledItem)
        { 
            // Styled items without a target item cannot be matched to geometry, so they are not
            // recorded.
            if (styledItem.Item != null)
            {
                // When several styled items target the same item, only the first one registered is
                // kept.
                if (!styledItems.ContainsKey(styledItem.Item.EntityLabel.ToString()))
                {
                    styledItems.TryAdd(styledItem.Item.EntityLabel.ToString(), styledItem);
                }
            }
        }
        public void AddPresentationLayerAssignment(IIfcPresentationLayerAssignment presentationLayerAssignment)
        {
            presentationLayerAssignments.Add(presentationLayerAssignment);
        }

        public bool ElementoPossuiGeometria(IPersistEntity modelEntity)
        {
            // A matrix built from a zero vector; the check below only counts mesh positions, so
            // the transform is irrelevant to the result.
            var transformation_nula = new XbimMatrix3D(new XbimVector3D(0.0, 0.0, 0.0));
            // True when the extracted mesh has at least one vertex position.
            return WpfMeshGeometry3D.GetGeometry(modelEntity, transformation_nula, null).Mesh.Positions.Count != 0;
        }

        /// <summary>
        /// Chooses the transform for mesh extraction: with accumulation, the world placement's
        /// matrix (if the product sits under it); without, the matrix built from a zero vector.
        /// </summary>
        public WpfMeshGeometry3D GeraMalhasCorretas(IIfcProduct produtoComGeometria, IIfcLocalPlacement coordenadaDeMundo, bool accumulaPosicionamentos)
        {
            if (accumulaPosicionamentos)
            {
                return GeraMalhasCorretas(produtoComGeometria, coordenadaDeMundo);
            }
            else
            {
                return GeraMalhasCorretas(produtoComGeometria);
            }
        }
        private WpfMeshGeometry3D GeraMalhasCorretas(IIfcProduct produtoComGeometria, IIfcLocalPlacement coordenadaDeMundo)
        {
            // The world matrix is applied only to products whose placement chain reaches the world
            // placement; any other product falls back to the zero-vector matrix.
            if (GeometriaPossuiCoordenadaDeMundo(produtoComGeometria, coordenadaDeMundo))
            {
                var transformacao = GetTransformacao(coordenadaDeMundo);
                return GeraMalhasCorretas(produtoComGeometria, transformacao);
            }
            else
            {
                return GeraMalhasCorretas(produtoComGeometria);
            }              
        }
        private WpfMeshGeometry3D GeraMalhasCorretas(IIfcProduct produtoComGeometria)
        {
            var transformation_nula = new XbimMatrix3D(new XbimVector3D(0.0, 0.0, 0.0));
            return GeraMalhasCorretas(produtoComGeometria, transformation_nula);
        }
        private WpfMeshGeometry3D GeraMalhasCorretas(IIfcProduct produtoComGeometria, XbimMatrix3D transformacao)
        {
            return WpfMeshGeometry3D.GetGeometry(produtoComGeometria, transformacao, null);
        }
        /// <summary>
        /// Walks the placement chain upward from the product through PlacementRelTo until it ends
        /// at null, comparing by entity label rather than by reference.
        /// </summary>
        public bool GeometriaPossuiCoordenadaDeMundo(IIfcProduct produtoComGeometria, IIfcLocalPlacement coordenadaDeMundo)
        {
            var coordenadaNaHierarquia = (IIfcLocalPlacement)produtoComGeometria.ObjectPlacement;
            while (coordenadaNaHierarquia != null)
            {
                if (coordenadaNaHierarquia.EntityLabel == coordenadaDeMundo.EntityLabel)
                {
                    return true;
                }
                coordenadaNaHierarquia = (IIfcLocalPlacement)coordenadaNaHierarquia.PlacementRelTo;
            }
            return false;
        }

        public bool ConverteGeometria(IfcStore modelo, ObjetoIFC entidadeIFC, IIfcLocalPlacement novoPlacement)
        {
            // Stays false when the product has no mesh data, in which case nothing is committed.
            var deuCerto = false;
            using (var txn = modelo.BeginTransaction())
            {
                // The placement is set inside the transaction, so it is only committed together
                // with the new representation.
                entidadeIFC.produtoIfc.ObjectPlacement = novoPlacement;
                if (entidadeIFC.geo.Count > 0)
                {
                    var representacaoNova = GeraNovaRepresentacaoGeometrica(modelo, entidadeIFC);
                    // Must run before the Clear below, because colour and layer transfer read the
                    // old representations from this same live set; after Clear it would be empty.
                    TransfiraAtributosParaNovaGeometria(entidadeIFC.definicaoFormato.Representations, representacaoNova, modelo);
                    entidadeIFC.definicaoFormato.Representations.Clear();
                    entidadeIFC.definicaoFormato.Representations.Add(representacaoNova);
                    txn.Commit();
                    deuCerto = true;
                }
            }
            return deuCerto;
        }
        private void TransfiraAtributosParaNovaGeometria(IItemSet<IIfcRepresentation> representacoesVelhas, IIfcRepresentation representacaoNova, IfcStore model)
        {
            TransfiraCorParaNovaGeometria(representacoesVelhas, representacaoNova, model);
            TransfiraLayerParaNovaGeometria(representacoesVelhas, representacaoNova);
        }



        /// <summary>
        /// Tries each old representation in order and stops at the first one that yields a style,
        /// so at most one old style is carried over per product from this loop.
        /// </summary>
        private void TransfiraCorParaNovaGeometria(IItemSet<IIfcRepresentation> representacoesVelhas, IIfcRepresentation representacaoNova, IfcStore model)
        {
            var copiouCor = false;
            for (var indexRepresentacaVelha = 0; indexRepresentacaVelha < representacoesVelhas.Count
                && !copiouCor; indexRepresentacaVelha++)
            {
                copiouCor = TransfiraCorParaNovaGeometria(representacoesVelhas.GetAt(indexRepresentacaVelha),
                    representacaoNova, model);
            };
        }
        /// <summary>
        /// Scans the items of one old representation for a registered style. Mapped items are
        /// followed into the shape representation of their map source, recursively. For an ordinary
        /// item the style lookup by label either succeeds or throws KeyNotFoundException, which
        /// simply means the item has no style.
        /// </summary>
        private bool TransfiraCorParaNovaGeometria(IIfcRepresentation representacaoVelha, IIfcRepresentation representacaoNova, IfcStore model)
        {
            var copiouCor = false;
            for (var indexItemDaRepresentacaVelha = 0; indexItemDaRepresentacaVelha < representacaoVelha.Items.Count
                && !copiouCor; indexItemDaRepresentacaVelha++)
            {
                var itemAntigo = representacaoVelha.Items.GetAt(indexItemDaRepresentacaVelha);
                if (itemAntigo is IIfcMappedItem mappedItem)
                {
                    if (mappedItem.MappingSource.MappedRepresentation is IIfcShapeRepresentation shapeRepresentation)
                    {
                       TransfiraCorParaNovaGeometria(shapeRepresentation, representacaoNova, model);
                    }
                }
                else
                {
                    try
                    {
                        var styledItem = styledItems[itemAntigo.EntityLabel.ToString()];
                        if (itemAntigo != null)
                        {
                            // When the old representation belongs to a representation map, a new
                            // styled item with the same styles is created for the new geometry and
                            // the original styled item is left as it was; otherwise the original
                            // styled item is re-pointed to the new geometry.
                            if (representacaoVelha.RepresentationMap != null)
                            {
                                var newStyledItem = BuildStyledItem(model);
                                // Only the first item of the new representation receives the
                                // style; FirstOrDefault gives null if it has no items.
                                newStyledItem.Item = representacaoNova.Items.FirstOrDefault();
                                foreach (var style in styledItem.Styles)
                                {
                                    newStyledItem.Styles.Add(style);
                                }
                            }
                            else
                            {
                                styledItem.Item = representacaoNova.Items.FirstOrDefault();
                            }
                            // Setting the flag ends this loop and, through the caller, the outer
                            // loop as well.
                            copiouCor = true;
                        }
                    }
                    catch (KeyNotFoundException) { }//ok, não possui estilo
                }
            }
            return copiouCor;
        }

        /// <summary>
        /// New entities must belong to the store's schema: an IFC2x3 model gets the Ifc2x3 entity,
        /// any other schema version gets the Ifc4 one.
        /// </summary>
        private IIfcStyledItem BuildStyledItem(IfcStore model)
        {     
            IIfcStyledItem novoStyledItem;
            if (model.SchemaVersion == Xbim.Common.Step21.XbimSchemaVersion.Ifc2X3)
            {
                novoStyledItem = model.Instances.New<Xbim.Ifc2x3.PresentationAppearanceResource.IfcStyledItem>();
                
            }else
            {
                novoStyledItem = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem>();
            }
            return novoStyledItem;   
        }

        /// <summary>
        /// Every registered layer assignment is scanned; each assigned item that is (by reference)
        /// one of the product's old representations is replaced in place by the new representation,
        /// so the layer keeps the same member count.
        /// </summary>
        private void TransfiraLayerParaNovaGeometria(IItemSet<IIfcRepresentation> representacoesVelhas, IIfcRepresentation novaRepresentacao)
        {
            foreach (var presentationLayerAssignment in presentationLayerAssignments)
            {
                for (var i = 0; i < presentationLayerAssignment.AssignedItems.Count; i++)
                {
                    var layeredItem = presentationLayerAssignment.AssignedItems.GetAt(i);
                    foreach (var representacao in representacoesVelhas)
                    {
                        if (layeredItem == representacao)
                        {
                            presentationLayerAssignment.AssignedItems[i] = novaRepresentacao;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Defaults are origin, X forward and Z up, and give the identity matrix when there is no
        /// placement or any part of it is absent. Only the world placement's own RelativePlacement
        /// is read, not its parents.
        /// </summary>
        private XbimMatrix3D GetTransformacao(IIfcLocalPlacement coordenadaDeMundo)
        {
            var posicao = new XbimVector3D(0.0, 0.0, 0.0);
            var vetorFrente = new XbimVector3D(1.0, 0.0, 0.0);
            var vetorCima = new XbimVector3D(0.0, 0.0, 1.0);
            if (coordenadaDeMundo != null)
            {
                var placement = (IIfcAxis2Placement3D)coordenadaDeMundo.RelativePlacement;
                if (placement != null)
                {
                    if (placement.Location != null)
                    {
                        posicao = ToXbimVector(placement.Location);
                    }
                    if (placement.RefDirection != null)
                    {
                        vetorFrente = ToNormalizedXbimVector(placement.RefDirection);
                    }
                    if (placement.Axis != null)
                    {
                        vetorCima = ToNormalizedXbimVector(placement.Axis);
                    }
                }
            }
            return GeraMatriz(posicao, vetorFrente, vetorCima);
        }
        private XbimVector3D ToNormalizedXbimVector(IIfcDirection direcao)
        {
            return new XbimVector3D(direcao.X, direcao.Y, direcao.Z).Normalized();
        }
        private XbimVector3D ToXbimVector(IIfcCartesianPoint ponto)
        {
            return new XbimVector3D(ponto.X, ponto.Y, ponto.Z);
        }

        /// <summary>
        /// Builds a row-major matrix whose first three rows are the forward, left and up axes and
        /// whose last row is the translation. The left axis is up × forward; for example, forward
        /// (0,1,0) and up (0,0,1) give left (-1,0,0).
        /// </summary>
        private XbimMatrix3D GeraMatriz(XbimVector3D posicao, XbimVector3D vetorFrente, XbimVector3D vetorCima)
        {
            var vetorEsquerda = XbimVector3D.CrossProduct(vetorCima, vetorFrente).Normalized();
            return new XbimMatrix3D(
                vetorFrente.X,
                vetorFrente.Y,
                vetorFrente.Z,
                0,
                vetorEsquerda.X,
                vetorEsquerda.Y,
                vetorEsquerda.Z,
                0,
                vetorCima.X,
                vetorCima.Y,
                vetorCima.Z,
                0,
                posicao.X,
                posicao.Y,
                posicao.Z,
                1
            );
        }
    }
}
