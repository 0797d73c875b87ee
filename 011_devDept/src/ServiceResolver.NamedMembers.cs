/*
 * Maps a name string and a field string, each compared with values looked up through
 * StringResources, to one member of a known owner type. CreateInstances allocates a new array of
 * the requested length on that member, fills every slot through Fill with a fresh
 * default-constructed object, and returns that same array. ResolveValue only reads an existing
 * member and allocates nothing. In both, a recognised name with the wrong field or owner type
 * gives null, while a null or unrecognised name throws ArgumentException, so callers can tell a
 * known but inapplicable request from an unknown one.
 */
using System;

internal sealed partial class ServiceResolver
{
	/// <summary>
	/// Branches are tested from top to bottom and the first matching name wins. The array assigned
	/// to the owner and the array returned are the same reference, so later writes through either
	/// are visible in both. Returning the typed array as object[] relies on array covariance, which
	/// the language allows only for reference-type elements.
	/// </summary>
	public static object[] CreateInstances(string name, string field, int count, object owner)
	{
		if (name != null)
		{
			if (name == StringResources.GetString(922943451))
			{
				if (field == StringResources.GetString(922943073) && owner is ProfileSet profileSet)
				{
					// A count of zero gives an empty array and Fill does nothing. A negative count
					// makes the allocation throw OverflowException before the owner's member is
					// assigned.
					profileSet.Items = new SectionProfile[count];
					Fill(profileSet.Items, () => new SectionProfile());
					return profileSet.Items;
				}
				// The name matched but the field or owner did not, so the result is null rather
				// than an exception, and the owner is left unchanged.
				return null;
			}
			if (name == StringResources.GetString(922943429))
			{
				if (field == StringResources.GetString(922943061) && owner is Sprite sprite)
				{
					sprite.Frames2 = new Bundle[count];
					Fill(sprite.Frames2, () => new Bundle());
					return sprite.Frames2;
				}
				return null;
			}
			if (name == StringResources.GetString(922943410))
			{
				// The same field resource is accepted here as for ProfileSet and EntityRecord;
				// only the name decides which owner type is expected.
				if (field == StringResources.GetString(922943073) && owner is Bundle bundle)
				{
					bundle.Segments = new Segment[count];
					Fill(bundle.Segments, () => new Segment());
					return bundle.Segments;
				}
				return null;
			}
			if (name == StringResources.GetString(922943342))
			{
				if (field == StringResources.GetString(922943049) && owner is SymbolEntry symbolEntry)
				{
					symbolEntry.Items = new ParseState[count];
					Fill(symbolEntry.Items, () => new ParseState());
					return symbolEntry.Items;
				}
				return null;
			}
			if (name == StringResources.GetString(922943261))
			{
				if (field == StringResources.GetString(922943033) && owner is ParseState parseState)
				{
					parseState.Sections = new ScriptToken[count];
					Fill(parseState.Sections, () => new ScriptToken());
					return parseState.Sections;
				}
				return null;
			}
			if (name == StringResources.GetString(922943393))
			{
				if (field == StringResources.GetString(922943019) && owner is WaveData waveData)
				{
					waveData.Clips = new AudioClip[count];
					Fill(waveData.Clips, () => new AudioClip());
					return waveData.Clips;
				}
				return null;
			}
			// Two different names lead into this SceneNode2 branch. The second of them is also
			// recognised by ResolveValue, where it reads the Solver of a SceneChild instead.
			if (name == StringResources.GetString(922943237) || name == StringResources.GetString(922943315))
			{
				if (field == StringResources.GetString(923223394) && owner is SceneNode2 sceneNode)
				{
					sceneNode.Children = new SceneChild[count];
					Fill(sceneNode.Children, () => new SceneChild());
					return sceneNode.Children;
				}
				return null;
			}
			if (name == StringResources.GetString(922943376))
			{
				if (field == StringResources.GetString(922943006) && owner is SceneChild sceneChild)
				{
					// This writes through the owner's Solver, so Solver must already be non-null
					// or the line throws NullReferenceException. The Solver object itself is not
					// replaced, only its Contexts member.
					sceneChild.Solver.Contexts = new SolverContext[count];
					Fill(sceneChild.Solver.Contexts, () => new SolverContext());
					return sceneChild.Solver.Contexts;
				}
				return null;
			}
			if (name == StringResources.GetString(922943288))
			{
				if (field == StringResources.GetString(922942982) && owner is FontFile2 fontFile)
				{
					fontFile.Samples = new SampleData[count];
					Fill(fontFile.Samples, () => new SampleData());
					return fontFile.Samples;
				}
				return null;
			}
			if (name == StringResources.GetString(922943359))
			{
				if (field == StringResources.GetString(922942967) && owner is HatchDocument layerDocument)
				{
					layerDocument.Layers = new HatchData[count];
					Fill(layerDocument.Layers, () => new HatchData());
					return layerDocument.Layers;
				}
				return null;
			}
			// This branch and the next both expect a HatchData owner but fill different members,
			// chosen by distinct name and field pairs.
			if (name == StringResources.GetString(922943213))
			{
				if (field == StringResources.GetString(922942955) && owner is HatchData nodeHatch)
				{
					nodeHatch.nodes = new GlyphRecord[count];
					Fill(nodeHatch.nodes, () => new GlyphRecord());
					return nodeHatch.nodes;
				}
				return null;
			}
			if (name == StringResources.GetString(922943173))
			{
				if (field == StringResources.GetString(922942944) && owner is HatchData stepHatch)
				{
					stepHatch.hatches = new StepContext[count];
					Fill(stepHatch.hatches, () => new StepContext());
					return stepHatch.hatches;
				}
				return null;
			}
			if (name == StringResources.GetString(922943193))
			{
				if (field == StringResources.GetString(922942923) && owner is HatchDocument markerDocument)
				{
					markerDocument.Markers = new ElementRecord2[count];
					Fill(markerDocument.Markers, () => new ElementRecord2());
					return markerDocument.Markers;
				}
				return null;
			}
			if (name == StringResources.GetString(922943148))
			{
				if (field == StringResources.GetString(922942908) && owner is Curve2 curve)
				{
					curve.Stops = new Interval2[count];
					Fill(curve.Stops, () => new Interval2());
					return curve.Stops;
				}
				return null;
			}
			if (name == StringResources.GetString(922943125))
			{
				if (field == StringResources.GetString(922942895) && owner is MeshData meshData)
				{
					meshData.Bones = new AqxElement[count];
					Fill(meshData.Bones, () => new AqxElement());
					return meshData.Bones;
				}
				return null;
			}
			if (name == StringResources.GetString(922943109))
			{
				if (field == StringResources.GetString(922942883) && owner is MeshRecord meshRecord)
				{
					meshRecord.Vertices = new EntityRecord[count];
					Fill(meshRecord.Vertices, () => new EntityRecord());
					return meshRecord.Vertices;
				}
				return null;
			}
			if (name == StringResources.GetString(922943091))
			{
				if (field == StringResources.GetString(922943073) && owner is EntityRecord entityRecord)
				{
					entityRecord.Items = new ModelBlock[count];
					Fill(entityRecord.Items, () => new ModelBlock());
					return entityRecord.Items;
				}
				return null;
			}
		}
		// Reached for a null name and for any name that matches no branch. The second argument
		// becomes the exception's parameter name.
		throw new ArgumentException(StringResources.GetString(922927108), StringResources.GetString(922942869));
	}

	/// <summary>
	/// Returns the member's current value without creating anything. A member that is itself null
	/// comes back as null, which the caller cannot distinguish from a field or owner mismatch.
	/// </summary>
	public static object ResolveValue(string name, string field, object owner)
	{
		if (name != null)
		{
			if (name == StringResources.GetString(922890497))
			{
				if (field == StringResources.GetString(922942793) && owner is ConfigBlock configBlock)
				{
					return configBlock.Extents;
				}
				return null;
			}
			if (name == StringResources.GetString(922942858))
			{
				if (field == StringResources.GetString(922942774) && owner is SceneChild stateChild)
				{
					// Like the Contexts write in CreateInstances, this needs a non-null Solver on
					// the SceneChild.
					return stateChild.Solver.State;
				}
				return null;
			}
			if (name == StringResources.GetString(923260624))
			{
				// In this branch the owner type is checked before the field, unlike most other
				// branches. A wrong owner and an unknown field both end in null, and the nine
				// field strings are compared in order.
				if (!(owner is ShaderParams shaderParams))
				{
					return null;
				}
				if (field == StringResources.GetString(922942753))
				{
					return shaderParams.AmbientLight;
				}
				if (field == StringResources.GetString(922942733))
				{
					return shaderParams.DiffuseLight;
				}
				if (field == StringResources.GetString(922942713))
				{
					return shaderParams.FogRange;
				}
				if (field == StringResources.GetString(922942696))
				{
					return shaderParams.SpecularLight;
				}
				if (field == StringResources.GetString(922942675))
				{
					return shaderParams.EmissiveLight;
				}
				if (field == StringResources.GetString(922942657))
				{
					return shaderParams.LightDirection;
				}
				if (field == StringResources.GetString(922942637))
				{
					return shaderParams.ShadowColor;
				}
				if (field == StringResources.GetString(922942620))
				{
					return shaderParams.FogColor;
				}
				if (field == StringResources.GetString(922942606))
				{
					return shaderParams.FogDensity;
				}
				return null;
			}
			if (name == StringResources.GetString(922934229))
			{
				if (!(owner is SymbolEntry symbolEntry))
				{
					return null;
				}
				if (field == StringResources.GetString(922942586))
				{
					return symbolEntry.Start;
				}
				if (field == StringResources.GetString(922942576))
				{
					return symbolEntry.End;
				}
				return null;
			}
			if (name == StringResources.GetString(922935290))
			{
				if (field == StringResources.GetString(922942550) && owner is ConfigBlock3 optionsBlock)
				{
					return optionsBlock.Options;
				}
				return null;
			}
			if (name == StringResources.GetString(922942815))
			{
				if (field == StringResources.GetString(922942526) && owner is PrimarySource primarySource)
				{
					return primarySource.Primary;
				}
				return null;
			}
			if (name == StringResources.GetString(922943315))
			{
				if (field == StringResources.GetString(922942566) && owner is SceneChild solverChild)
				{
					return solverChild.Solver;
				}
				return null;
			}
			if (name == StringResources.GetString(922942842))
			{
				if (field == StringResources.GetString(922942540) && owner is MeshRecord meshRecord)
				{
					return meshRecord.Transform;
				}
				return null;
			}
		}
		// As in CreateInstances, only a null or unknown name throws; a different resource supplies
		// the parameter name.
		throw new ArgumentException(StringResources.GetString(922927108), StringResources.GetString(922942516));
	}

	/// <summary>
	/// create is invoked once per slot, so every element is a separate instance rather than one
	/// shared object, and any existing entries are overwritten. Example: a length-3 array gets
	/// three calls and three distinct objects.
	/// </summary>
	private static void Fill<T>(T[] items, Func<T> create)
	{
		for (int i = 0; i < items.Length; i++)
		{
			items[i] = create();
		}
	}
}
