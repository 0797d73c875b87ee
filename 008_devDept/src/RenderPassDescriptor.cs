/*
 * Holds the inputs of a render pass as read-only lists plus a kind, font catalog and clip state.
 * The constructor requires those three to be non-null but stores the lists as given.
 * EnumerateItems lazily turns each binding into an item: a bundle is converted through
 * OperationFactory.jll using those three shared values, and a texture is returned directly.
 */
using System;
using System.Collections.Generic;

sealed class RenderPassDescriptor
{
	readonly IReadOnlyList<ResolverRegistry<ContextBundle, TextureData>> bindings;

	readonly IReadOnlyList<RenderedElement> parameters;

	readonly ComponentKind kind;
	readonly IFontCatalog fontCatalog;
	readonly ClipState clipState;

	readonly IReadOnlyList<ExportBase> layers;
	readonly IReadOnlyList<ShapeElement> passes;
	readonly IReadOnlyList<EntryGroup> targets;

	internal RenderPassDescriptor(IReadOnlyList<ExportBase> layers, IReadOnlyList<ShapeElement> passes, IReadOnlyList<EntryGroup> targets, IReadOnlyList<ResolverRegistry<ContextBundle, TextureData>> bindings, IReadOnlyList<RenderedElement> parameters, ComponentKind kind, IFontCatalog fontCatalog, ClipState clipState)
	{
		this.layers = layers;
		this.passes = passes;
		this.targets = targets;

		this.bindings = bindings;
		this.parameters = parameters;
		this.kind = kind ?? throw new ArgumentNullException(ResourceStrings.GetString(984730016));
		this.fontCatalog = fontCatalog ?? throw new ArgumentNullException(ResourceStrings.GetString(984730197));
		this.clipState = clipState ?? throw new ArgumentNullException(ResourceStrings.GetString(984730190));
	}

	internal IReadOnlyList<ExportBase> GetLayers()
	{
		return layers;
	}

	public IReadOnlyList<ShapeElement> GetPasses()
	{
		return passes;
	}

	public IReadOnlyList<EntryGroup> GetTargets()
	{
		return targets;
	}

	public int GetBindingCount()
	{
		return bindings.Count;
	}

	public IEnumerable<PdfImage> EnumerateItems()
	{
		foreach (ResolverRegistry<ContextBundle, TextureData> item in bindings)
		{
			// Bindings that yield neither a bundle nor a texture are skipped, so the items can be
			// fewer than GetBindingCount. Each enumeration converts bundles afresh.
			if (item.__n17f8cf50b248743dac111e29(out ContextBundle bundle))
			{
				yield return OperationFactory.jll(bundle, kind, fontCatalog, clipState);
			}
			else if (item.__n821b4b522c77e884ca60782d(out TextureData texture))
			{
				yield return texture;
			}
		}
	}

	public IReadOnlyList<RenderedElement> GetParameters()
	{
		return parameters;
	}
}
