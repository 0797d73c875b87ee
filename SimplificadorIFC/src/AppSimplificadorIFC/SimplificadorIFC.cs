/*
 * Simplifies an IFC file: loads the model, converts product geometry, deletes void and opening
 * entities, and saves the result. Conversion runs in two passes over all instances, sequential or
 * parallel according to an app setting. The first pass builds mesh-backed objects for products
 * that have geometry and, from the remaining entities, records styles and layers on the converter,
 * gathers products related through voids or aggregation, and queues entities for deletion. The
 * second pass decides per product whether to convert it, and it needs the complete results of the
 * first pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.IO;
using System.Collections.Concurrent;
using Xbim.ModelGeometry.Scene;
using Xbim.Presentation;
using Xbim.Ifc;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.RepresentationResource;
using System.IO;
using System.Configuration;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using SimplificadorIFC;

namespace AppSimplificadorIFC
{
    public class SimplificadorIFC
    {

        /// <summary>
        /// The converted model is written to the output path; the input path is only read.
        /// </summary>
        public void SimplificarIFC(string caminho_ifc_entrada, string caminho_ifc_saida,
            bool accumulaLocalPlacements, bool simplificaTudo)
        {
            CarregadorModelo carregadorModelo = new CarregadorModelo();
            var model = carregadorModelo.CarregaModelo(caminho_ifc_entrada);
            var coordenadaDeMundo = carregadorModelo.CarregaCoordenadaDeMundo(model);
            ConverteGeometria(model, coordenadaDeMundo, caminho_ifc_saida,
                accumulaLocalPlacements, simplificaTudo);
        }

        private bool DeveUsarMultiprocessamento()
        {
            var strMultiprocessingOnMeshSearch = "MultiprocessingOnMeshSearch";
            // Multiprocessing is used only when the setting's value is exactly "1".
            return ConfigurationManager.AppSettings[strMultiprocessingOnMeshSearch].Equals("1");
        }
        /// <summary>
        /// Handles entities without mesh geometry. Each recognised type is handled by exactly one
        /// branch, and all other entities are ignored. Styles and layers must be registered here
        /// before any conversion, because colour and layer transfer look them up.
        /// </summary>
        private void Converte(IPersistEntity modelEntity, ConversorParaGeometriaSimplificada conversor, ConcurrentBag<IIfcProduct> produtosIfcConversiveis,
            ConcurrentBag<IPersistEntity> elementosParaDeletar)
        {
            if (modelEntity is IIfcPresentationLayerAssignment presentationLayerAssignment)
            {
                conversor.AddPresentationLayerAssignment(presentationLayerAssignment);
                return;
            }
            else if (modelEntity is IIfcStyledItem)
            {
                conversor.AddStyledItem((IIfcStyledItem)modelEntity);
                return;
            }
            else if (modelEntity is IIfcRelVoidsElement)
            {
                // The element that hosts a void is marked convertible, and the void relation
                // itself is queued for deletion.
                ProcuraPorProduto((IIfcRelVoidsElement)modelEntity, produtosIfcConversiveis);
                elementosParaDeletar.Add((IIfcRelVoidsElement)modelEntity);
                return;
            }
            else if ((modelEntity is IIfcOpeningElement) || ((modelEntity is IIfcRelFillsElement)))
            {
                // Openings and fill relations are deleted outright and are not converted.
                elementosParaDeletar.Add(modelEntity);
                return;
            }
            else if (modelEntity is IIfcRelAggregates)
            {
                // Every product that is part of an aggregate is marked convertible.
                ProcuraPorProdutos((IIfcRelAggregates)modelEntity, produtosIfcConversiveis);
                return;
            }
        }
        private void Simplifica(ReconhecedorDeGeometrias reconhecedor,  ConversorParaGeometriaSimplificada conversor, ConcurrentBag<IIfcProduct> produtosIfcConversiveis,
            ObjetoIFC objetoIfcParaConverter, IfcStore modelo, IIfcLocalPlacement coordenadaDeMundo,
            bool accumulaPosicionamentos, bool simplificaTudo)
        {
            // With simplificaTudo every product with geometry is converted; otherwise only those
            // picked by DeveConverterGeometria.
            if (simplificaTudo || DeveConverterGeometria(reconhecedor, produtosIfcConversiveis, objetoIfcParaConverter.produtoIfc))
            {
                // When placements are accumulated the product's placement is cleared to null;
                // otherwise it is set to the world placement.
                var coordenadaDeMundoCorreta = accumulaPosicionamentos ? null : coordenadaDeMundo;
                conversor.ConverteGeometria(modelo, objetoIfcParaConverter, coordenadaDeMundoCorreta);
            }
        }
        private void ConverteGeometriaComMultiprocessamento(ConversorParaGeometriaSimplificada conversor, CriadorObjetoIFC criadorObjetoIFC,
            ReconhecedorDeGeometrias reconhecedor, ConcurrentBag<IIfcProduct> produtosIfcConversiveis, ConcurrentBag<IPersistEntity> elementosParaDeletar,
            IfcStore modelo, IIfcLocalPlacement coordenadaDeMundo,
            bool accumulaPosicionamentos, bool simplificaTudo)
        {
            var objetosIfcParaConverter = new ConcurrentBag<ObjetoIFC>() { };
            // Instances are classified in parallel, so the order of entries in the concurrent
            // collections is arbitrary.
            Parallel.ForEach(modelo.Instances, modelEntity =>
            {
                if (conversor.ElementoPossuiGeometria(modelEntity))
                {
                    var produtoComGeometria = (IIfcProduct)modelEntity;
                    var geometryMesh = conversor.GeraMalhasCorretas(produtoComGeometria, coordenadaDeMundo, accumulaPosicionamentos);
                    objetosIfcParaConverter.Add(GeraObjetoIFCParaConverter(modelEntity, geometryMesh, criadorObjetoIFC));
                }
                else
                {
                    Converte(modelEntity, conversor, produtosIfcConversiveis, elementosParaDeletar);
                }
            });
            // Conversion itself runs sequentially and only after the classification pass has
            // finished, because DeveConverterGeometria depends on the complete set of convertible
            // products.
            foreach (var objetoIfcParaConverter in objetosIfcParaConverter)
            {
                Simplifica(reconhecedor, conversor, produtosIfcConversiveis, objetoIfcParaConverter, modelo, coordenadaDeMundo,
                    accumulaPosicionamentos, simplificaTudo);
            }
        }
        private void ConverteGeometriaSemMultiprocessamento(ConversorParaGeometriaSimplificada conversor, CriadorObjetoIFC criadorObjetoIFC,
            ReconhecedorDeGeometrias reconhecedor, ConcurrentBag<IIfcProduct> produtosIfcConversiveis, ConcurrentBag<IPersistEntity> elementosParaDeletar,
            IfcStore modelo, IIfcLocalPlacement coordenadaDeMundo,
            bool accumulaPosicionamentos, bool simplificaTudo)
        {
            // Same two passes as the parallel version, but both run on the calling thread in the
            // order of the instances.
            var objetosIfcParaConverter = new List<ObjetoIFC>() { };
            foreach (var modelEntity in modelo.Instances)
            {
                if (conversor.ElementoPossuiGeometria(modelEntity))
                {
                    var produtoComGeometria = (IIfcProduct)modelEntity;
                    var geometryMesh = conversor.GeraMalhasCorretas(produtoComGeometria, coordenadaDeMundo, accumulaPosicionamentos);
                    objetosIfcParaConverter.Add(GeraObjetoIFCParaConverter(modelEntity, geometryMesh, criadorObjetoIFC));
                }
                else
                {
                    Converte(modelEntity, conversor, produtosIfcConversiveis, elementosParaDeletar);
                }
            }
            foreach (var objetoIfcParaConverter in objetosIfcParaConverter)
            {
                Simplifica(reconhecedor, conversor, produtosIfcConversiveis, objetoIfcParaConverter, modelo, coordenadaDeMundo,
                    accumulaPosicionamentos, simplificaTudo);
            }
        }
        private void ConverteGeometria(IfcStore modelo, IIfcLocalPlacement coordenadaDeMundo, string caminho_ifc_saida,
            bool accumulaPosicionamentos, bool simplificaTudo)
        {
            // The Brep converter is the only conversion strategy used.
            ConversorParaGeometriaSimplificada conversor = new ConversorParaBreps();
            CriadorObjetoIFC criadorObjetoIFC = new CriadorObjetoIFC();
            ConcurrentBag<IIfcProduct> produtosIfcConversiveis = new ConcurrentBag<IIfcProduct> { };
            ConcurrentBag<IPersistEntity> elementosParaDeletar = new ConcurrentBag<IPersistEntity> { };
            var reconhecedor = new ReconhecedorDeGeometrias();
            if (DeveUsarMultiprocessamento())
            {
                ConverteGeometriaComMultiprocessamento(conversor, criadorObjetoIFC, reconhecedor, produtosIfcConversiveis,  elementosParaDeletar,
                    modelo, coordenadaDeMundo,
                    accumulaPosicionamentos, simplificaTudo);
            }
            else
            {
                ConverteGeometriaSemMultiprocessamento(conversor, criadorObjetoIFC, reconhecedor, produtosIfcConversiveis, elementosParaDeletar,
                    modelo, coordenadaDeMundo,
                    accumulaPosicionamentos, simplificaTudo);
            }
            // Deletion waits until both passes are done, so the instance collection is not changed
            // while it is being enumerated. It runs in a separate transaction from the per-product
            // conversions.
            DeletaElementos(elementosParaDeletar, modelo);
            // Any error from directory creation is only logged, so SaveAs is still attempted.
            CriaDiretorioSaida(caminho_ifc_saida);
            modelo.SaveAs(caminho_ifc_saida);
        }
        private void DeletaElementos(ConcurrentBag<IPersistEntity> elementosParaDeletar, IfcStore modelo)
        {
            // All queued entities are deleted in a single transaction.
            using (var txn = modelo.BeginTransaction())
            {
                foreach (var elementoParaDeletar in elementosParaDeletar)
                {
                    modelo.Delete(elementoParaDeletar);
                }
                txn.Commit();
            }
        }
        private ObjetoIFC GeraObjetoIFCParaConverter(IPersistEntity modelEntity, WpfMeshGeometry3D geometryMesh, CriadorObjetoIFC criadorObjetoIFC)
        {
            IIfcProduct produtoIfc = modelEntity as IIfcProduct;
            // definicaoFormato is null when the product's representation is not a product
            // definition shape.
            IIfcProductDefinitionShape definicaoFormato = produtoIfc.Representation as IIfcProductDefinitionShape;
            return criadorObjetoIFC.GeraEntidadeIFC(produtoIfc, definicaoFormato, geometryMesh);
        }

        private void ProcuraPorProduto(IIfcRelVoidsElement relVoidsElement, ConcurrentBag<IIfcProduct> produtosIfcEncontrados)
        {
            // A void relation with no host element adds nothing.
            var elemento = relVoidsElement.RelatingBuildingElement;
            if (elemento != null)
            {
                produtosIfcEncontrados.Add(elemento);
            }
        }

        private void ProcuraPorProdutos(IIfcRelAggregates relAggregates, ConcurrentBag<IIfcProduct> produtosIfcEncontrados)
        {
            // Related objects that are not products, such as other object definitions, are
            // skipped.
            foreach (var elemento in relAggregates.RelatedObjects)
            {
                if (elemento is IIfcProduct)
                {
                    produtosIfcEncontrados.Add((IIfcProduct)elemento);
                }
            }
        }

        /// <summary>
        /// Converts when the recogniser does not know the product's geometry, or when the product
        /// was collected from a void or aggregate relation. Contains is a linear scan of the bag,
        /// and duplicate entries do not affect the result.
        /// </summary>
        public bool DeveConverterGeometria(ReconhecedorDeGeometrias reconhecedor, ConcurrentBag<IIfcProduct> produtosIfcConversiveis, IIfcProduct produtoIfc)
        {
            return reconhecedor.ProdutoPossuiGeometriaNaoConhecida(produtoIfc)
                || produtosIfcConversiveis.Contains(produtoIfc);
        }



        public void CopiaEntradaNaSaida(string caminho_ifc_entrada, string caminho_ifc_saida)
        {
            // A missing input file means nothing is copied and no error is raised; an existing
            // output file is overwritten.
            if (System.IO.File.Exists(caminho_ifc_entrada))
            {
                CriaDiretorioSaida(caminho_ifc_saida);
                var sobreescreve = true;
                System.IO.File.Copy(caminho_ifc_entrada, caminho_ifc_saida, sobreescreve);
            }
        }


        /// <summary>
        /// Takes everything before the last backslash as the directory, e.g. "C:\saida\modelo.ifc"
        /// gives "C:\saida". With no backslash, or one only at index 0, nothing is created. Forward
        /// slashes are not recognised as separators.
        /// </summary>
        private void CriaDiretorioSaida(string caminho_ifc_saida)
        {
            var indexFinalDiretorioSaida = caminho_ifc_saida.LastIndexOf(@"\");
            if (indexFinalDiretorioSaida <= 0)
            {
                return;
            }
            var diretorioSaida = caminho_ifc_saida.Substring(0, indexFinalDiretorioSaida);
            try
            {
                Directory.CreateDirectory(diretorioSaida);
            }
            catch (UnauthorizedAccessException e)
            {
                System.Console.WriteLine("Acesso não autorizado : " + e.Message);
            }
            catch (IOException e)
            {
                System.Console.WriteLine("Erro ao criar diretório de saida {0}", diretorioSaida);
                System.Console.WriteLine("Detalhes do erro : " + e.Message);
            }
        }


    }
}
