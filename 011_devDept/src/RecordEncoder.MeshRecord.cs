internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Reads a MeshRecord from context one field at a time. Each ServiceResolver call fills a field
	/// by ref and carries a numeric code. The order and codes match Serialize step for step, so a
	/// record written there reads back in the same sequence. resourceContext goes only to the qsk
	/// calls, while sharedContext goes to qrv and qsh. fontFile and scope are only passed along.
	/// </summary>
	public static void Deserialize(WriteContext context, WriteContext resourceContext, WriteContext sharedContext, ObjectRecord scope, FontFile fontFile, MeshRecord record)
	{
		_ = FeatureFlags.uga;
		ServiceResolver.ReadRangedDouble(ref record.BoundsRadius, 40, context);
		ServiceResolver.ReadPoint3DChecked(ref record.BoundsCenter, 10, context);
		ServiceResolver.ReadRangedDouble(ref record.Scale, 41, context);
		ServiceResolver.ReadRangedDouble(ref record.PivotX, 140, context);
		ServiceResolver.ReadRangedDouble(ref record.PivotY, 145, context);
		ServiceResolver.ReadUShortField(context, ref record.dje_zYE7Z3JGJP8Z937Q_ejd, 174);
		ServiceResolver.ReadUShortField(context, ref record.dje_zQ6CHVR3LNDZXJKZ_ejd, 175);
		ServiceResolver.ReadUShortField(context, ref record.dje_zGU6SS27KLWFU7C5ZDUNQKMXHLBVA_ejd, 176);
		ServiceResolver.ReadUShortField(context, ref record.dje_zCRDGA3ED2NGX5YZ_ejd, 177);
		ServiceResolver.ReadCharCode(context, ref record.dje_zVT4WBC7RGUQF7V8SQWRDF_ejd, 290);
		// A nonzero value takes the SceneLayer branch. Zero falls through to a second flag, so at
		// most one of the two nested objects is allocated and read per call. The slot for the
		// branch not taken is left as it was.
		if (record.dje_zVT4WBC7RGUQF7V8SQWRDF_ejd != 0)
		{
			// The object is allocated before any reads, because every following call writes into
			// its fields by ref. Any previous instance in this slot is replaced.
			record.Transform.dje_z6VMHLW8Q_ejd = new SceneLayer();
			if (FeatureFlags.ufx)
			{
				// This branch stores tag 2 and the other branch stores 1. Serialize sets the same
				// values, so both directions agree.
				record.Transform.dje_z6VMHLW8Q_ejd.Tag = '\u0002';
			}
			ServiceResolver.qrv(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Title, scope, sharedContext, 304);
			ServiceResolver.ReadPoint3DChecked(ref record.Transform.dje_z6VMHLW8Q_ejd.Start, 11, context);
			ServiceResolver.qsk(resourceContext, 5, fontFile, scope, ref record.Transform.dje_z6VMHLW8Q_ejd.Origin, 340);
			ServiceResolver.ReadPoint3DChecked(ref record.Transform.dje_z6VMHLW8Q_ejd.End, 12, context);
			ServiceResolver.ReadPoint3DChecked(ref record.Transform.dje_z6VMHLW8Q_ejd.Position, 13, context);
			ServiceResolver.ReadRangedDouble(ref record.Transform.dje_z6VMHLW8Q_ejd.Length, 42, context);
			ServiceResolver.ReadRangedDouble(ref record.Transform.dje_z6VMHLW8Q_ejd.Width, 43, context);
			ServiceResolver.ReadRangedDouble(ref record.Transform.dje_z6VMHLW8Q_ejd.Angle, 44, context);
			ServiceResolver.ReadRangedDouble(ref record.Transform.dje_z6VMHLW8Q_ejd.Height, 45, context);
			ServiceResolver.ReadUShortField(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Columns, 170);
			ServiceResolver.qsh(context, sharedContext, record.Transform.dje_z6VMHLW8Q_ejd.Front, 90);
			ServiceResolver.ReadUShortField(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Rows, 171);
			ServiceResolver.ReadUShortField(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Depth, 172);
			ServiceResolver.qsh(context, sharedContext, record.Transform.dje_z6VMHLW8Q_ejd.Back, 91);
			ServiceResolver.ReadRangedDouble(ref record.Transform.dje_z6VMHLW8Q_ejd.Weight, 141, context);
			ServiceResolver.ReadUIntValue(context, ref record.Transform.dje_z6VMHLW8Q_ejd.dje_zMGXJ8AM3MQAPGCEXAPSUG2Q4WGEA_ejd, 92);
			ServiceResolver.ReadCharCode(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Kind, 291);
			ServiceResolver.ReadCharCode(context, ref record.Transform.dje_z6VMHLW8Q_ejd.dje_z2VHWPRSK5GGDW4VNADVED_ejd, 292);
			ServiceResolver.ReadUShortField(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Level, 173);
			ServiceResolver.ReadCharCode(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Slot, 293);
			ServiceResolver.ReadRangedDouble(ref record.Transform.dje_z6VMHLW8Q_ejd.Bias, 142, context);
			ServiceResolver.ReadRangedDouble(ref record.Transform.dje_z6VMHLW8Q_ejd.dje_zEMAW7E5BHBFHXT8D8WEDZ_ejd, 143, context);
			ServiceResolver.ReadCharCode(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Phase, 294);
			// This count is read with code 0 before Samples because ReadValues takes it as an
			// argument. Reading Samples first would use a stale count.
			ServiceResolver.ReadUIntValue(context, ref record.Transform.dje_z6VMHLW8Q_ejd.dje_z49CHBUTC9MGDJEFFZBG3V_ejd, 0);
			ServiceResolver.ReadValues(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Samples, StringResources.GetString(922894092), record.Transform.dje_z6VMHLW8Q_ejd.dje_z49CHBUTC9MGDJEFFZBG3V_ejd, scope, 144);
			ServiceResolver.ReadCharCode(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Channel, 295);
			ServiceResolver.ReadCharCode(context, ref record.Transform.dje_z6VMHLW8Q_ejd.Sign, 0);
			FeatureFlags.ugf();
		}
		else
		{
			// This flag is read only when the first flag is zero. Serialize writes it under the
			// same condition, which keeps the two streams aligned.
			ServiceResolver.ReadCharCode(context, ref record.dje_z6L5XL955SC4HD2JMNJ855_ejd, 296);
			if (record.dje_z6L5XL955SC4HD2JMNJ855_ejd != 0)
			{
				// As in the SceneLayer branch, the object must exist before its fields are filled
				// by ref.
				record.Transform.dje_zDRFXVANP_ejd = new dje_zG5S2BCSRV93KG4VGK9AXQ7JCLHMXXH5EV6EYVE2H_ejd();
				if (FeatureFlags.ufx)
				{
					record.Transform.dje_zDRFXVANP_ejd.Tag = '\u0001';
				}
				ServiceResolver.qsk(resourceContext, 4, fontFile, scope, ref record.Transform.dje_zDRFXVANP_ejd.Root, 341);
				ServiceResolver.ReadPoint3DChecked(ref record.Transform.dje_zDRFXVANP_ejd.Start, 14, context);
				ServiceResolver.ReadPoint3DChecked(ref record.Transform.dje_zDRFXVANP_ejd.End, 15, context);
				ServiceResolver.ReadPoint3DChecked(ref record.Transform.dje_zDRFXVANP_ejd.dje_zUABT8SZK_ejd, 16, context);
				ServiceResolver.ReadRangedDouble(ref record.Transform.dje_zDRFXVANP_ejd.Length, 46, context);
				ServiceResolver.qsh(context, sharedContext, record.Transform.dje_zDRFXVANP_ejd.Matrix, 93);
				// The label and the 16 passed here match the mpl call in Serialize, which writes
				// Values under code 47.
				ServiceResolver.qsa(context, ref record.Transform.dje_zDRFXVANP_ejd.Values, StringResources.GetString(922894092), 16, scope, 47);
			}
		}
		// These three points and the final char code are read after either branch, whatever the
		// flags held.
		ServiceResolver.ReadPoint3DChecked(ref record.dje_z7299FK6X_ejd, 110, context);
		ServiceResolver.ReadPoint3DChecked(ref record.dje_zTHEG7FXTPTFWV62_ejd, 111, context);
		ServiceResolver.ReadPoint3DChecked(ref record.dje_z3GEVY9G97GGP8NA_ejd, 112, context);
		ServiceResolver.ReadCharCode(context, ref record.dje_z5KX9P6E6VAE5694E5XVJ6FUSC45A_ejd, 297);
	}

	/// <summary>
	/// Writes a MeshRecord through Emitter, pairing each field with a label from StringResources.
	/// The codes and order are the same as in Deserialize. When a branch flag is nonzero, the
	/// matching nested object on record.Transform is dereferenced without a null check, so the
	/// caller must have set it.
	/// </summary>
	public static void Serialize(WriteContext context, MeshRecord record)
	{
		_ = FeatureFlags.uga;
		Emitter.mpr(context, StringResources.GetString(922967569), record.BoundsRadius, 40);
		Emitter.mnf(context, record.BoundsCenter, StringResources.GetString(922967546), 10);
		Emitter.mpr(context, StringResources.GetString(922967523), record.Scale, 41);
		Emitter.mpr(context, StringResources.GetString(922967501), record.PivotX, 140);
		Emitter.mpr(context, StringResources.GetString(922967480), record.PivotY, 145);
		Emitter.mog(StringResources.GetString(922967458), record.dje_zYE7Z3JGJP8Z937Q_ejd, context, 174);
		Emitter.mog(StringResources.GetString(922967438), record.dje_zQ6CHVR3LNDZXJKZ_ejd, context, 175);
		Emitter.mog(StringResources.GetString(922967417), record.dje_zGU6SS27KLWFU7C5ZDUNQKMXHLBVA_ejd, context, 176);
		Emitter.mog(StringResources.GetString(922967392), record.dje_zCRDGA3ED2NGX5YZ_ejd, context, 177);
		Emitter.mok(StringResources.GetString(922967367), record.dje_zVT4WBC7RGUQF7V8SQWRDF_ejd, context, 290);
		// The branching mirrors Deserialize: first flag nonzero, then the SceneLayer fields;
		// otherwise the second flag and possibly the other object.
		if (record.dje_zVT4WBC7RGUQF7V8SQWRDF_ejd != 0)
		{
			if (FeatureFlags.ufx)
			{
				// Writing also changes the record: Tag is set on the nested object before its
				// fields are emitted.
				record.Transform.dje_z6VMHLW8Q_ejd.Tag = '\u0002';
			}
			Emitter.mnr(StringResources.GetString(922967341), record.Transform.dje_z6VMHLW8Q_ejd.Title, context, 304);
			Emitter.mnf(context, record.Transform.dje_z6VMHLW8Q_ejd.Start, StringResources.GetString(922967306), 11);
			Emitter.mna(context, record.Transform.dje_z6VMHLW8Q_ejd.Origin, StringResources.GetString(922967277), 5, 340);
			Emitter.mnf(context, record.Transform.dje_z6VMHLW8Q_ejd.End, StringResources.GetString(922967249), 12);
			Emitter.mnf(context, record.Transform.dje_z6VMHLW8Q_ejd.Position, StringResources.GetString(922967218), 13);
			Emitter.mpr(context, StringResources.GetString(922967186), record.Transform.dje_z6VMHLW8Q_ejd.Length, 42);
			Emitter.mpr(context, StringResources.GetString(922967155), record.Transform.dje_z6VMHLW8Q_ejd.Width, 43);
			Emitter.mpr(context, StringResources.GetString(922967127), record.Transform.dje_z6VMHLW8Q_ejd.Angle, 44);
			Emitter.mpr(context, StringResources.GetString(922967098), record.Transform.dje_z6VMHLW8Q_ejd.Height, 45);
			Emitter.mog(StringResources.GetString(922967056), record.Transform.dje_z6VMHLW8Q_ejd.Columns, context, 170);
			Emitter.mrm(context, StringResources.GetString(922967015), record.Transform.dje_z6VMHLW8Q_ejd.Front, 90);
			Emitter.mog(StringResources.GetString(922966987), record.Transform.dje_z6VMHLW8Q_ejd.Rows, context, 171);
			Emitter.mog(StringResources.GetString(922966955), record.Transform.dje_z6VMHLW8Q_ejd.Depth, context, 172);
			Emitter.mrm(context, StringResources.GetString(922966928), record.Transform.dje_z6VMHLW8Q_ejd.Back, 91);
			Emitter.mpr(context, StringResources.GetString(922966897), record.Transform.dje_z6VMHLW8Q_ejd.Weight, 141);
			Emitter.moh(StringResources.GetString(922966866), record.Transform.dje_z6VMHLW8Q_ejd.dje_zMGXJ8AM3MQAPGCEXAPSUG2Q4WGEA_ejd, context, 92);
			Emitter.mok(StringResources.GetString(922966828), record.Transform.dje_z6VMHLW8Q_ejd.Kind, context, 291);
			Emitter.mok(StringResources.GetString(922966795), record.Transform.dje_z6VMHLW8Q_ejd.dje_z2VHWPRSK5GGDW4VNADVED_ejd, context, 292);
			Emitter.mog(StringResources.GetString(922966757), record.Transform.dje_z6VMHLW8Q_ejd.Level, context, 173);
			Emitter.mok(StringResources.GetString(922966726), record.Transform.dje_z6VMHLW8Q_ejd.Slot, context, 293);
			Emitter.mpr(context, StringResources.GetString(922966689), record.Transform.dje_z6VMHLW8Q_ejd.Bias, 142);
			Emitter.mpr(context, StringResources.GetString(922966657), record.Transform.dje_z6VMHLW8Q_ejd.dje_zEMAW7E5BHBFHXT8D8WEDZ_ejd, 143);
			Emitter.mok(StringResources.GetString(922966624), record.Transform.dje_z6VMHLW8Q_ejd.Phase, context, 294);
			Emitter.moh(StringResources.GetString(922966581), record.Transform.dje_z6VMHLW8Q_ejd.dje_z49CHBUTC9MGDJEFFZBG3V_ejd, context, 0);
			Emitter.mqr(context, record.Transform.dje_z6VMHLW8Q_ejd.Samples, StringResources.GetString(922966545), (int)record.Transform.dje_z6VMHLW8Q_ejd.dje_z49CHBUTC9MGDJEFFZBG3V_ejd, 144);
			Emitter.mok(StringResources.GetString(922966513), record.Transform.dje_z6VMHLW8Q_ejd.Channel, context, 295);
			Emitter.mok(StringResources.GetString(922966480), record.Transform.dje_z6VMHLW8Q_ejd.Sign, context, 0);
			FeatureFlags.ugf();
		}
		else
		{
			// This is emitted only when the first flag is zero, matching where Deserialize reads
			// it.
			Emitter.mok(StringResources.GetString(922966450), record.dje_z6L5XL955SC4HD2JMNJ855_ejd, context, 296);
			if (record.dje_z6L5XL955SC4HD2JMNJ855_ejd != 0)
			{
				if (FeatureFlags.ufx)
				{
					record.Transform.dje_zDRFXVANP_ejd.Tag = '\u0001';
				}
				Emitter.mna(context, record.Transform.dje_zDRFXVANP_ejd.Root, StringResources.GetString(922966424), 4, 341);
				Emitter.mnf(context, record.Transform.dje_zDRFXVANP_ejd.Start, StringResources.GetString(922966394), 14);
				Emitter.mnf(context, record.Transform.dje_zDRFXVANP_ejd.End, StringResources.GetString(922966369), 15);
				Emitter.mnf(context, record.Transform.dje_zDRFXVANP_ejd.dje_zUABT8SZK_ejd, StringResources.GetString(922966342), 16);
				Emitter.mpr(context, StringResources.GetString(922966318), record.Transform.dje_zDRFXVANP_ejd.Length, 46);
				Emitter.mrm(context, StringResources.GetString(922966291), record.Transform.dje_zDRFXVANP_ejd.Matrix, 93);
				// A null Values array writes nothing for code 47. Otherwise each double is boxed
				// into an object[] in the same order, because mpl takes object[]. For example,
				// {1.5, 2.0} becomes two boxed doubles.
				if (record.Transform.dje_zDRFXVANP_ejd.Values != null)
				{
					object[] value = System.Array.ConvertAll<double, object>(record.Transform.dje_zDRFXVANP_ejd.Values, (double d) => d);
					Emitter.mpl(context, value, StringResources.GetString(922966267), 16, 47);
				}
			}
		}
		// These trailing fields are written on every path, after the branch.
		Emitter.mnf(context, record.dje_z7299FK6X_ejd, StringResources.GetString(922966239), 110);
		Emitter.mnf(context, record.dje_zTHEG7FXTPTFWV62_ejd, StringResources.GetString(922966223), 111);
		Emitter.mnf(context, record.dje_z3GEVY9G97GGP8NA_ejd, StringResources.GetString(922966204), 112);
		Emitter.mok(StringResources.GetString(922966184), record.dje_z5KX9P6E6VAE5694E5XVJ6FUSC45A_ejd, context, 297);
	}

	/// <summary>
	/// Reads a chunk header: two uints, two doubles, a uint, a double, and an item count. Then it
	/// reads the items and the Title. It returns 0 after a full read, or 64 when the count cap
	/// below is hit. In that case the items and Title are not read.
	/// </summary>
	public static int DeserializeChunks(WriteContext context, WriteContext sharedContext, ObjectRecord scope, dje_zCAARU8AD5YZYPJ228SF8V2RC3QQNHNEAVS_ejd data)
	{
		int num = 0;
		// scope.Owner is read and discarded, so a null scope throws before anything is read.
		_ = scope.Owner;
		ServiceResolver.ReadUIntValue(context, ref data.Revision, 450);
		ServiceResolver.ReadUIntValue(context, ref data.Generation, 451);
		ServiceResolver.ReadRangedDouble(ref data.Zoom, 460, context);
		ServiceResolver.ReadRangedDouble(ref data.Rotation, 461, context);
		ServiceResolver.ReadUIntValue(context, ref data.PageCount, 452);
		ServiceResolver.ReadRangedDouble(ref data.Opacity, 462, context);
		ServiceResolver.ReadUIntValue(context, ref data.dje_zMBXS9UJW3H6URL86JQQN3_ejd, 453);
		// The cap applies only when Revision is nonzero. With Revision 3 and a count of 1500, the
		// count becomes 0 and 64 is returned. With Revision 0 and a count of 1500, the loop runs
		// 1500 times.
		if (data.Revision != 0u && data.dje_zMBXS9UJW3H6URL86JQQN3_ejd > 1000u)
		{
			data.dje_zMBXS9UJW3H6URL86JQQN3_ejd = 0u;
			return 64;
		}
		for (int i = 0; i < data.dje_zMBXS9UJW3H6URL86JQQN3_ejd; i++)
		{
			// Items is allocated on the first iteration only, with one fresh ValueRecord per slot.
			// With a count of zero, Items is left as it was, possibly null. A non-null array
			// already present is reused as is, so it must hold at least count entries.
			if (data.Items == null)
			{
				data.Items = new ValueRecord[data.dje_zMBXS9UJW3H6URL86JQQN3_ejd];
				for (int j = 0; j < data.dje_zMBXS9UJW3H6URL86JQQN3_ejd; j++)
				{
					data.Items[j] = new ValueRecord();
				}
			}
			// Each item reads its Scale (code 463) and then its Transform (code 63).
			// SerializeChunks writes them in the same order.
			FeatureFlags.uhx(context, ref data.Items[i].Scale, 463);
			ServiceResolver.qsi(context, sharedContext, data.Items[i].Transform, 63);
		}
		// The Title is read only when the cap did not trigger.
		ServiceResolver.qrv(context, ref data.Title, scope, sharedContext, 470);
		return num;
	}

	/// <summary>
	/// Writes the same layout that DeserializeChunks reads, using the same codes, through
	/// BlockEncoder. Every uint field shares one label string and every double field shares
	/// another. It returns 0, or 64 under the same cap.
	/// </summary>
	public static int SerializeChunks(WriteContext context, WriteContext sharedContext, ObjectRecord scope, dje_zCAARU8AD5YZYPJ228SF8V2RC3QQNHNEAVS_ejd data)
	{
		int result = 0;
		_ = scope.Owner;
		BlockEncoder.WriteUInt32Alt(context, data.Revision, StringResources.GetString(922894101), 450);
		BlockEncoder.WriteUInt32Alt(context, data.Generation, StringResources.GetString(922894101), 451);
		BlockEncoder.WriteDoubleAlt(context, data.Zoom, StringResources.GetString(922894092), 460);
		BlockEncoder.WriteDoubleAlt(context, data.Rotation, StringResources.GetString(922894092), 461);
		BlockEncoder.WriteUInt32Alt(context, data.PageCount, StringResources.GetString(922894101), 452);
		BlockEncoder.WriteDoubleAlt(context, data.Opacity, StringResources.GetString(922894092), 462);
		BlockEncoder.WriteUInt32Alt(context, data.dje_zMBXS9UJW3H6URL86JQQN3_ejd, StringResources.GetString(922894101), 453);
		// The count has already been written before this check. In the capped case the output
		// therefore holds the original count but no items or Title, and data's count is zeroed in
		// memory afterward.
		if (data.Revision != 0u && data.dje_zMBXS9UJW3H6URL86JQQN3_ejd > 1000u)
		{
			data.dje_zMBXS9UJW3H6URL86JQQN3_ejd = 0u;
			return 64;
		}
		// Items is indexed without a null check, so it must hold count entries whenever count is
		// above zero.
		for (int i = 0; i < data.dje_zMBXS9UJW3H6URL86JQQN3_ejd; i++)
		{
			BlockEncoder.WriteDoubleField(context, data.Items[i].Scale, StringResources.GetString(922894092), 463);
			BlockEncoder.WriteEntityCommon(context, sharedContext, data.Items[i].Transform, 63);
		}
		BlockEncoder.WriteStringTo(context, data.Title, sharedContext, 470);
		return result;
	}

	/// <summary>
	/// Writes the same chunk fields through Emitter, with a distinct label per field, and applies
	/// the same cap and 64 return as the other two chunk methods. Items are nested inside an
	/// enclosing block rather than written flat.
	/// </summary>
	public static int SerializeChunkData(WriteContext context, dje_zCAARU8AD5YZYPJ228SF8V2RC3QQNHNEAVS_ejd data)
	{
		int result = 0;
		Emitter.moh(StringResources.GetString(922966155), data.Revision, context, 450);
		Emitter.moh(StringResources.GetString(922966132), data.Generation, context, 451);
		Emitter.mpr(context, StringResources.GetString(922966117), data.Zoom, 460);
		Emitter.mpr(context, StringResources.GetString(922966096), data.Rotation, 461);
		Emitter.moh(StringResources.GetString(922966075), data.PageCount, context, 452);
		Emitter.mpr(context, StringResources.GetString(922966047), data.Opacity, 462);
		Emitter.moh(StringResources.GetString(922966027), data.dje_zMBXS9UJW3H6URL86JQQN3_ejd, context, 453);
		if (data.Revision != 0u && data.dje_zMBXS9UJW3H6URL86JQQN3_ejd > 1000u)
		{
			data.dje_zMBXS9UJW3H6URL86JQQN3_ejd = 0u;
			return 64;
		}
		// A count of zero skips the enclosing block entirely, so no empty block is emitted.
		if (data.dje_zMBXS9UJW3H6URL86JQQN3_ejd > 0u)
		{
			Emitter.mon(StringResources.GetString(923258833), data.dje_zMBXS9UJW3H6URL86JQQN3_ejd, context);
			for (int i = 0; i < data.dje_zMBXS9UJW3H6URL86JQQN3_ejd; i++)
			{
				// Each item is wrapped in a moq/mor pair, with Scale (463) and Transform (63)
				// written inside in the same order as the other chunk writers.
				Emitter.moq(context);
				Emitter.mrg(StringResources.GetString(922966010), data.Items[i].Scale, context, 463);
				Emitter.mpy(context, StringResources.GetString(922883704), data.Items[i].Transform, 63);
				Emitter.mor(context);
			}
			Emitter.mop(StringResources.GetString(923258833), context);
		}
		// The Title is written whenever the cap did not trigger, including when there are no
		// items.
		Emitter.mnr(StringResources.GetString(922965992), data.Title, context, 470);
		return result;
	}
}
