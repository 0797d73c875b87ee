using System.Diagnostics.CodeAnalysis;
sealed class CloseStroke : IBlobSerializer {
    public const string Symbol = "s";
    CloseStroke() {
    }
    /// <summary>
    /// Single shared instance; the constructor is private.
    /// </summary>
    public static readonly CloseStroke Instance = new CloseStroke();
    [System.Runtime.CompilerServices.SpecialName]
    public string GetText() {
        return StringTable.GetString(873858938);
    }
    /// <summary>
    /// Only turns antialiasing on.
    /// </summary>
    public void SaveTo(IDrawingContext context) {
        context.SetAntialias(true);
    }
    public void LoadFrom(System.IO.Stream stream) {
        StreamWriterExtensions.WriteText(stream, StringTable.GetString(873858938), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }
    public override string ToString() {
        return StringTable.GetString(873858938);
    }
}
