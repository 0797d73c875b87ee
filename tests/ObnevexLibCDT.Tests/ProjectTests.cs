using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Obnevex.LibCDT;
using Obnevex.LibCDT.Projects;
using Xunit;

namespace ObnevexLibCDT.Tests
{
    public class ProjectTests : IDisposable
    {
        const string Info = "{\"Project\":{\"Stacks\":[{\"Name\":\"Stack 1\",\"Files\":[{\"Name\":\"wall.cdt\"}]}]},\"IgnoreList\":{\"Files\":[]}}";

        readonly string _folder = Path.Combine(Path.GetTempPath(), "cdt-project-" + Guid.NewGuid().ToString("N"));

        public ProjectTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "CDT"));
            File.WriteAllText(Path.Combine(_folder, "CDT", "wall.cdt"), Cdt.Wall);
            File.WriteAllText(Path.Combine(_folder, "CDT", "notes.txt"), "not a cdt file");
            File.WriteAllText(Path.Combine(_folder, "ProjectProcessInfo.json"), Info);
        }

        public void Dispose() => Directory.Delete(_folder, true);

        static MemoryStream Zip(string folder)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    zip.CreateEntryFromFile(file, Path.GetRelativePath(folder, file).Replace('\\', '/'));
            }
            ms.Position = 0;
            return ms;
        }

        [Fact]
        public void FolderAndZipProjectsListAndReadTheirCdtFilesAndProcessInfo()
        {
            using var fromFolder = new CdtProject(new CdtFilesystemProject(_folder));
            using var fromZip = CdtProject.LoadFromZip(Zip(_folder));

            foreach (var project in new[] { fromFolder, fromZip })
            {
                var name = Assert.Single(project.GetCdtFileNames());
                Assert.Equal("CDT/wall.cdt", name.Replace('\\', '/'));
                using var stream = project.GetCdtFileContents(name);
                Assert.Equal(9, CDTFile.Parse(stream).AllComponents.Count());
                using var byShortName = project.GetCdtFileContents("wall.cdt");
                Assert.Equal(4, CDTFile.Parse(byShortName).Operations.Count);

                var stack = Assert.Single(project.Info.Project!.Stacks!);
                Assert.Equal(("Stack 1", "wall.cdt"), (stack.Name, stack.Files!.Single().Name));
            }
        }

        [Fact]
        public void FolderWithoutCdtFolderIsRefused()
        {
            Directory.Delete(Path.Combine(_folder, "CDT"), true);
            Assert.Throws<Exception>(() => new CdtProject(new CdtFilesystemProject(_folder)));
            Assert.Throws<Exception>(() => CdtProject.LoadFromZip(Zip(_folder)));
        }
    }
}
