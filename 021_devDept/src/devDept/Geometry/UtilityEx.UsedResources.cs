using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Geometry
{
	public partial class UtilityEx
	{
		/// <summary>
		/// Gets a duplicate of specified entities, layers and blocks. Note: attached blocks won't be copied.
		/// </summary>
		/// <param name="sourceEntities">Entities to be duplicated.</param>
		/// <param name="sourceLayers">Layers to be duplicated.</param>
		/// <param name="sourceBlocks">Blocks to be duplicated.</param>
		/// <param name="sourceMaterials">Materials to be duplicated.</param>
		/// <param name="sourceTextStyles">Text styles to be duplicated.</param>
		/// <param name="sourceLineTypes">Line types to be duplicated.</param>
		/// <param name="sourceHatchPatterns">Hatch patterns to be duplicated.</param>
		/// <param name="newLayers">Duplicated layers.</param>
		/// <param name="newBlocks">Duplicated blocks.</param>
		/// <param name="newMaterials">Duplicated materials.</param>
		/// <param name="newTextStyles">Duplicated text styles.</param>
		/// <param name="newLineTypes">Duplicated line types.</param>
		/// <param name="newHatchPatterns">Duplicated hatch patterns.</param>
		/// <param name="referencedBlocksOnly">If set to <see langword="true"/>, the source collections are scanned keeping the referenced items in their original order; otherwise the referenced items are looked up by name.</param>
		/// <param name="disposeUnreferenced">Indicates whether to dispose the source items that aren't referenced by the specified entities.</param>
		internal static void CopyUsedResources(IList<Entity> sourceEntities, LayerKeyedCollection sourceLayers, BlockKeyedCollection sourceBlocks, MaterialKeyedCollection sourceMaterials, TextStyleKeyedCollection sourceTextStyles, LineTypeKeyedCollection sourceLineTypes, HatchPatternKeyedCollection sourceHatchPatterns, out LayerKeyedCollection newLayers, out BlockKeyedCollection newBlocks, out MaterialKeyedCollection newMaterials, out TextStyleKeyedCollection newTextStyles, out LineTypeKeyedCollection newLineTypes, out HatchPatternKeyedCollection newHatchPatterns, bool referencedBlocksOnly, bool disposeUnreferenced)
		{
			HashSet<string> entityLayerNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> referencedBlockNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> entityMaterialNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> entityTextStyleNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> entityLineTypeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> entityHatchPatternNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			newLayers = new LayerKeyedCollection();
			newBlocks = new BlockKeyedCollection();
			newMaterials = new MaterialKeyedCollection();
			newTextStyles = new TextStyleKeyedCollection();
			newLineTypes = new LineTypeKeyedCollection();
			newHatchPatterns = new HatchPatternKeyedCollection();

			// setting root block name if defined
			if (sourceBlocks.HasRootBlockName())
			{
				// The root block is always kept, even when no entity refers to it.
				referencedBlockNames.Add(sourceBlocks.RootBlockName);
				newBlocks.SetRootBlockName(sourceBlocks.RootBlockName);
			}

			// Layer components are added only at the top call; nested calls pass false so the
			// layer pass runs once after every name is gathered.
			CollectUsedNames(sourceEntities, sourceLayers, sourceBlocks, entityLayerNames, referencedBlockNames, entityMaterialNames, entityTextStyleNames, entityLineTypeNames, entityHatchPatternNames, true);

			// Duplicate only the components referenced by the source entities
			CopyUsedItems(sourceLayers, newLayers, entityLayerNames, referencedBlocksOnly, disposeUnreferenced);
			// Blocks are copied with the names collected from nested blocks as well, so inner
			// blocks survive the copy.
			CopyUsedItems(sourceBlocks, newBlocks, referencedBlockNames, referencedBlocksOnly, disposeUnreferenced);
			CopyUsedItems(sourceMaterials, newMaterials, entityMaterialNames, referencedBlocksOnly, disposeUnreferenced);
			CopyUsedItems(sourceTextStyles, newTextStyles, entityTextStyleNames, referencedBlocksOnly, disposeUnreferenced);
			CopyUsedItems(sourceLineTypes, newLineTypes, entityLineTypeNames, referencedBlocksOnly, disposeUnreferenced);
			CopyUsedItems(sourceHatchPatterns, newHatchPatterns, entityHatchPatternNames, referencedBlocksOnly, disposeUnreferenced);
		}

		/// <summary>
		/// Inner routine called by <see cref="CopyUsedResources"/>.
		/// </summary>
		/// <param name="sourceEntities">Entities to be duplicated.</param>
		/// <param name="sourceLayers">Layers to be duplicated.</param>
		/// <param name="sourceBlocks">Blocks to be duplicated.</param>
		/// <param name="entityLayerNames">Set of referenced layer names.</param>
		/// <param name="referencedBlockNames">Set of referenced block names.</param>
		/// <param name="entityMaterialNames">Set of referenced material names.</param>
		/// <param name="entityTextStyleNames">Set of referenced text style names.</param>
		/// <param name="entityLineTypeNames">Set of referenced line type names.</param>
		/// <param name="entityHatchPatternNames">Set of referenced hatch pattern names.</param>
		/// <param name="addLayerComponents">Indicates whether to add the materials and line types of the referenced layers.</param>
		private static void CollectUsedNames(IList<Entity> sourceEntities, LayerKeyedCollection sourceLayers, BlockKeyedCollection sourceBlocks, HashSet<string> entityLayerNames, HashSet<string> referencedBlockNames, HashSet<string> entityMaterialNames, HashSet<string> entityTextStyleNames, HashSet<string> entityLineTypeNames, HashSet<string> entityHatchPatternNames, bool addLayerComponents)
		{
			foreach (Entity e in sourceEntities)
			{
				entityLayerNames.Add(e.LayerName);

				// The entity's own material counts only when its color comes from the entity;
				// otherwise the layer's material applies.
				if (e.ColorMethod == colorMethodType.byEntity)
					entityMaterialNames.Add(e.MaterialName);
				// Same rule for line type: only an entity-defined line type is recorded.
				if (e.LineTypeMethod == colorMethodType.byEntity)
					entityLineTypeNames.Add(e.LineTypeName);

				if (e is Hatch hatch)
				{
					entityHatchPatternNames.Add(hatch.PatternName);
				}
				else if (e is Text text)
				{
					entityTextStyleNames.Add(text.StyleName);
				}
				else if (e is Table table)
				{
					// Every cell may carry its own style, so all rows by all columns are scanned.
					for (int i = 0; i < table.RowsNum; ++i)
						for (int j = 0; j < table.ColumnsNum; ++j)
							entityTextStyleNames.Add(table.GetStyleName(i, j));
				}
				else if (e is BlockReference br)
				{
					// Handling block attributes
					if (br.Attributes != null)
					{
						foreach (KeyValuePair<string, AttributeReference> attributePair in br.Attributes)
						{
							entityTextStyleNames.Add(attributePair.Value.StyleName);
							// Attribute layers are recorded too, so their layers are copied along
							// with the reference.
							entityLayerNames.Add(attributePair.Value.LayerName);
						}
					}

					referencedBlockNames.Add(br.BlockName);

					// Unknown block names are skipped here rather than failing.
					if (sourceBlocks.TryGetValue(br.BlockName, out Block block))
						CollectUsedNames(block.Entities, sourceLayers, sourceBlocks, entityLayerNames, referencedBlockNames, entityMaterialNames, entityTextStyleNames, entityLineTypeNames, entityHatchPatternNames, false);
				}

				// An entity stored in EntityData is scanned like a child, so its layer, styles and
				// blocks are kept too.
				if (e.EntityData is Entity l)
					CollectUsedNames(new List<Entity>() { l }, sourceLayers, sourceBlocks, entityLayerNames, referencedBlockNames, entityMaterialNames, entityTextStyleNames, entityLineTypeNames, entityHatchPatternNames, false);
			}

			// Materials, Line Types belonging to the layers referenced by entities
			if (addLayerComponents && sourceLayers.Count > 0)
			{
				// This covers layers found in nested blocks and attributes as well, because it
				// runs after the whole walk; a name absent from sourceLayers makes the indexer
				// throw.
				foreach (string layerName in entityLayerNames)
				{
					Layer l = sourceLayers[layerName];
					entityMaterialNames.Add(l.MaterialName);
					entityLineTypeNames.Add(l.LineTypeName);
				}
			}
		}

		/// <summary>
		/// Inner routine for copying collection-type components.
		/// </summary>
		/// <typeparam name="T">Type of elements in the source collection.</typeparam>
		/// <param name="sourceCollection">Source collection.</param>
		/// <param name="newCollection">Duplicated collection.</param>
		/// <param name="referencedSet">Set of item names which should be duplicated</param>
		/// <param name="referencedOnly">If set to <see langword="true"/>, the source collection is scanned keeping the items specified in <c>referencedSet</c>; otherwise these items are looked up by name.</param>
		/// <param name="cloneReferenced">Indicates whether to dispose the items not specified in <c>referencedSet</c>.</param>
		private static void CopyUsedItems<T>(EyeshotKeyedCollection<T> sourceCollection, EyeshotKeyedCollection<T> newCollection, HashSet<string> referencedSet, bool referencedOnly, bool cloneReferenced) where T : IKeyedCollectionItem<T>
		{
			// Duplicate only the components referenced in the entity names list
			HashSet<string> entityNamesNotNull = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			// Null or empty names, e.g. from entities with no style set, are dropped so they are
			// never looked up.
			foreach (string item in referencedSet)
			{
				if (!string.IsNullOrEmpty(item))
				{
					entityNamesNotNull.Add(item);
				}
			}

			if (referencedOnly)
			{
				// Scanning the source keeps the original order of items in the copy.
				foreach (T item in sourceCollection)
				{
					if (entityNamesNotNull.Contains(item.GetKey()))
						newCollection.Add(item);
					else
					{
						// Unreferenced items are disposed only when cloneReferenced is true;
						// referenced ones are shared, not cloned.
						if (cloneReferenced && item is System.IDisposable sourceDisposable)
							sourceDisposable.Dispose();
					}
				}
			}
			else
			{
				// Lookup by name puts items in set order, and a referenced name missing from the
				// source makes the indexer throw.
				foreach (string entityName in entityNamesNotNull)
				{
					newCollection.Add(sourceCollection[entityName]);
				}

				// Free the unreferenced components
				if (cloneReferenced)
					foreach (System.IDisposable unReferencedComponent in sourceCollection.Except(newCollection).Where(c => c is System.IDisposable).Cast<System.IDisposable>().ToList())
					{
						unReferencedComponent.Dispose();
					}
			}
		}

	}
}
