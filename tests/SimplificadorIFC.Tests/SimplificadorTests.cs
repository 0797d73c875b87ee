using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using AppSimplificadorIFC;
using SimplificadorIFC;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xunit;

namespace SimplificadorIFC.Tests
{
    public class SimplificadorTests : IDisposable
    {
        private static readonly string bin = Path.GetDirectoryName(new Uri(typeof(SimplificadorTests).Assembly.CodeBase).LocalPath);
        private static readonly string tetra = Path.Combine(bin, "tetra.ifc");
        private readonly string work = Path.Combine(Path.GetTempPath(), "simplificador-" + Guid.NewGuid().ToString("N"));

        public SimplificadorTests()
        {
            Directory.CreateDirectory(work);
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
        }

        /// <summary>Starts the program the way its README says, under Mono, and returns what it printed.</summary>
        private static string Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "SimplificadorIFC.exe") + "\" " +
                string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private static IIfcProduct Product(IfcStore model, int label)
        {
            return model.Instances.OfType<IIfcProduct>().Single(p => p.EntityLabel == label);
        }

        /// <summary>Two triangles of the tetrahedron, built the way CriadorObjetoIFC groups a mesh into faces.</summary>
        private static ObjetoIFC TwoTriangles(IIfcProduct product)
        {
            var objeto = new ObjetoIFC
            {
                produtoIfc = product,
                definicaoFormato = product.Representation as IIfcProductDefinitionShape,
                numeroNosTriangulos = new[] { 0, 2, 1, 0, 1, 3 },
            };
            objeto.pontos.AddRange(new[] { new[] { 0.0, 0, 0 }, new[] { 100.0, 0, 0 }, new[] { 0.0, 100, 0 }, new[] { 0.0, 0, 100 } });
            return new CriadorObjetoIFC().CriaGeometria(objeto);
        }

        [Fact]
        public void VersionPrintsTheRevision()
        {
            Assert.Equal("VelroTor Simplificador IFC revisão 1064", Run("--version").Trim());
        }

        [Fact]
        public void WithoutAnOutputPathNothingRuns()
        {
            Assert.Equal("", Run(tetra));
        }

        [Fact]
        public void RunOnASmallFileLoadsItAndStopsWhereWpfMeshesBegin()
        {
            var output = Path.Combine(work, "out.ifc");
            var printed = Run(tetra, output, "simplificaTudo");
            // Loading, the settings from App.config and the world placement all run; meshing needs
            // WPF's PresentationCore, which Mono does not have.
            Assert.Contains("PresentationCore", printed);
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void AnXbimErrorCopiesTheInputToTheOutput()
        {
            var input = Path.Combine(work, "broken.ifc");
            var output = Path.Combine(work, "copy.ifc");
            File.WriteAllText(input, "ISO-10303-21;\nHEADER;\nFILE_SCHEMA(('IFC4'));\nENDSEC;\nDATA;\n#1=IFCWALL(;\nENDSEC;\n");
            var printed = Run(input, output);
            Assert.DoesNotContain("Simplificação bem sucedida!", printed);
            Assert.Equal(File.ReadAllText(input), File.ReadAllText(output));
        }

        [Fact]
        public void WorldPlacementIsTheRootOfTheFirstPlacementFound()
        {
            var carregador = new CarregadorModelo();
            var model = carregador.CarregaModelo(tetra);
            var mundo = carregador.CarregaCoordenadaDeMundo(model);
            Assert.Equal(8, mundo.EntityLabel);
            Assert.True(new ConversorParaBreps().GeometriaPossuiCoordenadaDeMundo(Product(model, 30), mundo));
        }

        [Fact]
        public void FactorsMissingFromTheConfigurationKeepTheModelsOwn()
        {
            var proprios = IfcStore.Open(tetra).ModelFactors;
            var factor = new CarregadorModelo().CarregaModelo(tetra).ModelFactors;
            Assert.Equal(proprios.Precision, factor.Precision);
            Assert.Equal(proprios.DeflectionTolerance, factor.DeflectionTolerance);
            Assert.Equal(proprios.DeflectionAngle, factor.DeflectionAngle);
        }

        [Fact]
        public void BrepConversionReplacesTheGeometryAndKeepsColourLayerAndPlacement()
        {
            var model = IfcStore.Open(tetra);
            var product = Product(model, 30);
            var mundo = (IIfcLocalPlacement)model.Instances.Single(e => e.EntityLabel == 8);
            var conversor = new ConversorParaBreps();
            conversor.AddStyledItem(model.Instances.OfType<IIfcStyledItem>().Single());
            conversor.AddPresentationLayerAssignment(model.Instances.OfType<IIfcPresentationLayerAssignment>().Single());

            Assert.True(conversor.ConverteGeometria(model, TwoTriangles(product), mundo));
            var output = Path.Combine(work, "brep.ifc");
            model.SaveAs(output);

            var saved = IfcStore.Open(output);
            var representation = Product(saved, 30).Representation.Representations.Single();
            Assert.NotEqual(28, representation.EntityLabel);
            Assert.Equal("Brep", representation.RepresentationType.ToString());
            var brep = (IIfcFacetedBrep)representation.Items.Single();
            Assert.Equal(2, brep.Outer.CfsFaces.Count);
            var loop = (IIfcPolyLoop)brep.Outer.CfsFaces[1].Bounds[0].Bound;
            Assert.Equal(new[] { 0.0, 0, 0, 100, 0, 0, 0, 0, 100 }, loop.Polygon.SelectMany(p => p.Coordinates));
            Assert.Same(brep, saved.Instances.OfType<IIfcStyledItem>().Single().Item);
            Assert.Same(representation, saved.Instances.OfType<IIfcPresentationLayerAssignment>().Single().AssignedItems.Single());
            Assert.Equal(8, Product(saved, 30).ObjectPlacement.EntityLabel);
        }

        [Fact]
        public void ConversionWithoutFacesRollsBackThePlacement()
        {
            var model = IfcStore.Open(tetra);
            var product = Product(model, 30);
            var objeto = new ObjetoIFC { produtoIfc = product, definicaoFormato = product.Representation as IIfcProductDefinitionShape };

            Assert.False(new ConversorParaBreps().ConverteGeometria(model, objeto, null));
            Assert.Equal(5, product.ObjectPlacement.EntityLabel);
            Assert.Equal(28, product.Representation.Representations.Single().EntityLabel);
        }

        [Fact]
        public void TriangleConversionWritesOneBasedIndexTriples()
        {
            var model = IfcStore.Open(tetra);
            var product = Product(model, 30);
            using (var txn = model.BeginTransaction())
            {
                var representation = new ConversorParaTriangulos().GeraNovaRepresentacaoGeometrica(model, TwoTriangles(product));
                txn.Commit();
                Assert.Same(representation, product.Representation.Representations.Single());
                Assert.Equal("Tessellation", representation.RepresentationType.ToString());
                var faceSet = (IIfcTriangulatedFaceSet)representation.Items.Single();
                Assert.Equal(6, faceSet.Coordinates.CoordList.Count);
                Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6 }, faceSet.CoordIndex.SelectMany(t => t));
            }
        }

        [Fact]
        public void TriangleConversionOfAnIfc2x3ModelWritesAFacetedBrep()
        {
            var input = Path.Combine(work, "tetra2x3.ifc");
            File.WriteAllText(input, File.ReadAllText(tetra).Replace("FILE_SCHEMA(('IFC4'));", "FILE_SCHEMA(('IFC2X3'));"));
            var model = IfcStore.Open(input);

            Assert.True(new ConversorParaTriangulos().ConverteGeometria(model, TwoTriangles(Product(model, 30)), null));
            var output = Path.Combine(work, "triangulos2x3.ifc");
            model.SaveAs(output);

            // IFC2x3 has no triangulated face set nor point list.
            Assert.DoesNotContain("IFCTRIANGULATEDFACESET", File.ReadAllText(output));
            var representation = Product(IfcStore.Open(output), 30).Representation.Representations.Single();
            Assert.Equal("Brep", representation.RepresentationType.ToString());
            Assert.Equal(2, ((IIfcFacetedBrep)representation.Items.Single()).Outer.CfsFaces.Count);
        }

        [Fact]
        public void ProductsWithUnknownGeometryOrMarkedByRelationsAreConverted()
        {
            var model = IfcStore.Open(tetra);
            var simplificador = new AppSimplificadorIFC.SimplificadorIFC();
            var reconhecedor = new ReconhecedorDeGeometrias();
            var nenhum = new ConcurrentBag<IIfcProduct>();

            Assert.False(simplificador.DeveConverterGeometria(reconhecedor, nenhum, Product(model, 30)));
            Assert.False(simplificador.DeveConverterGeometria(reconhecedor, nenhum, Product(model, 45)));
            Assert.True(simplificador.DeveConverterGeometria(reconhecedor, nenhum, Product(model, 54)));
            Assert.True(simplificador.DeveConverterGeometria(reconhecedor, new ConcurrentBag<IIfcProduct> { Product(model, 30) }, Product(model, 30)));
        }
    }
}
