using System.Linq;
using System.Threading.Tasks;
using Obnevex.LibCDT;
using Obnevex.LibCDT.Components;
using Obnevex.LibCDT.Operations;
using Obnevex.LibCDT.Validation;
using Obnevex.LibCDT.Validation.Validations;
using Xunit;

namespace ObnevexLibCDT.Tests
{
    public class ValidationTests
    {
        const string Board = "BOO1:1200:2400:12:0:0:95:OSB1;\n";

        static async Task<ValidationResult> Run<T>(string cdt) where T : IValidation
        {
            var info = ValidationHelper.GetValidationTypes().Single(x => x.Type == typeof(T));
            return await info.GetInstance().Validate(Cdt.Parse(cdt));
        }

        [Fact]
        public void EveryCheckIsListedWithItsResolvability()
        {
            var checks = ValidationHelper.GetValidationTypes().ToDictionary(x => x.Type, x => x.IsResolvable);
            Assert.Equal(4, checks.Count);
            Assert.True(checks[typeof(SingleNailNailVectorValidation)]);
            Assert.True(checks[typeof(InsideShouldBeOutsideValidation)]);
            Assert.False(checks[typeof(NoComponentAtX0Validation)]);
            Assert.False(checks[typeof(RoutingLineWithNoTabsValidation)]);
        }

        [Fact]
        public async Task EachCheckPassesAGoodFileAndFlagsABadOne()
        {
            Assert.Equal(ValidationResult.Pass, await Run<NoComponentAtX0Validation>(Cdt.Wall));
            Assert.Equal(ValidationResult.Failure, await Run<NoComponentAtX0Validation>(Cdt.Wall.Replace("BS:2400:45:95:0:", "BS:2400:45:95:10:")));

            Assert.Equal(ValidationResult.Pass, await Run<SingleNailNailVectorValidation>(Cdt.Wall));
            Assert.Equal(ValidationResult.Failure, await Run<SingleNailNailVectorValidation>("NL:500:500:107:500:500:107:150:1;\n"));

            Assert.Equal(ValidationResult.Pass, await Run<InsideShouldBeOutsideValidation>(Cdt.Wall));
            Assert.Equal(ValidationResult.Failure, await Run<InsideShouldBeOutsideValidation>(Board.Replace("BOO", "BOI")));

            // The routing in the wall stays inside its 1200 x 2400 board; one across it cuts both long edges.
            Assert.Equal(ValidationResult.Pass, await Run<RoutingLineWithNoTabsValidation>(Cdt.Wall));
            Assert.Equal(ValidationResult.Failure, await Run<RoutingLineWithNoTabsValidation>(Board + "ROB:-100:300:107:2;\nRL:1300:300:107:12;\nROE;\n"));
        }

        [Fact]
        public async Task ResolvingRemovesTheFlaggedNailLineAndTurnsInsideLayersOutward()
        {
            var file = Cdt.Parse(Cdt.Wall + "NL:500:500:107:500:500:107:150:1;\n");
            var single = ValidationHelper.GetValidationInfo(typeof(SingleNailNailVectorValidation));
            Assert.Equal(ValidationResult.Failure, await single.GetInstance().Validate(file));
            Assert.Equal(ResolutionResult.Success, await single.GetInstanceAsResolvable().Resolve(file));
            Assert.Equal(ValidationResult.Pass, await single.GetInstance().Validate(file));
            Assert.Equal(Cdt.Wall, Cdt.Write(file));

            var inside = ValidationHelper.GetValidationInfo(typeof(InsideShouldBeOutsideValidation)).GetInstanceAsResolvable();
            var insideFile = Cdt.Parse(Board.Replace("BOO", "BOI"));
            Assert.Equal(ResolutionResult.Success, await inside.Resolve(insideFile));
            Assert.Equal(Board, Cdt.Write(insideFile));
            // With an outside layer already there, the inside one is left as it is.
            var mixed = Cdt.Parse(Board + Board.Replace("BOO", "BOI"));
            Assert.Equal(ResolutionResult.Failure, await inside.Resolve(mixed));
            Assert.Equal(BoardLayerFace.Inner, mixed.AllComponents.OfType<BoardLayer>().Last().Face);
        }
    }
}
