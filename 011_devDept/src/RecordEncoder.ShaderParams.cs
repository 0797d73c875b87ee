internal sealed partial class RecordEncoder {
	/// <summary>
	/// Builds the picture header section from model.Entries.Value.Table.Header. buf starts as a
	/// copy of context. fileBuf starts as context itself, and BeginSection may replace it through
	/// its ref parameter. Scalar fields then go through context, object references through buf, and
	/// handle and name references through fileBuf. The order of the calls below is the section's
	/// field order, so inserting or moving a call changes the layout.
	/// </summary>
	public static int WritePictureParams(string file, ObjectRecord model, WriteContext context, FontFile assembly, ObjectType type) {
		WriteContext buf = new WriteContext(context);
		WriteContext fileBuf = context;
		ServiceResolver.BeginSection(context, model, file, type, buf, ref fileBuf);
		HeaderRecord memento = model.Entries.Value.Table.Header;
		// On Release2010 or later, Left is handled under code 179 and then range-checked. On older
		// formats it is handled under code 0, and only when FeatureFlags.Extended is set;
		// otherwise it is skipped.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
			// ForceLatest sets Left to 2 before it is handled, which also makes the Kind field
			// further down (gated on Left >= 2) take part.
			if (FeatureFlags.ForceLatest()) {
				memento.Left = 2;
			}

			ServiceResolver.ReadUShortField(context, ref memento.Left, 179);
			// A version value over 10 is cleared and 64 is returned before any further header
			// field is written, so the section is never ended or finished on this path.
			if (FeatureFlags.ExceedsLimit(memento.Left, 10) != 0) {
				memento.Left = 0;
				return 64;
			}
		} else if (FeatureFlags.Extended) {
			ServiceResolver.ReadUShortField(context, ref memento.Left, 0);
		}

		ServiceResolver.ReadUShortField(context, ref memento.Top, 170);
		ServiceResolver.ReadUShortField(context, ref memento.Right, 171);
		ServiceResolver.ReadUShortField(context, ref memento.Bottom, 172);
		ServiceResolver.ReadUIntValue(context, ref memento.Flags, 90);
		ServiceResolver.ReadRangedDouble(ref memento.Radius, 40, context);
		ServiceResolver.ReadRangedDouble(ref memento.Spacing, 41, context);
		ServiceResolver.ReadUShortField(context, ref memento.Level, 173);
		ServiceResolver.ReadHandleRef(context, fileBuf, memento.Primary, 0);
		ServiceResolver.ReadObjectRef(buf, 5, assembly, model, ref memento.Head, 0);
		ServiceResolver.ReadIntCast(ref memento.Count, 92, context);
		ServiceResolver.ReadCharCode(context, ref memento.Prefix, 290);
		ServiceResolver.ReadRangedDouble(ref memento.Ratio, 42, context);
		ServiceResolver.ReadCharCode(context, ref memento.Suffix, 291);
		ServiceResolver.ReadRangedDouble(ref memento.Opacity, 43, context);
		ServiceResolver.ReadReference(context, ref memento.Style, model, fileBuf, 3);
		ServiceResolver.ReadObjectRef(buf, 5, assembly, model, ref memento.Tail, 0);
		ServiceResolver.ReadRangedDouble(ref memento.Angle, 44, context);
		ServiceResolver.ReadReference(context, ref memento.Caption, model, fileBuf, 0);
		ServiceResolver.ReadObjectRef(buf, 5, assembly, model, ref memento.Anchor, 0);
		ServiceResolver.ReadUShortField(context, ref memento.Columns, 174);
		ServiceResolver.ReadUShortField(context, ref memento.Rows, 178);
		ServiceResolver.ReadUShortField(context, ref memento.Padding, 175);
		ServiceResolver.ReadUShortField(context, ref memento.Margin, 176);
		ServiceResolver.ReadHandleRef(context, fileBuf, memento.Secondary, 0);
		ServiceResolver.ReadRangedDouble(ref memento.Threshold, 45, context);
		ServiceResolver.ReadCharCode(context, ref memento.Enabled, 292);
		// Left gates Kind. For example, Left 2 includes Kind under code 297, while Left 0 or 1
		// skips it. On Release2010 or later, Left is at most 10 here, because larger values
		// returned early.
		if (memento.Left >= 2) {
			ServiceResolver.ReadCharCode(context, ref memento.Kind, 297);
		}

		ServiceResolver.ReadRangedDouble(ref memento.Scale, 46, context);
		ServiceResolver.ReadObjectRef(buf, 5, assembly, model, ref memento.Body, 0);
		ServiceResolver.ReadHandleRef(context, fileBuf, memento.Tertiary, 0);
		// Position is handled by one checked 3D point call under code 0 when Extended is set.
		// Otherwise X, Y and Z go separately under codes 45, 49 and 140.
		if (FeatureFlags.Extended) {
			ServiceResolver.ReadPoint3DChecked(ref memento.Position, 0, context);
		}
		else {
			ServiceResolver.ReadRangedDouble(ref memento.Position.X, 45, context);
			ServiceResolver.ReadRangedDouble(ref memento.Position.Y, 49, context);
			ServiceResolver.ReadRangedDouble(ref memento.Position.Z, 140, context);
		}

		ServiceResolver.ReadCharCode(context, ref memento.Symbol, 293);
		ServiceResolver.ReadRangedDouble(ref memento.Density, 141, context);
		ServiceResolver.ReadCharCode(context, ref memento.Separator, 294);
		ServiceResolver.ReadUShortField(context, ref memento.Shade, 177);
		ServiceResolver.ReadRangedDouble(ref memento.Weight, 142, context);
		ServiceResolver.ReadCharCode(context, ref memento.Initial, 295);
		ServiceResolver.ReadCharCode(context, ref memento.Terminal, 296);
		ServiceResolver.ReadRangedDouble(ref memento.Tolerance, 143, context);
		// The three Release2010 step fields are handled in code order 271, 273, 272, not in
		// ascending order.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
			ServiceResolver.ReadUShortField(context, ref memento.Steps, 271);
			ServiceResolver.ReadUShortField(context, ref memento.Repeat, 273);
			ServiceResolver.ReadUShortField(context, ref memento.Phase, 272);
		}

		if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context)) {
			ServiceResolver.ReadCharCode(context, ref memento.Tag, 298);
		}

		// EndSection comes before FinishSection, and the result of FinishSection is this method's
		// return value.
		ServiceResolver.EndSection(context, model);
		return ServiceResolver.FinishSection(context, buf, context, model, 0);
	}

	/// <summary>
	/// ProceduralType picks the layout: 0 and 1 each write a Color1 and Color2 pair under different
	/// codes, 2 writes a mode-dependent tail, and any other value writes nothing after ProceduralType.
	/// </summary>
	public static void WriteSliceGroups(WriteContext buf, EnvelopeRecord ceHeader, ShaderParams p, int tableEntryVersion, WriteContext handleContext) {
		ServiceResolver.ReadUShortField(buf, ref ceHeader.ProceduralType, 277);
		if (ceHeader.ProceduralType == 0) {
			WriteScalingPair(buf, ref ceHeader.Color1, 278, 460, 95);
			WriteScalingPair(buf, ref ceHeader.Color2, 279, 461, 96);
		} else if (ceHeader.ProceduralType == 1) {
			WriteScalingPair(buf, ref ceHeader.Color1, 280, 465, 97);
			WriteScalingPair(buf, ref ceHeader.Color2, 281, 466, 98);
		} else if (ceHeader.ProceduralType == 2) {
			// For procedural type 2, Mode selects the tail. Modes 1 to 4 each handle one field and
			// return, mode 6 goes on to the link list after the switch, and any other mode ends
			// with only Mode handled.
			ServiceResolver.ReadUShortField(buf, ref p.Mode, 0);
			switch (p.Mode) {
			case 1:
				ServiceResolver.ReadCharCode(buf, ref p.ModeFlag, 291);
				return;
			case 2:
				ServiceResolver.ReadUShortField(buf, ref p.ModeCount, 271);
				return;
			case 3:
				ServiceResolver.ReadRangedDouble(ref p.ModeValue, 469, buf);
				return;
			case 4:
				ServiceResolver.ReadHandleRef(buf, handleContext, p.CameraOffset, 62);
				return;
			case 6:
				break;
			default:
				return;
			}

			// LinkCount sizes a new Links array, replacing any earlier one. Only the count and
			// LinksFlag go through buf; the loop just points each link's Target back at p. With
			// LinkCount 0 the array is empty and only LinksFlag follows.
			ServiceResolver.ReadUShortField(buf, ref p.LinkCount, 0);
			p.Links = new LinkRecord3[(int)p.LinkCount];
			for (int i = 0; i < p.LinkCount; i++) {
				p.Links[i].Target = p;
			}

			ServiceResolver.ReadCharCode(buf, ref p.LinksFlag, 292);
		}
	}

	/// <summary>
	/// Handles one marker as a code, a strength and, when the code is 1, an index. The caller
	/// supplies the numeric code for each of the three. For example, AmbientLight with code 0 uses
	/// codes 70 and 40 only, while code 1 adds index code 90.
	/// </summary>
	public static void WriteScalingPair(WriteContext buf, ref Marker2 arrowData, int edgeArrowFlagIndex, int defaultEdgeArrowFlag, int scaleIndex) {
		ServiceResolver.ReadCharValue(buf, ref arrowData.Code, edgeArrowFlagIndex);
		ServiceResolver.ReadRangedDouble(ref arrowData.Strength, defaultEdgeArrowFlag, buf);
		if (arrowData.Code == 1) {
			ServiceResolver.ReadUIntRaw(buf, ref arrowData.Index, scaleIndex);
		}
	}

	/// <summary>
	/// The three method fields take the caller's versionIndex, argsOffsetIndex and argsIndex codes.
	/// The 16-value matrix is then handled under a resource string name and nominateByArrowIndex.
	/// </summary>
	public static void WriteQuantMatrix(WriteContext buf, ref EnvelopeRecord ceHeader, ObjectRecord model, int versionIndex, int argsOffsetIndex, int argsIndex, int nominateByArrowIndex) {
		ServiceResolver.ReadCharValue(buf, ref ceHeader.ProjectionMethod, versionIndex);
		ServiceResolver.ReadCharValue(buf, ref ceHeader.TilingMethod, argsOffsetIndex);
		ServiceResolver.ReadCharValue(buf, ref ceHeader.AutoTransformMethod, argsIndex);
		// TransformMatrix is replaced by a fresh 16-element array before it is written, so any earlier
		// contents of TransformMatrix are not kept.
		ceHeader.TransformMatrix = new double[16];
		// The count 16 matches the length of the array allocated just above.
		ServiceResolver.ReadDoubleArray(buf, ref ceHeader.TransformMatrix, StringResources.GetString(922894092), 16, model, nominateByArrowIndex);
	}

	/// <summary>
	/// Handles one layer range: BlendFactor under alignmentFlag, then the three methods and matrix,
	/// then Source under endingArrowIndexFlag. For the FogRange call this gives codes 42, then 73,
	/// 74, 75 with matrix 43, then 72, and reference code 3 when Source is 1.
	/// </summary>
	public static void WriteLayerBlock(WriteContext buf, WriteContext handleBuf, ShaderParams p, ref EnvelopeRecord lDimHeader, ObjectRecord model, int alignmentFlag, int endingArrowIndexFlag, int alignedArrowIndexFlag, int versionIndex, int offsetIndex, int argsIndex, int alignmentArgundex) {
		ServiceResolver.ReadRangedDouble(ref lDimHeader.BlendFactor, alignmentFlag, buf);
		WriteQuantMatrix(buf, ref lDimHeader, model, versionIndex, offsetIndex, argsIndex, alignmentArgundex);
		ServiceResolver.ReadCharValue(buf, ref lDimHeader.Source, endingArrowIndexFlag);
		// Source 1 adds a reference and source 2 adds the slice groups; other source values end
		// the block after the source field.
		if (lDimHeader.Source == 1) {
			ServiceResolver.ReadReference(buf, ref lDimHeader.FileName, model, handleBuf, alignedArrowIndexFlag);
		} else if (lDimHeader.Source == 2) {
			// The slice groups receive handleBuf as their handle context, so a mode 4 camera
			// offset goes through the same buffer as the Source 1 reference.
			WriteSliceGroups(buf, lDimHeader, p, 0, handleBuf);
		}
	}

	/// <summary>
	/// Builds the shader section from model.Entries.Value.Table.Section62. checkSum starts as
	/// context, and BeginSection may replace it through its ref parameter; it is then the handle
	/// buffer for every reference and layer block. Each layer block gets its own set of numeric
	/// codes, and the sequence of calls fixes the field order.
	/// </summary>
	public static int WriteExtendedParams(string file, ObjectRecord model, WriteContext context, FontFile assembly, ObjectType type) {
		WriteContext buf = new WriteContext(context);
		WriteContext checkSum = context;
		ServiceResolver.BeginSection(context, model, file, type, buf, ref checkSum);
		ShaderParams ceHeader = model.Entries.Value.Table.Section62;
		// The vertex and pixel shader references use codes 1 and 2. The layer blocks later use
		// reference codes 3, 4, 6, 7, 8 and 9.
		ServiceResolver.ReadReference(context, ref ceHeader.VertexShader, model, checkSum, 1);
		ServiceResolver.ReadReference(context, ref ceHeader.PixelShader, model, checkSum, 2);
		WriteScalingPair(context, ref ceHeader.AmbientLight, 70, 40, 90);
		WriteScalingPair(context, ref ceHeader.DiffuseLight, 71, 41, 91);
		WriteLayerBlock(context, checkSum, ceHeader, ref ceHeader.FogRange, model, 42, 72, 3, 73, 74, 75, 43);
		if (FeatureFlags.IsCompatible()) {
			ServiceResolver.IsAtLeast(FormatVersion.Release2007, context);
		}

		WriteScalingPair(context, ref ceHeader.SpecularLight, 76, 45, 92);
		// When IsCompatible holds, FogDensity is handled here under code 40. It is handled again
		// after the shadow block under code 0 in every case.
		if (FeatureFlags.IsCompatible()) {
			ServiceResolver.ReadRangedDouble(ref ceHeader.FogDensity, 40, context);
		}

		WriteLayerBlock(context, checkSum, ceHeader, ref ceHeader.ShadowRange, model, 46, 77, 4, 78, 79, 170, 47);
		ServiceResolver.ReadRangedDouble(ref ceHeader.FogDensity, 0, context);
		WriteLayerBlock(context, checkSum, ceHeader, ref ceHeader.ReflectionRange, model, 48, 171, 6, 172, 173, 174, 49);
		ServiceResolver.ReadRangedDouble(ref ceHeader.ReflectionScale, 140, context);
		WriteLayerBlock(context, checkSum, ceHeader, ref ceHeader.RefractionRange, model, 141, 175, 7, 176, 177, 178, 142);
		WriteLayerBlock(context, checkSum, ceHeader, ref ceHeader.EmissionRange, model, 143, 179, 8, 270, 271, 272, 144);
		ServiceResolver.ReadRangedDouble(ref ceHeader.EmissionScale, 145, context);
		WriteLayerBlock(context, checkSum, ceHeader, ref ceHeader.OcclusionRange, model, 146, 273, 9, 274, 275, 276, 147);
		// Release2007 or later appends three blend doubles through ReadDoubleWrapper, followed by
		// the source, target and flag uint fields.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context)) {
			ServiceResolver.ReadDoubleWrapper(ref ceHeader.BlendFactor, 148, context);
			ServiceResolver.ReadDoubleWrapper(ref ceHeader.BlendBias, 149, context);
			ServiceResolver.ReadDoubleWrapper(ref ceHeader.BlendLimit, 468, context);
			ServiceResolver.ReadUIntValue(context, ref ceHeader.SourceLayerId, 93);
			ServiceResolver.ReadUIntValue(context, ref ceHeader.TargetLayerId, 94);
			ServiceResolver.ReadUIntValue(context, ref ceHeader.LayerFlags, 282);
		}

		ServiceResolver.EndSection(context, model);
		// This section ends with FinishTableSection, whereas the picture section ends with
		// FinishSection.
		return ServiceResolver.FinishTableSection(context, buf, context, model, 0);
	}
}
