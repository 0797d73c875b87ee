/*
 * Holds one interned state-object name and outputs it in two ways. SaveTo hands it to a drawing
 * context's outline call. LoadFrom writes it to a stream as a prefixed token, then a separator, a
 * fixed table string and a terminator.
 */
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class ExtGStateResource : IBlobSerializer
{
  public const string Symbol = "gs";
  private readonly InternedString stateObject;

  public ExtGStateResource(InternedString stateObject) => this.stateObject = stateObject;

  [SpecialName]
  public string GetText() => StringTable.Get(873902963);

  public InternedString GetStateObject() => this.stateObject;

  public void SaveTo(IDrawingContext context)
  {
    context.DrawOutline(this.GetStateObject());
  }

  public void LoadFrom(Stream stream)
  {
    // The prefix and the value are joined into one write, so no separator falls between them.
    StreamWriterExtensions.WriteText(stream, StringTable.Get(873884708) + this.GetStateObject().GetValue(), false);
    StreamWriterExtensions.WriteSeparator(stream);
    StreamWriterExtensions.WriteText(stream, StringTable.Get(873902963), false);
    StreamWriterExtensions.WriteTerminator(stream);
  }

  public override string ToString()
  {
    return string.Format(StringTable.Get(873896162), (object) this.GetStateObject(), (object) StringTable.Get(873902963));
  }
}
