using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using Xunit;

namespace Conductor.Tests
{
    public class TelemetryTests
    {
        static string ToJson(TActionDataToken token)
        {
            using (var ms = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(TActionDataToken)).WriteObject(ms, token);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        static TActionDataToken FromJson(string json)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (TActionDataToken)new DataContractJsonSerializer(typeof(TActionDataToken)).ReadObject(ms);
            }
        }

        [Fact]
        public void TokenWithEveryRecordKindSerializesUnderTheWireNamesAndReadsBack()
        {
            var builder = new TProjectBuilderActionData("2026-01-05 08:00", "abrir", "Casa", "-03:00", "42", "120", "2", "6",
                "1", "0", "3", "Rua A", new[] { "Eletrica", "Hidraulica" });
            builder.UpdateProjectBuilderActionData("2026-01-05 09:00", "3", "10", "2",
                new[] { Tuple.Create("Desenhar", "4") },
                new[] { Tuple.Create("Tomadas", "12") },
                new[] { "Builder" },
                new[] {
                    Tuple.Create("G1", "Eletrica", "Cabo", "C1", "2.5", "3", "10"),
                    Tuple.Create("G1", "Eletrica", "Cabo", "C1", "4.0", "1", "5"),
                });
            var eberick = new TProjectEberickActionData("2026-01-05 08:00", "abrir", "Edificio", "-03:00", "43", "900", "5", "15",
                "1", "0", "0", "0", "20", "0", "0", "0", "0", "0", "0", "0", "0", new[] { "Estrutural" });
            eberick.UpdateProjectEberickActionData("2026-01-05 10:00", new[] { Tuple.Create("Processar", "1") },
                new[] { Tuple.Create("CA50", "10.0", "350") }, "350", "100", new[] { Tuple.Create("C25", "40") }, "40",
                new[] { Tuple.Create("Macica", "300") }, new[] { Tuple.Create("EPS", new[] { "30x40" }) }, new[] { "TR8" },
                "", "", new[] { Tuple.Create("Aco", "A36", "Perfil", "I", "W150") });

            var token = new TActionDataToken("abc");
            token.telemetries.Add(builder);
            token.telemetries.Add(eberick);
            token.telemetries.Add(new TLicenseInvalidationActionData("2026-01-05", "licenca", "", "-03:00", "invalida"));

            string json = ToJson(token);
            Assert.Contains("\"token\":\"abc\"", json);
            Assert.Contains("\"listaDisciplinas\":[{\"nomeDisciplina\":\"Eletrica\"},{\"nomeDisciplina\":\"Hidraulica\"}]", json);
            Assert.Contains("\"listaPecasUsadas\":[{\"nomeClasse\":\"Tomadas\",\"quantidade\":\"12\"}]", json);
            Assert.Contains("\"status\":\"invalida\"", json);

            var back = FromJson(json);
            Assert.Equal(3, back.telemetries.Count);
            var readBuilder = Assert.IsType<TProjectBuilderActionData>(back.telemetries[0]);
            Assert.Equal("2026-01-05 09:00", readBuilder.closingDate);
            Assert.Equal(new[] { "Eletrica", "Hidraulica" }, readBuilder.disciplines.Select(d => d.disciplineName));
            // Both conductor rows share group and family, so they land as two sections of one family.
            var group = Assert.Single(readBuilder.conductorsList);
            Assert.Equal(new[] { "2.5", "4.0" }, Assert.Single(group.familyList).sectionList.Select(s => s.sectionName));
            var readEberick = Assert.IsType<TProjectEberickActionData>(back.telemetries[1]);
            Assert.Equal("30x40", readEberick.fillingSlabList.Single().fillingDimensions.Single().dimensionName);
            Assert.Equal("W150", readEberick.genericMaterialList.Single().familyList.Single().groupList.Single().sectionList.Single().sectionName);
            Assert.IsType<TLicenseInvalidationActionData>(back.telemetries[2]);
        }

        [Fact]
        public void RepeatedUpdateAppendsListsButReplacesTheClosingDate()
        {
            var builder = new TProjectBuilderActionData("", "", "", "", "", "", "", "", "", "", "", "", new string[0]);
            for (int i = 1; i <= 2; i++)
                builder.UpdateProjectBuilderActionData("close" + i, "", "", "", new[] { Tuple.Create("Cmd", "1") },
                    new[] { Tuple.Create("Tomadas", "1") }, new string[0], null);
            Assert.Equal("close2", builder.closingDate);
            Assert.Equal(2, builder.commandsExecuted.Count);
            Assert.Equal(2, builder.partsList.Count);
            Assert.Empty(builder.conductorsList);
        }

        [Fact]
        public void TextEncryptionRoundTripsAndHidesThePlainText()
        {
            const string text = "Relatório de uso: 3 projetos";
            string encrypted = TTextEncryption.Encrypt(Encoding.UTF8.GetBytes(text));
            Assert.DoesNotContain("Relat", encrypted);
            Assert.Equal(text, TTextEncryption.Decrypt(encrypted));
            Assert.Equal("", TTextEncryption.Decrypt(TTextEncryption.Encrypt(new byte[0])));
        }
    }
}
