/*
 * Deserializes the project process JSON into ProjectProcessInfo, which holds project stacks and an
 * ignore list. The async Parse overloads read a file or a stream and may yield null;
 * ParseFromStream reads synchronously and throws instead.
 */
using System.Text.Json;

namespace Obnevex.LibCDT.Projects;

public class ProjectProcessInfo
{
    /// <summary>
    /// Returns null when the JSON is the literal null.
    /// </summary>
    public static async Task<ProjectProcessInfo?> Parse(string fileName)
    {
        // The using declaration keeps the file open until the awaited parse finishes.
        using var fileContents = File.OpenRead(fileName);
        return await Parse(fileContents);
    }

    public ProjectProcessInfoRoot? Project { get; set; }

    public IgnoreList? IgnoreList { get; set; }

    public static async Task<ProjectProcessInfo?> Parse(Stream stream)
    {
        // Default serializer options match JSON property names case-sensitively.
        return await JsonSerializer.DeserializeAsync<ProjectProcessInfo>(stream).ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike Parse, a null result throws.
    /// </summary>
    public static ProjectProcessInfo ParseFromStream(Stream stream)
    {
        return JsonSerializer.Deserialize<ProjectProcessInfo>(stream) ?? throw new();
    }
}

public class IgnoreList
{
    public List<object>? Files { get; set; }
}

public class ProjectProcessInfoRoot
{
    public List<CdtStack>? Stacks { get; set; }
}
