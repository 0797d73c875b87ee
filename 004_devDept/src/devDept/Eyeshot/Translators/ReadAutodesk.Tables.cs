/*
 * Reads a Teigha drawing database's symbol tables and block definitions into this reader's Eyeshot
 * collections, and turns paper spaces into sheets. Line types are loaded first and handed to layer
 * loading, which keeps a layer's line type name only if that pattern was loaded. ReadBlocks walks
 * the block table: it reports the model space id, collects paper space ids into the caller's list,
 * and reads every other block through ReadBlockDefinition. ReadBlockDefinition either reads
 * entities into readEntityData.currentBlock or loads an external reference recursively through
 * LoadEntities. LoadLayouts consumes the collected paper space ids and places each layout's
 * entities on a sheet by its plot settings. AddEntityResources then copies the layers, line types,
 * text styles and blocks those entities use into the Drawings collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Text;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using Teigha.Core;

namespace devDept.Eyeshot.Translators
{
	public partial class ReadAutodesk : ReadFileAsyncWithDrawings
	{
		/// <summary>
		/// Builds a fresh collection from the line type table, skipping reserved names; each dash
		/// length is multiplied by ltscaleDb and stored as float, so a 0.5 dash with ltscaleDb 2
		/// becomes 1.0f. Only patterns accepted by LinePattern.CheckPattern are kept, the first
		/// record of a given name wins, and ltscaleMsg is passed unchanged to each LinePatternEx.
		/// </summary>
		private void LoadLineTypes(Teigha.TD.OdDbDatabase database, string ltscaleMsg, double ltscaleDb, out LineTypeKeyedCollection lineTypes)
		{
			lineTypes = new LineTypeKeyedCollection();

			using (Teigha.TD.OdDbLinetypeTable linetypes = (Teigha.TD.OdDbLinetypeTable)database.getLinetypeTableId().openObject(Teigha.TD.OpenMode.kForRead))
			{
				Teigha.TD.OdDbSymbolTableIterator iterator = linetypes.newIterator();
				iterator.start();

				while (!iterator.done())
				{
					using (Teigha.TD.OdDbLinetypeTableRecord rec = (Teigha.TD.OdDbLinetypeTableRecord)iterator.getRecord(Teigha.TD.OpenMode.kForRead))
					{
						if (!LineTypeKeyedCollection.IsReservedName(rec.getName()))
						{
							float[] segments = new float[rec.numDashes()];

							for (int i = 0; i < rec.numDashes(); i++)
								segments[i] = (float)(rec.dashLengthAt(i) * ltscaleDb);

							float solidLenght;
							if (LinePattern.CheckPattern(segments, false, out solidLenght))
								if (!lineTypes.Contains(rec.getName()))
									lineTypes.Add(new LinePatternEx(rec.getName(), segments, ltscaleMsg, rec.comments()));
						}
					}
					// Stepping sits outside the using block, so every record, including reserved
					// or rejected ones, reaches it and the loop always advances.
					iterator.step();
				}
			}
		}

		/// <summary>
		/// Adds layer table records to Layers, skipping hidden layers and, when LayersToLoad is
		/// set, any layer not listed there. A dependent layer is kept only when startsWithFilter is
		/// non-empty and the layer name starts with it; with an empty or null filter no dependent
		/// layer is loaded.
		/// </summary>
		private void LoadLayers(Teigha.TD.OdDbDatabase database, bool importDependentLayers, string startsWithFilter, string materialName, LineTypeKeyedCollection lineTypes)
		{
			using (Teigha.TD.OdDbLayerTable layers = (Teigha.TD.OdDbLayerTable)database.getLayerTableId().openObject(Teigha.TD.OpenMode.kForRead))
			{
				Teigha.TD.OdDbSymbolTableIterator iterator = layers.newIterator();

				for (iterator.start(); !iterator.done(); iterator.step())
				{
					using (Teigha.TD.OdDbLayerTableRecord rec = (Teigha.TD.OdDbLayerTableRecord)iterator.getRecord(Teigha.TD.OpenMode.kForRead))
					{
						if (!rec.isHidden())
						{
							if (LayersToLoad != null && !LayersToLoad.Contains(rec.getName()))
								continue;

							if (rec.isDependent())
							{
								if (string.IsNullOrEmpty(startsWithFilter) || !rec.getName().StartsWith(startsWithFilter))
									continue;
							}

							// The transparency's alpha becomes the alpha channel of the layer
							// colour, so a fully transparent layer yields alpha 0.
							Teigha.Core.OdCmTransparency t = rec.transparency();

							int alpha = t.alpha();
							Color c = Color.FromArgb(alpha, rec.color().red(), rec.color().green(), rec.color().blue());
							double width = WriteDatabase.ReadDatabaseLineWeight(rec.lineWeight());
							bool visible = false;
							// A layer counts as visible only when it is neither off nor frozen;
							// either flag alone hides it.
							if (!rec.isOff() && !rec.isFrozen())
								visible = true;

							string linetypeName = null;
							// The line type name is kept only if LoadLineTypes accepted that
							// pattern, so a layer never names a reserved or rejected pattern and
							// falls back to null instead.
							if (!rec.linetypeObjectId().isNull())
							{
								using (Teigha.TD.OdDbLinetypeTableRecord linePattern = (Teigha.TD.OdDbLinetypeTableRecord)rec.linetypeObjectId().openObject(Teigha.TD.OpenMode.kForRead))
									linetypeName = lineTypes.Contains(linePattern.getName()) ? linePattern.getName() : null;
							}

							bool locked = rec.isLocked();

							LayerEx layer = new LayerEx(rec.getName(), c, linetypeName, width, visible, locked);

							// The layer's material is always opened; its name is copied to
							// MaterialName only when it differs from the resolved string compared
							// here.
							Teigha.TD.OdDbMaterial material = (Teigha.TD.OdDbMaterial)(rec.materialId().safeOpenObject(Teigha.TD.OpenMode.kForRead));
							if (!material.name().Equals(StringResolver.GetString(-328815637)))
								layer.MaterialName = material.name();

							// The prefix text comes from the materialName argument, so layers from
							// an external reference get names distinct from the host's.
							if (importDependentLayers)
							{
								// Add the Xref prefix
								layer.AddXrefPrefix(materialName);
							}

							// Avoid duplicated layers
							if (Layers.IndexOf(layer) == -1)
								Layers.Add(layer);
						}
					}
				}
			}
		}

		/// <summary>
		/// For each collected paper space block record that owns a layout, builds a sheet from the
		/// layout's plot settings, reads the space's entities and moves them from paper coordinates
		/// onto the sheet. Each sheet goes into DrawingsSheets, and the same entity instances are
		/// stored in Layouts under the layout name.
		/// </summary>
		private void LoadLayouts(List<Teigha.TD.OdDbObjectId> layouts, ReadEntityData readEntityData, BackgroundWorker worker, DoWorkEventArgs e)
		{
			for (int i = 0; i < layouts.Count; i++)
			{
				using (Teigha.TD.OdDbBlockTableRecord blockLayoutRecord = (Teigha.TD.OdDbBlockTableRecord)layouts[i].openObject(Teigha.TD.OpenMode.kForRead))
				{
					if (!blockLayoutRecord.getLayoutId().isNull())
					{
						using (Teigha.TD.OdDbLayout blockLayout = (Teigha.TD.OdDbLayout)blockLayoutRecord.getLayoutId().openObject(Teigha.TD.OpenMode.kForRead))
						{
							string layoutName = blockLayout.getLayoutName();

							#region Create Sheet
							double paperWidth, paperHeight;
							blockLayout.getPlotPaperSize(out paperWidth, out paperHeight);

							double leftMargin = blockLayout.getLeftMargin();
							double bottomMargin = blockLayout.getBottomMargin();
							double plotOriginX, plotOriginY;
							blockLayout.getPlotOrigin(out plotOriginX, out plotOriginY);

							Teigha.Core.OdGePoint2d imageOrigin = blockLayout.getPaperImageOrigin();

							Teigha.TD.OdDbPlotSettings.PlotRotation plotRotation = blockLayout.plotRotation();
							// For a 90 or 270 degree plot rotation the paper size, margins and
							// plot origin swap their X and Y roles, so later offsets use the
							// rotated sheet's axes.
							if (plotRotation == Teigha.TD.OdDbPlotSettings.PlotRotation.k90degrees || plotRotation == Teigha.TD.OdDbPlotSettings.PlotRotation.k270degrees)
							{
								double temp = paperWidth; paperWidth = paperHeight; paperHeight = temp;
								temp = leftMargin; leftMargin = bottomMargin; bottomMargin = temp;
								temp = plotOriginX; plotOriginX = plotOriginY; plotOriginY = temp;
							}

							linearUnitsType linearUnits = blockLayout.plotPaperUnits() == Teigha.TD.OdDbPlotSettings.PlotPaperUnits.kInches ? linearUnitsType.Inches : linearUnitsType.Millimeters;
							if (linearUnits == linearUnitsType.Inches)
							{
								// The raw paper values are treated as millimetres; for an inch
								// layout every size, margin and origin, including the image
								// origin, is rescaled by the millimetres-to-inches factor so all
								// share the sheet's units.
								double linearUnitsFactor = Utility.GetLinearUnitsConversionFactor(linearUnitsType.Millimeters, linearUnits);
								paperWidth *= linearUnitsFactor;
								paperHeight *= linearUnitsFactor;
								leftMargin *= linearUnitsFactor;
								bottomMargin *= linearUnitsFactor;
								plotOriginX *= linearUnitsFactor;
								plotOriginY *= linearUnitsFactor;
								imageOrigin = imageOrigin * linearUnitsFactor;
							}

							double customScaleNumerator, customScaleDenominator;
							blockLayout.getCustomPrintScale(out customScaleNumerator, out customScaleDenominator);
							// The custom print scale becomes one factor, for example 1 over 50
							// gives 0.02. It is stored on readEntityData before ReadEntities runs,
							// so the entity readers can use it.
							double scaleFactor = customScaleNumerator / customScaleDenominator;
							readEntityData.layoutPlotScale = scaleFactor;

							// Sheet offset is the margins plus the plot origin plus the scaled
							// image origin; margins (10, 5), plot origin (0, 0), image origin
							// (100, 200) and scale 0.02 give (12, 9).
							Vector3D tVectorEyeshot = new Vector3D(leftMargin + plotOriginX, bottomMargin + plotOriginY, 0);
							Vector3D tVectorAutocad = new Vector3D(imageOrigin.x * scaleFactor, imageOrigin.y * scaleFactor);
							Vector3D tVector = tVectorEyeshot + tVectorAutocad;

							Sheet sheetN = new SheetEx(linearUnits, paperWidth, paperHeight, layoutName, plotRotation, blockLayout.getCanonicalMediaName());
							readEntityData.sheet = sheetN;

							readEntityData.overallVportId = blockLayout.overallVportId();

							// The minBound and maxBound fields are passed on, so bounds from
							// layout entities are accumulated together with those from any earlier
							// ReadEntities call.
							List<Entity> layoutEntities = new List<Entity>();
							ReadEntities(blockLayoutRecord, layoutEntities, minBound, maxBound, readEntityData, worker, e);
							foreach (Entity entity in layoutEntities)
							{
								AddEntityResources(entity, readEntityData);

								// Views are only shifted by the sheet offset and are not scaled.
								if (entity is View)
								{
									View vw = (View)entity;
									vw.X += tVector.X;
									vw.Y += tVector.Y;
								}
								else
								{
									Transformation translate = new Translation(tVector);
									Transformation scale = new Scaling(scaleFactor);
									// The product applies the scaling first and the translation
									// second, so entities shrink by the plot scale about the
									// origin before they move to the sheet offset.
									Transformation transform = translate * scale;

									entity.TransformBy(transform);

									Dimension dim = entity as Dimension;
									if (dim != null)
										dim.LinearScale /= scaleFactor;

									BlockReference blkRef = entity as BlockReference;
									if (blkRef != null)
										foreach (KeyValuePair<string, AttributeReference> entry in blkRef.Attributes)
										{
											// Each attribute's plane is rebuilt by applying the
											// same transform to its origin and axes.
											Plane plane = entry.Value.Plane;
											entry.Value.Plane = new Plane(transform * plane.Origin, transform * plane.AxisX, transform * plane.AxisY);
										}
								}
							}

							sheetN.Entities.AddRange(layoutEntities);
							DrawingsSheets.Add(sheetN);
							Layouts.Add(layoutName, layoutEntities.ToArray());
							#endregion
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies into the Drawings collections clones of the line type, text style and layer an
		/// entity uses, including the layer's own line type. Each is added only if its name is not
		/// there yet. Every referenced name must already be present in readEntityData's imported
		/// collections or in Layers, because they are looked up by name.
		/// </summary>
		private void AddEntityResources(Entity entity, ReadEntityData readEntityData)
		{
			#region Pick up used line types
			if (entity.LineTypeName != null && !DrawingsLineTypes.Contains(entity.LineTypeName))
				DrawingsLineTypes.Add((LinePattern)readEntityData.importedLinetypes[entity.LineTypeName].Clone());
			#endregion

			Text txt = entity as Text;
			if (txt != null && !string.IsNullOrEmpty(txt.StyleName) && !DrawingsTextStyles.Contains(txt.StyleName))
				DrawingsTextStyles.Add((TextStyle)readEntityData.importedTextStyles[txt.StyleName].Clone());

			#region Pick up used layers
			if (!DrawingsLayers.Contains(entity.LayerName))
			{
				Layer l = Layers[entity.LayerName];
				DrawingsLayers.Add((Layer)l.Clone());
				if (l.LineTypeName != null && !DrawingsLineTypes.Contains(l.LineTypeName))
					DrawingsLineTypes.Add((LinePattern)readEntityData.importedLinetypes[l.LineTypeName].Clone());
			}
			#endregion

			BlockReference blkRef = entity as BlockReference;
			if (blkRef != null)
			{
				foreach (AttributeReference attRef in blkRef.Attributes.Values)
				{
					// Pick up used line types

					if (attRef.LineTypeName != null && !DrawingsLineTypes.Contains(attRef.LineTypeName))
						DrawingsLineTypes.Add((LinePattern)readEntityData.importedLinetypes[attRef.LineTypeName].Clone());

					// Pick up used TextStyles 

					if (!string.IsNullOrEmpty(attRef.StyleName) && !DrawingsTextStyles.Contains(attRef.StyleName))
						DrawingsTextStyles.Add((TextStyle)readEntityData.importedTextStyles[attRef.StyleName].Clone());

					// Pick up used layers 

					if (!DrawingsLayers.Contains(attRef.LayerName))
						DrawingsLayers.Add((Layer)Layers[attRef.LayerName].Clone());

				}

				// Block references recurse through AddBlockResources into the block's own
				// entities, so resources used only inside nested blocks are collected too.
				AddBlockResources(blkRef, readEntityData);
			}
		}

		/// <summary>
		/// Blocks missing from importedBlocks, such as an external reference that was skipped or
		/// not loaded, contribute nothing. A block already in DrawingsBlocks is not added again,
		/// but its entities are still walked on every reference.
		/// </summary>
		private void AddBlockResources(BlockReference blockRef, ReadEntityData readEntityData)
		{
			if (readEntityData.importedBlocks.TryGetValue(blockRef.BlockName, out BlockEx relatedBlock))
			{
				if (!DrawingsBlocks.Contains(relatedBlock.Name))
					DrawingsBlocks.Add((Block)relatedBlock.Clone());

				foreach (Entity ent in relatedBlock.Entities)
					AddEntityResources(ent, readEntityData);
			}
		}

		/// <summary>
		/// Sets viewState from the active viewport record. The view direction is normalised into
		/// the view normal, and the arbitrary-axis frame of that normal gives the X and Y axes. The
		/// target is shifted by the viewport's centre point in that frame; for a normal along world
		/// Z the axes are world X and Y, so centre (3, 4) moves an origin target to (3, 4, 0).
		/// </summary>
		private void ReadActiveView(Teigha.TD.OdDbDatabase database)
		{
			using (Teigha.TD.OdDbViewportTableRecord viewRecord = (Teigha.TD.OdDbViewportTableRecord)((Teigha.TD.OdDbViewportTable)database.getViewportTableId().safeOpenObject()).getActiveViewportId().openObject(Teigha.TD.OpenMode.kForRead))
			{
				viewState.Normal = new Vector3D(VectorToCoordinates(viewRecord.viewDirection()));
				viewState.Normal.Normalize();

				Vector3D xAxis, yAxis;
				Transformation.AutocadOCS(viewState.Normal, out xAxis, out yAxis);

				viewState.Target = new Point3D(ToCoordinates3d(viewRecord.target())) + viewRecord.centerPoint().x * xAxis + viewRecord.centerPoint().y * yAxis;

				viewState.Tilt = new Vector3D(yAxis.ToArray());

				viewState.ProjectionMode = viewRecord.perspectiveEnabled() == false ? projectionType.Orthographic : projectionType.Perspective;

				viewState.PaperSize = new System.Drawing.SizeF((float)viewRecord.width(), (float)viewRecord.height());
			}
		}

		/// <summary>
		/// Creates a text style from the record's font description. The bold and italic flags are
		/// combined into a System.Drawing FontStyle and cast to Eyeshot's fontStyle, and the
		/// record's font file name is passed only when no typeface is set. The style is tagged with
		/// the given file name through SetXrefName.
		/// </summary>
		private TextStyleEx CreateTextStyle(Teigha.TD.OdDbTextStyleTableRecord styleRecord, string filename)
		{
			#region Font name
			FontStyle fontStyle = FontStyle.Regular;

			string typeFace = null;
			bool bold, italic;
			int charset, family;

			styleRecord.font(ref typeFace, out bold, out italic, out charset, out family);

			if (bold)
				fontStyle |= FontStyle.Bold;
			if (italic)
				fontStyle |= FontStyle.Italic;
			#endregion

			TextStyleEx tStyle = new TextStyleEx(styleRecord.getName(), typeFace, (devDept.Eyeshot.fontStyle)fontStyle, styleRecord.xScale(), String.IsNullOrEmpty(typeFace) ? styleRecord.fileName() : null);
			tStyle.SetXrefName(filename);
			return tStyle;
		}

		/// <summary>
		/// Walks the block table. The model space id goes to modelId, paper space ids are appended
		/// to layouts, and every other block is read through ReadBlockDefinition. Records are
		/// counted first only at top level (empty xrefPrefix) to drive progress. Under a prefix
		/// nBlocks stays zero, so the early break never fires and the loop runs until the iterator
		/// ends.
		/// </summary>
		private void ReadBlocks(Teigha.TD.OdDbDatabase database, Teigha.TD.OdDbBlockTable blockTable, ref Teigha.TD.OdDbObjectId modelId, List<Teigha.TD.OdDbObjectId> layouts, ReadEntityData readEntityData, Dictionary<string, string> blocksImportedInXRef, BackgroundWorker worker, DoWorkEventArgs e)
		{
			int i = 0;
			int nBlocks = 0;

			Teigha.TD.OdDbSymbolTableIterator iterator = blockTable.newIterator();
			if (String.IsNullOrEmpty(readEntityData.xrefPrefix))
			{
				iterator.start();
				while (!iterator.done())
				{
					nBlocks++;
					iterator.step();
				}
			}

			for (iterator.start(true); !iterator.done(); iterator.step())
			{
				using (Teigha.TD.OdDbBlockTableRecord blockTableRecord = (Teigha.TD.OdDbBlockTableRecord)iterator.getRecord(Teigha.TD.OpenMode.kForRead))
				{
					i++;
					string blockName = StripBlockMarker(blockTableRecord.getName());

					// Model space
					if (blockName.ToUpper() == StringResolver.GetString(-328815714))
					{
						modelId = blockTableRecord.objectId();
						continue;
					}

					// Paper spaces are collected as layouts
					if (blockName.ToUpper().StartsWith(StringResolver.GetString(-328815732)))
					{
						layouts.Add(blockTableRecord.objectId());
						continue;
					}

					// When the prefixed name is already imported for the first time, an unused
					// name is chosen and the prefix length is cut off its front; the mapping is
					// recorded in duplicatedBlockNamesConversionTable. A name that is already in
					// that table is skipped entirely, so it is read at most once more.
					string blockNameConverted = readEntityData.xrefPrefix + blockName;
					string blockNameImported = blockName;
					if (readEntityData.importedBlocks.Contains(blockNameConverted))
					{
						if (!readEntityData.duplicatedBlockNamesConversionTable.ContainsKey(blockNameConverted))
						{
							// Block name with prefix was already used and we didn't detect duplication previously.
							blockNameImported = UtilityEx.GetUnusedBlockName(blockNameConverted, readEntityData.importedBlocks, false).Substring(readEntityData.xrefPrefix.Length);
							readEntityData.duplicatedBlockNamesConversionTable.Add(blockNameConverted, blockNameImported);
						}
						else
						{
							continue;
						}
					}

					ReadBlockDefinition(database, blockTableRecord, blockNameImported, readEntityData, blocksImportedInXRef, worker, e);
					// A cancellation inside a nested external reference load sets aborted, so the
					// whole block walk stops at once; cancellation reported here sets it as well.
					if (aborted) return;
					if (!UpdateProgressAndCheckCancelled(i, nBlocks, ParsingBlocksText, worker, e, false)) { aborted = true; return; }
					if (i == nBlocks) break;
				}
			}
			UpdateProgressTo100(ParsingBlocksText, worker);
		}

		/// <summary>
		/// Removes exactly one leading character when the name starts with the resolved marker
		/// string; any other name is returned unchanged.
		/// </summary>
		internal static string StripBlockMarker(string name)
		{
			string res;
			if (name.StartsWith(StringResolver.GetString(-328815686)))
				res = name.Substring(1, name.Length - 1);
			else
				res = name;	

			return res;
		}
		
		/// <summary>
		/// Reads each entity of a block table record into entities and grows the min and max points
		/// with its geometric extents. Entities on layers outside LayersToLoad are skipped. An
		/// entity whose extents are an empty set or not applicable is skipped without being read,
		/// and any other extents failure throws OdError. Skipped entities leave the loop through
		/// continue before the progress update, so they do not advance i.
		/// </summary>
		private void ReadEntities(Teigha.TD.OdDbBlockTableRecord modelRecord, List<Entity> entities, Point3D min, Point3D max, ReadEntityData readEntityData, BackgroundWorker worker, DoWorkEventArgs e)
		{
			#region Import entities
			Teigha.TD.OdDbObjectIterator iterator = modelRecord.newIterator();
			int i = 0;
			int nModelSpaceElements = 0;
			if (String.IsNullOrEmpty(readEntityData.xrefPrefix))
			{
				iterator.start();
				while (!iterator.done())
				{
					nModelSpaceElements++;
					iterator.step();
				}
			}
			for (iterator.start(true); !iterator.done(); iterator.step())
			{
				using (Teigha.TD.OdDbEntity Entity = iterator.entity(Teigha.TD.OpenMode.kForRead))
				{
					if (LayersToLoad != null && !LayersToLoad.Contains(Entity.layer())) continue;

					// rays are infinite
					if (!(Entity is Teigha.TD.OdDbRay) && !(Entity is Teigha.TD.OdDbXline))
					{
						// Calculates bounding box
						Teigha.Core.OdGeExtents3d extents = new Teigha.Core.OdGeExtents3d();
						Teigha.Core.OdResult res = Entity.getGeomExtents(extents);

						if (res == Teigha.Core.OdResult.eOk)
						{
							Utility.UpdateMinMaxQuick(new Point3D(ToCoordinates3d(extents.minPoint())), min, max);
							Utility.UpdateMinMaxQuick(new Point3D(ToCoordinates3d(extents.maxPoint())), min, max);
						}
						else if (res == Teigha.Core.OdResult.eEmptySet || res == Teigha.Core.OdResult.eNotApplicable)
						{
							continue;
						}
						else throw new Teigha.Core.OdError(res);
					}

					IEnumerable<devDept.Eyeshot.Entities.Entity> entityReadToAdd = ReadEntity(Entity, readEntityData);
					if (entityReadToAdd != null) entities.AddRange(entityReadToAdd);
				}

				if (!UpdateProgressAndCheckCancelled(++i, nModelSpaceElements, ParsingEntitiesText, worker, e, false)) { aborted = true; return; }
			}

			UpdateProgressTo100(ParsingEntitiesText, worker);
			#endregion
		}

		/// <summary>
		/// ReadBlockDefinition tries these folders in list order when an external reference does
		/// not resolve at its stored path.
		/// </summary>
		public List<string> SearchFolders { get { return messages; } }

		/// <summary>
		/// Builds a block named with the xref prefix plus the imported name, carrying origin,
		/// description, units and the anonymous flag. It is marked as internal or as an external
		/// reference from the record's xref status. Internal blocks have their entities read in
		/// place. External references are reloaded, resolved through SearchFolders if needed, and
		/// loaded recursively, or recorded as missing. Only internal or resolved blocks with a
		/// non-empty, unused name reach importedBlocks.
		/// </summary>
		private void ReadBlockDefinition(Teigha.TD.OdDbDatabase xRefDatabase, Teigha.TD.OdDbBlockTableRecord blockTableRecord, string blockNameImported, ReadEntityData readEntityData, Dictionary<string, string> blocksImportedInXRef, BackgroundWorker worker, DoWorkEventArgs e)
		{
			double[] origin = new double[] { blockTableRecord.origin().x, blockTableRecord.origin().y, blockTableRecord.origin().z };
			string blockName = readEntityData.xrefPrefix + blockNameImported;
			BlockEx block = new BlockEx(blockName, new Point3D(origin));
			
			block.Description = blockTableRecord.comments();
			block.Units = WriteDatabase.ConvertAcadUnitType(blockTableRecord.blockInsertUnits());
			if (blockTableRecord.isAnonymous())
				block.BlockSource = autodeskSourceType.Anonymous;

			block._exportMode = blockTableRecord.xrefStatus() == Teigha.TD.XrefStatus.kXrfNotAnXref ? 
								WriteAutodesk.blockExportType.Internal : 
								WriteAutodesk.blockExportType.ExternalReference;

			if (block.ExportMode == WriteAutodesk.blockExportType.ExternalReference)
			{
				#region exportMode External Reference
				// An external reference is matched by file name without its folder, so a second
				// reference to a same-named file elsewhere, or any reference when
				// SkipExternalReferences is set, returns without adding a block.
				if (loadedFileNames.Contains(System.IO.Path.GetFileName(blockTableRecord.pathName())) || SkipExternalReferences)
					return;

				loadedFileNames.Add(System.IO.Path.GetFileName(blockTableRecord.pathName()));

				Teigha.TD.OdDbObjectIdArray blockIds = new Teigha.TD.OdDbObjectIdArray();
				blockIds.Add(blockTableRecord.objectId());

				// Unloading before loading forces the reference to be reloaded even if it was
				// loaded before.
				Teigha.TD.OdDbXRefMan.unload(blockIds);

				Teigha.TD.OdDbXRefMan.load(blockIds);

				if (blockTableRecord.xrefStatus() != Teigha.TD.XrefStatus.kXrfResolved && SearchFolders != null)
				{
					string filename = System.IO.Path.GetFileName(blockTableRecord.pathName());
					for (int i = 0; i < SearchFolders.Count; i++)
					{
						var folder = SearchFolders[i];

						// Each attempt replaces the stored path with the search folder plus the
						// file name; if no folder resolves, the record keeps the last path tried.
						blockTableRecord.setPathName(System.IO.Path.Combine(folder, filename));

						Teigha.TD.OdDbXRefMan.unload(blockIds);
						Teigha.TD.OdDbXRefMan.load(blockIds);

						if (blockTableRecord.xrefStatus() == Teigha.TD.XrefStatus.kXrfResolved)
							break;
					}
				}

				if (blockTableRecord.xrefStatus() == Teigha.TD.XrefStatus.kXrfResolved)
				{
					Teigha.TD.OdDbDatabase database = blockTableRecord.xrefDatabase(true);

					// BlockTable-TextStyleTable (used by text in block)- LineTypeTable (material name is prefixed to avoid duplicated names)
					BlockExKeyedCollection blocks;
					TextStyleKeyedCollection textStyles;
					LineTypeKeyedCollection lineTypes;

					// This name, the block name plus a resolved suffix, is the prefix LoadEntities
					// applies to the nested drawing's names.
					string materialName = blockName + StringResolver.GetString(-328815710);

					Point3D min, max;
					IEnumerable<Entity> entities = LoadEntities(materialName, readEntityData.duplicatedBlockNamesConversionTable, database, blocksImportedInXRef, out blocks, out textStyles, out lineTypes, out min, out max, worker, e);
					if (aborted) return;

					block.Entities.AddRange(entities);
					block._xRefPath = blockTableRecord.pathName();

					#region Set Info (Source, Name and IsPartOfXref) for blocks inside the xref
					// The block is tagged with the current xref prefix minus its last character,
					// so a block read inside a nested xref names its parent.
					if (!String.IsNullOrEmpty(readEntityData.xrefPrefix))
						block.SetXrefName(readEntityData.xrefPrefix.Substring(0, readEntityData.xrefPrefix.Length - 1));

					// Blocks from the loaded drawing join importedBlocks if absent. Blocks defined
					// in it are tagged with this block's name, and blocks from deeper references
					// get this prefix added in front of their existing xref name.
					foreach (BlockEx insideBlock in blocks)
					{
						// when nested xRef and overlaps with importedBlocks (with already changed name)
						if (!readEntityData.importedBlocks.Contains(insideBlock))
						{
							readEntityData.importedBlocks.Add(insideBlock);

							if (String.IsNullOrEmpty(insideBlock.XRefName))
								// These are the blocks defined inside this Xref
								insideBlock.SetXrefName(block.Name);
							else
								// These are the blocks imported in the sub Xref
								insideBlock.SetXrefName(materialName + insideBlock.XRefName);
						}
					}
					#endregion

					#region Set Info (Source, Name and IsPartOfXref) for Layers & TextStyles & LineTypes imported in this XRef
					CopyMissingItems<TextStyle>(textStyles, readEntityData.importedTextStyles);
					CopyMissingItems<LinePattern>(lineTypes, readEntityData.importedLinetypes);
					#endregion
				}
				else
				{
					// An unresolved reference is only recorded by name and path; it is not added
					// to importedBlocks below unless the record reports itself resolved.
					if (!blocksImportedInXRef.ContainsKey(block.Name))
						blocksImportedInXRef.Add(block.Name, blockTableRecord.pathName());
				}
				#endregion
			}
			else
			{
				#region exportMode other cases
				// The previous current block is saved and restored, because ReadBlockEntity
				// appends to readEntityData.currentBlock; a nested definition read during this
				// loop therefore cannot redirect this block's entities.
				BlockEx currentBlock = (BlockEx)readEntityData.currentBlock;
				readEntityData.currentBlock = block;

				Teigha.TD.OdDbObjectIterator iterator = blockTableRecord.newIterator();
				iterator.start();
				while (!iterator.done())
				{
					ReadBlockEntity(iterator.objectId(), readEntityData);
					iterator.step();
				}

				readEntityData.currentBlock = currentBlock;
				#endregion
			}

			block.IsResolved = blockTableRecord.isResolved();

			if (block.ExportMode == WriteAutodesk.blockExportType.Internal || block.IsResolved)
			{
				if (!String.IsNullOrEmpty(blockName) && !readEntityData.importedBlocks.Contains(blockName))
					readEntityData.importedBlocks.Add(block);
			}
		}
		
		/// <summary>
		/// Returns 0.5% of the diagonal of the entity's geometric extents, for example 0.025 for a
		/// 3 by 4 by 0 box with diagonal 5. The fixed 0.005 is used when the extents cannot be
		/// computed.
		/// </summary>
		private double GetEntityTolerance(Teigha.TD.OdDbEntity entity)
		{
			double size = 0.005;

			Teigha.Core.OdGeExtents3d extents = new Teigha.Core.OdGeExtents3d();
			if (entity.getGeomExtents(extents) == Teigha.Core.OdResult.eOk)
			{
				Point3D min = new Point3D(ToCoordinates3d(extents.minPoint()));
				Point3D max = new Point3D(ToCoordinates3d(extents.maxPoint()));
				Size3D ext = new Size3D(min, max);

				size = ext.Diagonal * 0.005;
			}

			return size;
		}

		/// <summary>
		/// Appends the entity's converted Eyeshot entities to readEntityData.currentBlock, which
		/// the caller must have set; a null result adds nothing.
		/// </summary>
		private void ReadBlockEntity(Teigha.TD.OdDbObjectId entityId, ReadEntityData readEntityData)
		{
			using (Teigha.TD.OdDbEntity entity = (Teigha.TD.OdDbEntity)entityId.openObject(Teigha.TD.OpenMode.kForRead))
			{
				IEnumerable<Entity> ents = ReadEntity(entity, readEntityData);
				if (ents != null) readEntityData.currentBlock.Entities.AddRange(ents);
			}
		}
	}
}
