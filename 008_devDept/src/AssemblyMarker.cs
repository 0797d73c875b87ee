/*
 * Parses a token stream into a Symbol by reading expressions in order and dispatching on keyword
 * identifiers, each of which acts on the expression read just before it. One keyword takes a
 * ComponentTypes value naming an embedded resource, which TryLoadEmbeddedDocument loads and parses
 * by calling back into ParseTokens, so embedded documents nest. Five others take a NumericObject
 * and pass it, with the live reader and the ResultBuilder, to one of five static handlers that
 * every instance and nested parse shares.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

internal sealed class AssemblyMarker
{
	private static readonly ByteRangeVisitor byteRangeVisitor = new ByteRangeVisitor();

	private static readonly EntryPairReader entryPairReader = new EntryPairReader();

	private static readonly bok blockHandler = new bok();

	private static readonly ob componentHandler = new ob();

	private static readonly ShapeSegmentParser shapeSegmentParser = new ShapeSegmentParser();

	private static readonly avh groupHandler = new avh();

	public Symbol ParseTokens(ByteReader stream)
	{
		cjt reader = new cjt(stream, default(xu), new Dictionary<ComponentTypes, IReadOnlyList<ComponentTypes>>
		{
			{
				ComponentTypes.swn,
				(IReadOnlyList<ComponentTypes>)new ComponentTypes[]
				{
					ComponentTypes.tjd,
					ComponentTypes.thc,
					ComponentTypes.tle
				}
			}
		});
		ResultBuilder builder = new ResultBuilder();
		// Null before the first pass, so a keyword that comes first fails its type check and
		// throws.
		Expression2 previous = null;
		while (reader.__n3f42ecfc3a24a7eebc0100bf())
		{
			Expression2 current = reader.__nadfef027efcb829938d01bb6();
			Identifier2 identifier = current as Identifier2;
			if (identifier != null)
			{
				string text = identifier.GetValue();
				// Identifiers matching none of the six keyword strings are ignored, but they still
				// become previous for the next pass.
				if (text == ResourceStrings.GetString(984648745))
				{
					ComponentTypes component = previous as ComponentTypes;
					Symbol document;
					// A wrong or missing operand and a resource that cannot be found end in the
					// same exception, whose message ends with the previous expression's text, or
					// with nothing when previous is null.
					if (component != null && this.TryLoadEmbeddedDocument(component.GetValue(), out document))
					{
						builder.onz(document);
					}
					else
					{
						throw new InvalidOperationException(ResourceStrings.GetString(984648885) + previous?.ToString());
					}
				}
				else if (text == ResourceStrings.GetString(984648927))
				{
					NumericObject value = previous as NumericObject;
					if (value != null)
					{
						// The handler gets the reader itself, so any expressions it reads are
						// never seen by this loop.
						AssemblyMarker.shapeSegmentParser.Handle(value, reader, builder);
					}
					else
					{
						throw new InvalidOperationException(ResourceStrings.GetString(984649027) + previous?.ToString());
					}
				}
				else if (text == ResourceStrings.GetString(984648897))
				{
					NumericObject value = previous as NumericObject;
					if (value != null)
					{
						AssemblyMarker.entryPairReader.Handle(value, reader, builder);
					}
					else
					{
						throw new InvalidOperationException(ResourceStrings.GetString(984648967) + previous?.ToString());
					}
				}
				else if (text == ResourceStrings.GetString(984648947))
				{
					NumericObject value = previous as NumericObject;
					if (value != null)
					{
						AssemblyMarker.byteRangeVisitor.Handle(value, reader, builder);
					}
					else
					{
						throw new InvalidOperationException(ResourceStrings.GetString(984649158) + previous?.ToString());
					}
				}
				else if (text == ResourceStrings.GetString(984648860))
				{
					NumericObject value = previous as NumericObject;
					if (value != null)
					{
						AssemblyMarker.groupHandler.Handle(value, reader, builder);
					}
					else
					{
						throw new InvalidOperationException(ResourceStrings.GetString(984649151) + previous?.ToString());
					}
				}
				else if (text == ResourceStrings.GetString(984648841))
				{
					NumericObject value = previous as NumericObject;
					if (value != null)
					{
						AssemblyMarker.blockHandler.Handle(value, reader, builder);
					}
					else
					{
						throw new InvalidOperationException(ResourceStrings.GetString(984649337) + previous?.ToString());
					}
				}
			}
			else
			{
				ComponentTypes component = current as ComponentTypes;
				if (component != null)
				{
					AssemblyMarker.componentHandler.Handle(component, reader, builder);
				}
			}

			// Set after every expression, keywords included, so two keywords in a row make the
			// second one's operand an Identifier2, which fails its check.
			previous = current;
		}

		return builder.Build();
	}

	public bool TryLoadEmbeddedDocument(string name, out Symbol desktopScript)
	{
		desktopScript = null;
		// Takes the first resource name that ends with a fixed prefix followed by name, compared
		// case-insensitively under invariant culture.
		string text = AssemblyInfoHelper.GetResourceNames(typeof(AssemblyMarker).Assembly).FirstOrDefault((string j) => j.EndsWith(ResourceStrings.GetString(984648757) + name, StringComparison.InvariantCultureIgnoreCase));
		if (text == null)
		{
			return false;
		}

		Stream stream = typeof(AssemblyMarker).Assembly.GetManifestResourceStream(text);
		byte[] array;
		// The null check can sit inside the using block because using skips Dispose when the
		// resource is null.
		using (stream)
		{
			if (stream == null)
			{
				return false;
			}

			using (MemoryStream memoryStream = new MemoryStream())
			{
				stream.CopyTo(memoryStream);
				array = memoryStream.ToArray();
			}
		}

		// Only a missing resource returns false; exceptions from parsing the embedded bytes reach
		// the caller.
		desktopScript = this.ParseTokens(new ByteSequenceReader(array));
		return true;
	}
}
