using Xbim.Common;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.RepresentationResource;

namespace SimplificadorIFC
{
    public class ReconhecedorDeGeometrias
    {
        #region Métodos Públicos

        /// <summary>
        /// True only when the product has a shape definition and at least one of its shape
        /// representations matches none of the recognised kinds. Products without a representation
        /// count as known.
        /// </summary>
        public bool ProdutoPossuiGeometriaNaoConhecida(IIfcProduct ifcProduct)
        {
            if (ifcProduct.Representation is IIfcProductDefinitionShape definicaoFormato)
            {
                if (DefinicaoPossuiRepresentacaoNaoConhecida(definicaoFormato))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Métodos Privados

        private bool DefinicaoPossuiRepresentacaoNaoConhecida(IIfcProductDefinitionShape definicaoFormato)
        {
            bool geometriaNaoConhecida = false;

            IItemSet<IIfcRepresentation> subRepresentacoes = definicaoFormato.Representations;

            // Stops at the first unknown shape representation. Representations that are not shape
            // representations, such as topology ones, are skipped and never count as unknown.
            for (int indexSubRepresentacoes = 0;
                indexSubRepresentacoes < subRepresentacoes.Count && !geometriaNaoConhecida;
                indexSubRepresentacoes++)
            {
                IIfcRepresentation subRepresentacao = subRepresentacoes.GetAt(indexSubRepresentacoes);
                if (subRepresentacao is IIfcShapeRepresentation representacaoFormato)
                {
                    if (!geometriaNaoConhecida)
                    {
                        geometriaNaoConhecida = !RepresentacaoFormatoConhecido(representacaoFormato);
                    }
                }
            }

            return geometriaNaoConhecida;
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first match. A representation is known
        /// if any single check accepts it.
        /// </summary>
        private bool RepresentacaoFormatoConhecido(IIfcShapeRepresentation representacaoFormato)
        {
            bool representacaoConhecida = BrepConhecido(representacaoFormato);

            if (!representacaoConhecida)
            {
                representacaoConhecida = SweptSolidConhecido(representacaoFormato);
            }

            if (!representacaoConhecida)
            {
                representacaoConhecida = SurfaceModelConhecido(representacaoFormato);
            }

            if (!representacaoConhecida)
            {
                representacaoConhecida = MappedRepresentationConhecido(representacaoFormato);
            }

            //Não converter todas as informações do tipo Clipping. Pode ser que não seja possível recuperar informações suficientes da geometria na conversão em malha

            return representacaoConhecida;
        }
        /// <summary>
        /// Método para reconhecer geometrias do tipo Brep, onde UnderlyingGeometries correspondem a pontos, polilinhas e superfícies triangulares ou poligonais.
        /// Exemplos de tipo: 4D, Cobie. Por associação total da geometria
        /// </summary>
        /// <param name="representacaoFormato"></param>
        /// <returns></returns>
        private bool BrepConhecido(IIfcShapeRepresentation representacaoFormato)
        {
            bool representacaoConhecida = false;
            if (RepresentacaoEhDoTipo(representacaoFormato, "SolidModel") ||
                RepresentacaoEhDoTipo(representacaoFormato, "Brep"))

            {
                foreach (var representationItem in representacaoFormato.Items)
                {
                    // One faceted brep item is enough; other items in the same representation are
                    // not inspected.
                    if (representationItem is IIfcFacetedBrep) // superfícies são tratada no SurfaceModel e malhas definidas em Tessellation
                    {
                        representacaoConhecida = true;
                    }
                }
            }

            return representacaoConhecida;
        }

        /// <summary>
        /// An empty set of inner curves returns true, so a profile with no voids passes.
        /// </summary>
        private bool PossuiSomentePolyLines(IItemSet<IIfcCurve> innerCurves)
        {
            foreach (IIfcCurve curve in innerCurves)
            {
                if (!(curve is IIfcPolyline))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Método para reconhecer geometrias do tipo SweptSolid onde UnderlyingGeometries correspondem a geometrias feitas por Swept e CSG. Extruded, Revolved e AsBuilt
        /// Exemplos de tipos de geometria feita por Swept e CSG: Parede, Janela, Porta, Aberturas volumétricas, Armaduras, outros equipamentos em geral
        /// </summary>
        /// <param name="representacaoFormato"></param>
        /// <returns></returns>
        private bool SweptSolidConhecido(IIfcShapeRepresentation representacaoFormato)
        {
            bool representacaoConhecida = false;
            // "SolidModel" is also accepted here, so a SolidModel representation can pass either
            // this check or BrepConhecido.
            if (RepresentacaoEhDoTipo(representacaoFormato, "SolidModel") ||
                RepresentacaoEhDoTipo(representacaoFormato, "SweptSolid"))

            {
                // The loop stops once one item is accepted. A later unknown item does not make the
                // representation unknown.
                foreach (var representationItem in representacaoFormato.Items)
                {
                    if (representationItem is IIfcExtrudedAreaSolid extrudedAreaSolid)
                    {
                        if (extrudedAreaSolid.SweptArea is IIfcArbitraryClosedProfileDef area)
                        {
                            // Only a polyline outer boundary is accepted. Every inner curve of a
                            // profile with voids must also be a polyline.
                            representacaoConhecida = area.OuterCurve is IIfcPolyline;

                            if (extrudedAreaSolid.SweptArea is IIfcArbitraryProfileDefWithVoids voids)
                            {
                                var innerCurves = voids.InnerCurves;
                                representacaoConhecida = representacaoConhecida && PossuiSomentePolyLines(innerCurves);
                            }
                        }
                        else if (extrudedAreaSolid.SweptArea is IIfcRectangleProfileDef)
                        {
                            representacaoConhecida = true;
                        }
                        else if (extrudedAreaSolid.SweptArea is IIfcCircleProfileDef)
                        {
                            // The hollow circle type derives from the circle type, so it reaches
                            // this branch and has to be excluded here.
                            representacaoConhecida = !(extrudedAreaSolid.SweptArea is IIfcCircleHollowProfileDef);//circulos vazados aceitam múltiplos perfis, favor tratar em malha 
                        }
                    }

                    if (representacaoConhecida)
                    {
                        break;
                    }
                }
            }

            return representacaoConhecida;
        }


        /// <summary>
        /// Método para reconhecer geometrias do tipo SurfaceModel onde UnderlyingGeometries correspondem a um superfície arbitrária fechada em 3d
        /// Exemplos de tipos de geometria: Janela, Telha, Forro, Paredes complexas em geral
        /// </summary>
        /// <param name="representacaoFormato"></param>
        /// <returns></returns>
        private bool SurfaceModelConhecido(IIfcShapeRepresentation representacaoFormato)
        {
            bool representacaoConhecida = false;
            // Only SurfaceModel is checked before Tessellation, and the two branches exclude each
            // other.
            if (RepresentacaoEhDoTipo(representacaoFormato, "SurfaceModel")) //para ifc2x3
            {
                foreach (var representationItem in representacaoFormato.Items)
                {
                    if (representationItem is IIfcShellBasedSurfaceModel)
                    {
                        representacaoConhecida = true;
                    }
                }
            }
            else if (RepresentacaoEhDoTipo(representacaoFormato, "Tessellation")) //para ifc4
            {
                foreach (var representationItem in representacaoFormato.Items)
                {
                    if (representationItem is IIfcTriangulatedFaceSet) // manipulação de triangles muito pesada, muitos triangulos = bye perfomance
                    {
                        representacaoConhecida = true;
                    }
                }
            }

            return representacaoConhecida;
        }

        /// <summary>
        /// Método para reconhecer geometrias do tipo Mapped onde UnderlyingGeometries correspondem a um objeto replicado a partir da geometria de um outro objeto, atráves de tipo 3D Mapped Item
        /// Exemplos de tipos de geometria: Parafusos, Porcas, Geometrias repetidas em equipamentos públicos, Outros itens que usem mapped
        /// </summary>
        /// <param name="representacaoFormato"></param>
        /// <returns></returns>
        private bool MappedRepresentationConhecido(IIfcShapeRepresentation representacaoFormato)
        {
            bool representacaoConhecida = false;
            if (RepresentacaoEhDoTipo(representacaoFormato, "MappedRepresentation"))
            {
                foreach (var representationItem in representacaoFormato.Items)
                {
                    if (representationItem is IIfcMappedItem mappedItem)
                    {
                        // Recurses into the mapped source. The result of the last mapped item
                        // overwrites earlier ones, so only that item decides.
                        if (mappedItem.MappingSource.MappedRepresentation is IIfcShapeRepresentation mappedRepresentation)
                        {

                            representacaoConhecida = RepresentacaoFormatoConhecido(mappedRepresentation);
                        }
                    }
                }
            }

            return representacaoConhecida;
        }

        private bool RepresentacaoEhDoTipo(IIfcShapeRepresentation representacaoFormato, string representacaoTipoInferido)
        {
            bool representacaoEhDoTipo = false;
            var representacaoTipoFormato = representacaoFormato.RepresentationType;
            if (representacaoTipoFormato.HasValue)
            {
                // Compared as an exact, case-sensitive string, so a label written in different
                // case is not recognised.
                string representacaoTipoValor = representacaoTipoFormato.ToString();
                if (representacaoTipoInferido == representacaoTipoValor)
                {
                    representacaoEhDoTipo = true;
                }
            }

            return representacaoEhDoTipo;
        }
        #endregion
    }
}
