using System;
using System.Linq;
using Obnevex.LibCDT;
using Obnevex.LibCDT.Components;
using Obnevex.LibCDT.Exceptions;
using Obnevex.LibCDT.Operations;
using Xunit;

namespace ObnevexLibCDT.Tests
{
    public class CdtFileTests
    {
        [Fact]
        public void ParsesComponentsAndOperationsAndWritesTheSameTextBack()
        {
            var file = Cdt.Parse(Cdt.Wall);

            Assert.Equal(new[] { typeof(TopSill), typeof(BottomSill), typeof(Stud), typeof(MultipleStudSubcomponent), typeof(Stud),
                    typeof(Stud), typeof(Subassembly), typeof(Stud), typeof(BoardLayer) },
                file.AllComponents.Select(x => x.GetType()));
            Assert.Equal(new[] { typeof(NailLine), typeof(Routing), typeof(Fastener), typeof(Stack) },
                file.AllOperations.Select(x => x.GetType()));
            var board = file.AllComponents.OfType<BoardLayer>().Single();
            Assert.Equal((BoardLayerFace.Outer, 1, "OSB1"), (board.Face, board.Layer, board.Designation));
            Assert.Equal((1200.0, 2400.0), (board.Dimensions.Length.Millimeters, board.Dimensions.Width.Millimeters));
            Assert.Equal(new Position(300, 1500, 107), file.Operations.OfType<Routing>().Single().Lines.Single().Position);

            Assert.Equal(Cdt.Wall, Cdt.Write(file));
        }

        [Fact]
        public void UnknownFunctionAndMissingEndMarkerReportTheLine()
        {
            var unknown = Assert.Throws<CdtFileParseException>(() => Cdt.Parse("STK:1:2400:1:5;\n\nXYZ:1;\n"));
            Assert.Equal(3, unknown.CdtLineNumber);

            // A multi-stud without its end marker reads on past the last line.
            var truncated = Assert.Throws<CdtFileParseException>(() => Cdt.Parse("MSB:90:2310:95:1200:45:0:M1;\nST:45:2310:95:1200:45:0:C24:2310:mm:S2;\n"));
            Assert.Equal(3, truncated.CdtLineNumber);

            var badNumber = Assert.Throws<CdtFileParseException>(() => Cdt.Parse("STK:x:2400:1:5;\n"));
            Assert.IsType<FormatException>(badNumber.InnerException);
        }

        [Fact]
        public async System.Threading.Tasks.Task AngularStudEndsAtItsEndMarkerOrAtTheNextElement()
        {
            const string Stud = "STA:45:2310:95:600:45:0:10:20:30:C24:2310:mm:S1;\nCUT:0:10:20:0:0:0:0:5:5;\n";
            var parse = System.Threading.Tasks.Task.Run(() => new[]
            {
                Cdt.Parse(Stud + "STE;\nSTK:1:2400:1:5;\n"),
                Cdt.Parse(Stud + "STK:1:2400:1:5;\n"),
            });
            // Parsing hangs when the line after the stud is never consumed.
            Assert.Same(parse, await System.Threading.Tasks.Task.WhenAny(parse, System.Threading.Tasks.Task.Delay(10000)));
            foreach (var file in await parse)
            {
                Assert.Single(file.AllComponents.OfType<StudAngular>().Single().Cuts);
                Assert.IsType<Stack>(file.Operations.Single());
            }
        }

        [Fact]
        public void BoardWithoutLayerDigitIsLayerZeroAndWritesBackTheSame()
        {
            const string Board = "BOI:1200:2400:12:0:0:95:OSB1;\n";
            var file = Cdt.Parse(Board);
            var board = file.AllComponents.OfType<BoardLayer>().Single();
            Assert.Equal((BoardLayerFace.Inner, 0), (board.Face, board.Layer));
            Assert.Equal(Board, Cdt.Write(file));
        }

        static double[] NailXs(NailLineToFastenersMethod method)
        {
            var line = Cdt.Parse("NL:0:0:10:100:0:10:30:3;\n").Operations.OfType<NailLine>().Single();
            line.NailLineToFastenersMethod = method;
            return line.ToFasteners().Select(f => f.HeadPosition.X).ToArray();
        }

        [Fact]
        public void NailLineGivesFastenersByEachMethod()
        {
            Assert.Equal(new[] { 0.0, 30, 60, 90 }, NailXs(NailLineToFastenersMethod.AddLastNailIfBigRest));
            Assert.Equal(new[] { 0.0, 20, 50, 80, 100 }, NailXs(NailLineToFastenersMethod.DistributedBetweenSameCC));
            Assert.Equal(new[] { 0.0, 25, 50, 75, 100 }, NailXs(NailLineToFastenersMethod.DistributedBetweenReducedCC));

            var line = Cdt.Parse("NL:0:0:10:100:0:10:30:3;\n").Operations.OfType<NailLine>().Single();
            var nail = line.ToFasteners().First();
            // Above Z zero the nail points down, and the type is the tool index.
            Assert.Equal((10.0, -40.0, 3), (nail.HeadPosition.Z, nail.TipPosition.Z, nail.Type));

            var flat = Cdt.Parse("NL:0:0:0:100:0:0:0:3;\n").Operations.OfType<NailLine>().Single();
            Assert.Throws<InvalidOperationException>(() => flat.ToFasteners());
        }
    }
}
