internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Walks the document body in a fixed sequence: title and description, a counted list of
	/// headers, then a counted list of modules with their nested parameters, signatures, entities,
	/// items and segments, then the trailer bytes and the index ranges. Scalar and text fields go
	/// through context, references and trailer bytes through referenceContext, and textContext,
	/// state and fontFile are passed on to the calls that take them. Returns the last value from a
	/// parameter signature's ApplyFlags, or 0 if there were no parameter signatures; a value with
	/// the 8 bit set ends the walk immediately.
	/// </summary>
	public static int WriteBody(WriteContext context, WriteContext referenceContext, WriteContext textContext, EncodingState state, FontFile fontFile, RecordDocument document)
	{
		// Only the signature loop assigns result. A document with no parameter signatures at all
		// returns 0, and the results of the other ApplyFlags calls are discarded.
		int result = 0;
		ServiceResolver.ReadHeaderText(context, ref document.Envelope.Info.Title, state, textContext, 1);
		ServiceResolver.ReadHeaderText(context, ref document.Envelope.Info.Description, state, textContext, 300);
		// Start is read before any header, so the header array can be sized from it. Example:
		// Start = 2 gives a two-element Headers array holding two new HeaderRecord2 objects, and
		// the loop below then processes both in turn.
		ServiceResolver.ReadUIntValue(context, ref document.Envelope.Body.Start, 90);
		// With a count of 0, no array is created, Headers keeps whatever it held before, and the
		// loop below does not run. This count-then-allocate-then-fill pattern repeats for every
		// list in this method.
		if (document.Envelope.Body.Start > 0u)
		{
			document.Envelope.Body.Headers = new HeaderRecord2[document.Envelope.Body.Start];
			for (int i = 0; i < document.Envelope.Body.Start; i++)
			{
				document.Envelope.Body.Headers[i] = new HeaderRecord2();
			}
		}
		// Each header gets its title, size and attributes in that order, with an EndField call
		// after each and two after the attributes.
		for (int headerIndex = 0; headerIndex < document.Envelope.Body.Start; headerIndex++)
		{
			FeatureFlags.ReadText(context, ref document.Envelope.Body.Headers[headerIndex].Title, textContext, state, 300);
			FeatureFlags.EndField();
			FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Headers[headerIndex].Size, 91);
			FeatureFlags.EndField();
			WriteAttributes(document.Envelope.Body.Headers[headerIndex].Attributes, context, referenceContext, textContext, fontFile, state);
			FeatureFlags.EndField();
			FeatureFlags.EndField();
		}
		// End serves as the module count and follows the same count, allocate and fill sequence as
		// the headers.
		ServiceResolver.ReadUIntValue(context, ref document.Envelope.Body.End, 90);
		if (document.Envelope.Body.End > 0u)
		{
			document.Envelope.Body.Modules = new ModuleRecord[document.Envelope.Body.End];
			for (int i = 0; i < document.Envelope.Body.End; i++)
			{
				document.Envelope.Body.Modules[i] = new ModuleRecord();
			}
		}
		for (int moduleIndex = 0; moduleIndex < document.Envelope.Body.End; moduleIndex++)
		{
			// ParamCount sizes Ranges. Every ParamInfo is created before any of them is filled, so
			// no element is null inside the parameter loop.
			ServiceResolver.ReadUIntValue(context, ref document.Envelope.Body.Modules[moduleIndex].ParamCount, 90);
			if (document.Envelope.Body.Modules[moduleIndex].ParamCount > 0u)
			{
				document.Envelope.Body.Modules[moduleIndex].Ranges = new ParamInfo[document.Envelope.Body.Modules[moduleIndex].ParamCount];
				for (int i = 0; i < document.Envelope.Body.Modules[moduleIndex].ParamCount; i++)
				{
					document.Envelope.Body.Modules[moduleIndex].Ranges[i] = new ParamInfo();
				}
			}
			for (int paramIndex = 0; paramIndex < document.Envelope.Body.Modules[moduleIndex].ParamCount; paramIndex++)
			{
				FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Kind, 90);
				FeatureFlags.ReadText(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Name, textContext, state, 300);
				FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Offset, 91);
				// SignatureCount comes after Kind, Name and Offset and before the signatures
				// themselves. The array is allocated from it before the first label is handled.
				FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SignatureCount, 90);
				if (document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SignatureCount > 0u)
				{
					document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Signatures = new SignatureBlock[document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SignatureCount];
					for (int i = 0; i < document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SignatureCount; i++)
					{
						document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Signatures[i] = new SignatureBlock();
					}
				}
				for (int signatureIndex = 0; signatureIndex < document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SignatureCount; signatureIndex++)
				{
					FeatureFlags.ReadText(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Signatures[signatureIndex].Label, textContext, state, 300);
					result = ApplyFlags(context, referenceContext, textContext, state, fontFile, document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Signatures[signatureIndex].Instruction);
					// An ApplyFlags result with the 8 bit set stops the whole method at once. The
					// rest of this parameter, the remaining parameters and modules, the trailer
					// and the index are left untouched, and the caller receives that result.
					if ((result & 8) != 0)
					{
						return result;
					}
				}
				// HasDefault gates four fields: the default value reference and its low, high and
				// flags values. These are handled only when it is non-zero; otherwise none of them
				// is.
				FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].HasDefault, 92);
				if (document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].HasDefault != 0)
				{
					ServiceResolver.ReadReference(referenceContext, 5, fontFile, state, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].DefaultValue);
					FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].DefaultLow, 93);
					FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].DefaultHigh, 94);
					FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].DefaultFlags, 96);
				}
				// EntityCount is read before the two EndField calls and before the entity array is
				// allocated from it.
				FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].EntityCount, 95);
				FeatureFlags.EndField();
				FeatureFlags.EndField();
				if (document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].EntityCount > 0u)
				{
					document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities = new EntityRecord4[document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].EntityCount];
					for (int i = 0; i < document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].EntityCount; i++)
					{
						document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[i] = new EntityRecord4();
					}
				}
				for (int entityIndex = 0; entityIndex < document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].EntityCount; entityIndex++)
				{
					FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Id, 90);
					// The entity Id selects what follows. An Id of 1 takes an EndField and then an
					// ApplyFlags on Layer whose result is ignored. Ids 2 and 4 both take the same
					// Parent reference. Any other Id goes straight on to Flags.
					if (document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Id == 1)
					{
						FeatureFlags.EndField();
						ApplyFlags(context, referenceContext, textContext, state, fontFile, document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Layer);
					}
					else if (document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Id == 2)
					{
						ServiceResolver.ReadReference(referenceContext, 3, fontFile, state, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Parent);
					}
					else if (document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Id == 4)
					{
						ServiceResolver.ReadReference(referenceContext, 3, fontFile, state, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Parent);
					}
					// Flags is used as the item count here. A value of 3 creates three
					// ResultRecord objects, and each is then given a payload reference, a name and
					// a code, in that order.
					FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Flags, 91);
					if (document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Flags > 0u)
					{
						document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Items = new ResultRecord[document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Flags];
						for (int i = 0; i < document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Flags; i++)
						{
							document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Items[i] = new ResultRecord();
						}
					}
					for (int itemIndex = 0; itemIndex < document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Flags; itemIndex++)
					{
						ServiceResolver.ReadReference(referenceContext, 5, fontFile, state, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Items[itemIndex].Payload);
						FeatureFlags.ReadText(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Items[itemIndex].Name, textContext, state, 301);
						FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Items[itemIndex].Code, 92);
					}
					FeatureFlags.EndField();
					FeatureFlags.EndField();
					// Count is handled as a ushort field. Only a non-zero value leads to
					// WriteExtra on the entity's Extra; a zero skips it and goes directly to the
					// closing EndField.
					ServiceResolver.ReadUShortField(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Count, 170);
					if (document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Count != 0)
					{
						WriteExtra(context, referenceContext, textContext, fontFile, state, document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Entities[entityIndex].Extra);
					}
					FeatureFlags.EndField();
				}
				// Mode and HasSegments are read for every parameter, after all of its entities.
				// HasSegments then gates the whole segment block, including the flags, the two
				// doubles, the count and the data reference.
				FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Mode, 90);
				FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].HasSegments, 91);
				if (document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].HasSegments != 0)
				{
					FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SegmentFlags, 91);
					FeatureFlags.ReadDouble(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Scale, 40);
					FeatureFlags.ReadDouble(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Bias, 41);
					// SegmentCount is read before the SegmentData reference, but the segment array
					// is allocated only after that reference has been handled.
					FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SegmentCount, 94);
					ServiceResolver.ReadReference(referenceContext, 4, fontFile, state, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SegmentData);
					if (document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SegmentCount > 0u)
					{
						document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Segments = new SegmentRecord2[document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SegmentCount];
						for (int i = 0; i < document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SegmentCount; i++)
						{
							document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Segments[i] = new SegmentRecord2();
						}
					}
					for (int segmentIndex = 0; segmentIndex < document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].SegmentCount; segmentIndex++)
					{
						// Each segment takes two points, four doubles and a flags value, always in
						// this order.
						FeatureFlags.ReadPoint(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Segments[segmentIndex].Start, 10);
						FeatureFlags.ReadPoint(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Segments[segmentIndex].End, 11);
						FeatureFlags.ReadDouble(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Segments[segmentIndex].StartT, 43);
						FeatureFlags.ReadDouble(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Segments[segmentIndex].EndT, 44);
						FeatureFlags.ReadDouble(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Segments[segmentIndex].StartU, 45);
						FeatureFlags.ReadDouble(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Segments[segmentIndex].EndU, 46);
						FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Ranges[paramIndex].Segments[segmentIndex].Flags, 95);
					}
				}
			}
			// After all parameters, the module's size and export count follow. Exports reuse
			// SignatureBlock, but unlike the parameter signatures, their ApplyFlags results
			// neither change the return value nor stop the method.
			FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Size, 91);
			FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].ExportCount, 90);
			if (document.Envelope.Body.Modules[moduleIndex].ExportCount > 0u)
			{
				document.Envelope.Body.Modules[moduleIndex].Exports = new SignatureBlock[document.Envelope.Body.Modules[moduleIndex].ExportCount];
				for (int i = 0; i < document.Envelope.Body.Modules[moduleIndex].ExportCount; i++)
				{
					document.Envelope.Body.Modules[moduleIndex].Exports[i] = new SignatureBlock();
				}
			}
			for (int exportIndex = 0; exportIndex < document.Envelope.Body.Modules[moduleIndex].ExportCount; exportIndex++)
			{
				FeatureFlags.ReadText(context, ref document.Envelope.Body.Modules[moduleIndex].Exports[exportIndex].Label, textContext, state, 300);
				ApplyFlags(context, referenceContext, textContext, state, fontFile, document.Envelope.Body.Modules[moduleIndex].Exports[exportIndex].Instruction);
			}
			// The module's attributes, checksum and weight close each module entry before the loop
			// moves to the next module.
			WriteAttributes(document.Envelope.Body.Modules[moduleIndex].Attributes, context, referenceContext, textContext, fontFile, state);
			FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Checksum, 90);
			FeatureFlags.ReadUInt(context, ref document.Envelope.Body.Modules[moduleIndex].Weight, 40);
		}
		// TrailerLength is read on context first and then passed, cast to int, as the byte count
		// for the trailer, which is handled on referenceContext.
		ServiceResolver.ReadUIntValue(context, ref document.Envelope.Body.TrailerLength, 0);
		ServiceResolver.ReadBytes(referenceContext, ref document.Envelope.Body.Trailer, (int)document.Envelope.Body.TrailerLength, 3, fontFile, state);
		// The index ranges come last, after every module and the trailer. Each RangeBounds2
		// carries a lower and upper index followed by a lower and upper step.
		ServiceResolver.ReadUIntValue(context, ref document.Envelope.Index.RangeCount, 90);
		if (document.Envelope.Index.RangeCount > 0u)
		{
			document.Envelope.Index.Bounds = new RangeBounds2[document.Envelope.Index.RangeCount];
			for (int i = 0; i < document.Envelope.Index.RangeCount; i++)
			{
				document.Envelope.Index.Bounds[i] = new RangeBounds2();
			}
		}
		for (int rangeIndex = 0; rangeIndex < document.Envelope.Index.RangeCount; rangeIndex++)
		{
			FeatureFlags.ReadUInt(context, ref document.Envelope.Index.Bounds[rangeIndex].LowerIndex, 91);
			FeatureFlags.ReadUInt(context, ref document.Envelope.Index.Bounds[rangeIndex].UpperIndex, 92);
			FeatureFlags.ReadUInt(context, ref document.Envelope.Index.Bounds[rangeIndex].LowerStep, 93);
			FeatureFlags.ReadUInt(context, ref document.Envelope.Index.Bounds[rangeIndex].UpperStep, 94);
		}
		// Reaching here means no signature result had the 8 bit set. The value returned is the
		// last signature result, or 0 if none ran.
		return result;
	}
}
