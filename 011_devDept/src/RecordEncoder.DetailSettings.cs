internal sealed partial class RecordEncoder {
    /// <summary>
    /// Writes the ShaderParams held in document.Entries.Value.Entries as a fixed sequence of tagged
    /// values and returns whatever Emitter.mlv yields. WriteDetails and WriteTrailer open with the
    /// same three setup steps and close with Emitter.mlv, so any new write here belongs between the
    /// Emitter.mlt call and the return.
    /// </summary>
    public static int WriteStyles(string name, ObjectRecord document,
        WriteContext context,
        FontFile font, ObjectType objectType) {
        WriteContext scratch = new WriteContext();
        WriteContext current = context;
        // Emitter.mlt receives context twice, once directly and once through current, together
        // with the fresh scratch context, before any field is written. The field writes below then
        // go to context.
        Emitter.mlt(context, document, name, objectType, scratch, current);
        // The fields of this local parameters value are what get written. The ref call behind the
        // FeatureFlags.ugf check acts on the same local, and the later Emitter.mpr call writes
        // that field.
        ShaderParams parameters =
            document.Entries.Value
                .Entries.dje_zRV2RXBQP_ejd;
        // Emitter.mme takes only a string and the context, and it runs before any typed field.
        // Moving a field write above it changes the order in the output.
        Emitter.mme(StringResources.GetString(922917647), context);
        Emitter.mnr(StringResources.GetString(923145239), parameters.VertexShader, context, 1);
        // This string id, field name and trailing 2 also appear in WriteDetails before its version
        // split, so both writers emit this value under the same code.
        Emitter.mnr(StringResources.GetString(922938156), parameters.dje_zPLCKWLE2_ejd, context, 2);
        // WritePrefixedValue takes three integer codes per value. From AmbientLight (70, 40, 90)
        // to DiffuseLight (71, 41, 91) each code rises by one. The later call for the long-named
        // field uses 76, 45, 92.
        WritePrefixedValue(context, StringResources.GetString(922942753), parameters.AmbientLight, 70, 40, 90);
        WritePrefixedValue(context, StringResources.GetString(922942733), parameters.DiffuseLight, 71, 41, 91);
        // WriteNestedRecord gets the document plus seven codes. In every nested call in this
        // method the first and last codes differ by one (42/43, 46/47, 48/49, 141/142, 143/144,
        // 146/147). The third argument counts 3, 4, 6, 7, 8, 9 across the calls, with 5 skipped.
        WriteNestedRecord(context, StringResources.GetString(922942713), parameters.FogRange, document, 42, 72, 3, 73, 74,
            75,
            43);
        if (FeatureFlags.ugf())
            ServiceResolver.IsAtLeast(FormatVersion.Release2007, context);
        WritePrefixedValue(context, StringResources.GetString(922942696),
            parameters.dje_zNXDPJNWUAGAPW2FJCS2J5_ejd,
            76,
            45, 92);
        // This runs only when FeatureFlags.ugf() is true. It passes a ref to the same field that
        // Emitter.mpr writes a few calls later with code 0, so any value stored here is the one
        // emitted. Keep this call ahead of that write.
        if (FeatureFlags.ugf())
            ServiceResolver.ReadRangedDouble(ref parameters.dje_zHHYQRTRAS25LD5V2RLY5PMVJ8C9KFXNSSQ_ejd, 40, context);
        WriteNestedRecord(context, StringResources.GetString(922942675), parameters.dje_zTQ5A6EQMM87WV9ZXYRJMZ_ejd, document,
            46,
            77,
            4, 78, 79, 170,
            47);
        Emitter.mpr(context, StringResources.GetString(922917628),
            parameters.dje_zHHYQRTRAS25LD5V2RLY5PMVJ8C9KFXNSSQ_ejd,
            0);
        // The third code here is 6, not 5. The middle codes 171 to 174 continue from the 170 used
        // as the sixth code of the previous nested record.
        WriteNestedRecord(context, StringResources.GetString(922942657), parameters.dje_zZS69CW5MYBNTANB7LS8C86XEQ8DQ_ejd, document,
            48,
            171,
            6, 172,
            173,
            174, 49);
        // The codes from here to the FeatureFlags.uhb calls run 140, 141/142, 143/144, 145,
        // 146/147, 148, 149. Each code is used once in that range, so inserting a field means
        // picking a code outside it.
        Emitter.mpr(context, StringResources.GetString(922917600), parameters.dje_zAMVMC8JY35YHKQZFCHMZF_ejd, 140);
        WriteNestedRecord(context, StringResources.GetString(922942637),
            parameters.dje_zK3RMALKAS2RFVXPHK25P2_ejd, document,
            141, 175, 7, 176, 177, 178, 142);
        WriteNestedRecord(context, StringResources.GetString(922942620),
            parameters.dje_zP3WHAUA5VFD25VQ_ejd,
            document, 143, 179, 8, 270,
            271, 272, 144);
        Emitter.mpr(context, StringResources.GetString(922917578), parameters.dje_zF7VVUX7V4UBANABVG69PGV4FMLHA_ejd,
            145);
        WriteNestedRecord(context, StringResources.GetString(922942606), parameters.dje_zGD5ZSD7RB2FEJE7PD3C7MW4QHFMQ_ejd, document,
            146,
            273,
            9, 274, 275, 276, 147);
        // Everything in this block is skipped unless IsAtLeast reports Release2007 or later for
        // this context. Older targets end with the nested record tagged 146/147. The three uhb
        // calls take codes 148, 149 and 468, and the three uhc calls take 93, 94 and 282.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context)) {
            FeatureFlags.uhb(StringResources.GetString(922917555), parameters.dje_zBZQSKT6DKKYFK355F9GTRDFBYCDQ_ejd, context, 148);
            FeatureFlags.uhb(StringResources.GetString(922917536), parameters.dje_zQ3WGHYJNE2H6ECYGP6TWANU7Y2GA_ejd, context,
                149);
            FeatureFlags.uhb(StringResources.GetString(922917512), parameters.dje_zULMSQA63KZWTPHXRGJ7TL3MU8T7Q_ejd, context,
                468);
            FeatureFlags.uhc(StringResources.GetString(922917493), parameters.dje_zLB6F3H8T7UYHF2SGGUMR8MHLRKAA_ejd, context,
                93);
            FeatureFlags.uhc(StringResources.GetString(922917468), parameters.dje_z3DG5BAEP7NC9QGZ_ejd, context,
                94);
            FeatureFlags.uhc(StringResources.GetString(922917448), parameters.dje_zAYR6W8LF_ejd, context,
                282);
        }

        // WriteStyles has no early exit, so its result always comes from Emitter.mlv after all the
        // writes it reached.
        return Emitter.mlv();
    }
    /// <summary>
    /// Writes the FontMetrics from document.Entries.Value.Entries. Up to three version-gated
    /// sections follow the common fields: one for targets before Release2010, one for Release2010
    /// and later, and one for Release2013 and later. The method returns Emitter.mlv's result, or 64
    /// if Ratio fails its range check.
    /// </summary>
    public static int WriteDetails(string name, ObjectRecord document,
        WriteContext context,
        FontFile font, ObjectType objectType) {
        WriteContext scratch = new WriteContext();
        WriteContext current = context;
        Emitter.mlt(context, document, name, objectType, scratch, current);
        // Every assignment and ref call below acts on this local metrics value. The writes read it
        // back after the optional defaults, so those defaults reach the output.
        FontMetrics metrics = document.Entries.Value
                .Entries.dje_zVHRWHQ7AJXB3XXFJ2A6VE_ejd;
        Emitter.mme(StringResources.GetString(922917437), context);
        // Defaults are filled in only when ServiceResolver.IsAtMost holds for Release2007 and
        // FeatureFlags.ufx is set. They overwrite whatever the record held, so the fields after
        // this point are written from these constants and not from the document.
        if (ServiceResolver.IsAtMost(FormatVersion.Release2007, context) && FeatureFlags.ufx) {
            metrics.Ratio = 1.0d;
            metrics.Threshold = 1.0d;
            metrics.Extra = 1U;
            metrics.Total = 3U;
            metrics.Budget = 6U;
            metrics.Delta = 2;
            metrics.Frame = 1U;
            // The nine defaults below are set only when IsAtLeast Release2010 also holds inside
            // the outer condition. Apart from Symbol, these fields are written only in the
            // Release2010 block under code 176, so they matter only if that block runs.
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
                metrics.Symbol = '\u0001';
                metrics.Ceiling = 1;
                metrics.Stride = 1;
                metrics.Pad = 1;
                metrics.Cost = 1;
                metrics.Quota = 1;
                metrics.Gain = 1;
                metrics.Loss = 1;
                metrics.Serial = 1;
            }
        }

        // This is the same string id, field and code 2 as in WriteStyles, and it is written before
        // any version branch, so every target gets it.
        Emitter.mnr(StringResources.GetString(922938156),
            metrics.dje_zPLCKWLE2_ejd,
            context, 2);
        // Code 70 is written for every target, ahead of the version split, unlike the fields that
        // follow.
        Emitter.moh(StringResources.GetString(922917415), metrics.dje_z2ZZEFLVEB9Q7N8A_ejd,
            context,
            70);
        // Here the writer picks its layout with ServiceResolver.IsBefore on Release2010, while the
        // block further down uses ServiceResolver.IsAtLeast on the same release. When both checks pass,
        // Ascent, Style, Ratio and the other shared fields appear twice in the output.
        if (ServiceResolver.IsBefore(FormatVersion.Release2010, context)) {
            Emitter.moh(StringResources.GetString(922917398), metrics.Ascent,
                context,
                71);
            Emitter.moh(StringResources.GetString(922917372), metrics.dje_z3QYPNVLEUARU842RK5HCQGMN9FATV3XECZ_ejd,
                context,
                72);
            Emitter.moh(StringResources.GetString(922917344), metrics.Style,
                context,
                73);
            // When FeatureFlags.ugf() is true, ReadUIntValue gets a ref to Bias with code 90
            // before Bias is written further down with code 0. The Release2010 block writes Bias
            // with code 90.
            if (FeatureFlags.ugf())
                ServiceResolver.ReadUIntValue(context, ref metrics.Bias, 90);
            Emitter.mpr(context, StringResources.GetString(922917322), metrics.Scale,
                40);
            Emitter.mpr(context, StringResources.GetString(922917303), metrics.Spacing,
                41);
            FeatureFlags.ugf();
            // The slot writes use consecutive codes: FirstSlot 63, SecondSlot 64, ThirdSlot 65,
            // FourthSlot 66, FifthSlot 67. The Release2013 block writes SixthSlot, SeventhSlot and
            // EighthSlot all with code 62.
            Emitter.mmx(context, StringResources.GetString(922917283), metrics.FirstSlot,
                63);
            Emitter.moh(StringResources.GetString(922917261), metrics.Bias,
                context,
                0);
            // Index, Shift and Delta are cast to int before the call, in this block and in the
            // Release2010 block alike.
            Emitter.moh(StringResources.GetString(922917241), (int)metrics.Index,
                context,
                74);
            Emitter.moh(StringResources.GetString(922917224), metrics.Origin, context,
                91);
            Emitter.mmx(context, StringResources.GetString(922917207),
                metrics.SecondSlot,
                64);
            Emitter.mmx(context, StringResources.GetString(922917177), metrics.ThirdSlot,
                65);
            Emitter.moh(StringResources.GetString(922917151),
                metrics.Span,
                context, 75);
            if (FeatureFlags.ugf())
                ServiceResolver.ReadUShortField(context, ref metrics.Code2, 175);
            // Ratio is written first and checked afterwards, so an out-of-range value has already
            // been emitted when the check fails.
            Emitter.mpr(context, StringResources.GetString(922917125), metrics.Ratio,
                42);
            // The bounds are inclusive: -360 and 360 pass, while 360.5 or -400 fail. A NaN Ratio
            // passes because both comparisons are false. The default of 1.0 set above always
            // passes.
            if (metrics.Ratio < -360 || metrics.Ratio > 360) {
                metrics.Ratio = 0;
                // The early return skips the remaining fields of this block, the Release2010 and
                // Release2013 sections, and Emitter.mlv, and gives 64 to the caller. For example,
                // with Ratio 400 the value is written, then Ratio becomes 0 and the method stops
                // here.
                return 64;
            }
            Emitter.moh(StringResources.GetString(922917101), (int)metrics.Shift,
                context,
                92);
            Emitter.mmx(context, StringResources.GetString(922917081), metrics.FourthSlot,
                66);
            Emitter.mpr(context, StringResources.GetString(922917064), metrics.Threshold,
                43);
            Emitter.moh(StringResources.GetString(922917045), metrics.Extra,
                context,
                76);
            Emitter.moh(StringResources.GetString(922917028), metrics.Budget,
                context,
                77);
            Emitter.moh(StringResources.GetString(922917008), (int)metrics.Delta,
                context,
                78);
            Emitter.mmx(context, StringResources.GetString(922916990),
                metrics.FifthSlot,
                67);
            Emitter.moh(StringResources.GetString(922916962), metrics.Total,
                context,
                79);
            // Mark is cast to char and written through Emitter.moe with code 170. The Release2010
            // block writes it uncast through Emitter.moh under the same string id and code.
            Emitter.moe(StringResources.GetString(922916934),
                (char)metrics.Mark,
                context,
                170);
            Emitter.moh(StringResources.GetString(922916914), metrics.Anchor, context,
                171);
            // This mok call with code 290 and the same string id is repeated in the Release2010
            // block. Code 290 is also the one used for most mok writes in the Release2013 block.
            Emitter.mok(StringResources.GetString(922916894),
                metrics.dje_zA334UE5L4GAUKE5YQF785_ejd,
                context, 290);
            Emitter.moh(StringResources.GetString(922916865),
                metrics.dje_zZS4RWW6XWNMA3ATJ9PWDE_ejd,
                context, 174);
            // Hint goes out with code 0 here, while the Release2010 block writes it with code 175
            // under the same string id.
            Emitter.moh(StringResources.GetString(922916842),
                metrics.Hint,
                context,
                0);
            Emitter.moh(StringResources.GetString(922916812),
                metrics.Frame,
                context, 93);
            // Rotation goes through Emitter.mry with code 44. In the Release2010 block code 44 is
            // used instead for Angle through Emitter.mpr, under a different string id.
            Emitter.mry(StringResources.GetString(922916789),
                metrics.Rotation,
                context, 44);
            // Salt uses code 173 here and in the Release2010 block alike.
            Emitter.moh(StringResources.GetString(922916761),
                metrics.Salt,
                context, 173);
            // Radius is written only for Release2007 and later, and only inside the IsBefore block, so
            // both release checks have to pass.
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
                Emitter.mpr(context, StringResources.GetString(922916735), metrics.Radius,
                    45);
            Emitter.mok(StringResources.GetString(922916719),
                metrics.Symbol,
                context, 0);
        }

        // This block needs Release2010 or later. Height and Symbol are written on every such
        // target, while the long interleaved list depends on the next condition.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
            // When FeatureFlags.ufy is set, Height is forced to 2 before it is written, so the
            // document's own value is not emitted in that case.
            if (FeatureFlags.ufy)
                metrics.Height = 2;
            Emitter.mog(StringResources.GetString(922916699), metrics.Height,
                context,
                177);
            // Symbol appears here under code 291. The earlier write in the IsBefore block uses code 0,
            // so the value can be emitted under two different codes.
            Emitter.mok(StringResources.GetString(922916719),
                metrics.Symbol,
                context, 291);

            // The list runs when FeatureFlags.ugq() returns false, or when the context version is
            // exactly Release2010. With ugq() true, later versions skip it and go from Symbol
            // straight to the Release2013 block.
            if (!FeatureFlags.ugq() || context.vwl == FormatVersion.Release2010) {
                // The list alternates pairs. First comes a field from the IsBefore block with the
                // same string id and code, then a new field written by Emitter.mog, mostly with
                // code 176. Flags is the only mog write here with code 0.
                Emitter.moh(StringResources.GetString(922917398), metrics.Ascent,
                    context,
                    71);
                Emitter.mog(StringResources.GetString(922916674),
                    metrics.Descent,
                    context, 176);
                Emitter.moh(StringResources.GetString(922917372), metrics.dje_z3QYPNVLEUARU842RK5HCQGMN9FATV3XECZ_ejd,
                    context,
                    72);
                Emitter.mog(StringResources.GetString(922916644),
                    metrics.Weight,
                    context, 176);
                Emitter.moh(StringResources.GetString(922917344), metrics.Style,
                    context,
                    73);
                Emitter.mog(StringResources.GetString(922916612), metrics.dje_zEMTE347S7P6QLKQ24QM4TLCHAX7A_ejd,
                    context, 176);
                Emitter.moh(StringResources.GetString(922917261), metrics.Bias,
                    context,
                    90);
                // Flags goes out with code 0, unlike the code 176 used by the other mog calls in
                // this list.
                Emitter.mog(StringResources.GetString(922916586), metrics.Flags,
                    context, 0);
                Emitter.mpr(context, StringResources.GetString(922917322), metrics.Scale,
                    40);
                Emitter.mog(StringResources.GetString(922916562), metrics.Kerning,
                    context, 176);
                Emitter.mpr(context, StringResources.GetString(922917303), metrics.Spacing,
                    41);
                Emitter.mog(StringResources.GetString(922916539),
                    metrics.Tracking,
                    context, 176);
                Emitter.mmx(context, StringResources.GetString(922917283), metrics.FirstSlot,
                    63);
                Emitter.mog(StringResources.GetString(922916515), metrics.Mask,
                    context, 176);
                Emitter.moh(StringResources.GetString(922917241), (int)metrics.Index,
                    context,
                    74);
                Emitter.mog(StringResources.GetString(922916489),
                    metrics.Priority,
                    context, 176);
                Emitter.moh(StringResources.GetString(922917224), metrics.Origin, context,
                    91);
                Emitter.mog(StringResources.GetString(922916468),
                    metrics.dje_zWYREDUC9ZZGYS5V5HLXUF_ejd,
                    context, 176);
                Emitter.mmx(context, StringResources.GetString(922917207),
                    metrics.SecondSlot,
                    64);
                Emitter.mog(StringResources.GetString(922916447),
                    metrics.Count,
                    context,
                    176);
                Emitter.mmx(context, StringResources.GetString(922917177), metrics.ThirdSlot,
                    65);
                Emitter.mog(StringResources.GetString(922916413),
                    metrics.Phase,
                    context,
                    176);
                Emitter.moh(StringResources.GetString(922917151),
                    metrics.Span,
                    context, 75);
                Emitter.mog(StringResources.GetString(922916383),
                    metrics.Rank,
                    context,
                    176);
                // Hint uses code 175 here, whereas the IsBefore block passes 0 for it.
                Emitter.moh(StringResources.GetString(922916842),
                    metrics.Hint,
                    context,
                    175);
                Emitter.mog(StringResources.GetString(922916353),
                    metrics.dje_zBSGH7BFWY77S2279FABUAF6YZ3U59DG5T8J3NLAA925LWEA_ejd,
                    context,
                    176);
                // Ratio is written again here with no range check. A value outside ±360 could only
                // reach this point if the IsBefore block had been skipped.
                Emitter.mpr(context, StringResources.GetString(922917125), metrics.Ratio,
                    42);
                // Ceiling, Stride, Pad, Cost, Quota, Gain, Loss and Serial are written only here.
                // Their value is 1 when the defaults path ran with Release2010 or later, and
                // otherwise whatever the document held.
                Emitter.mog(StringResources.GetString(922916319),
                    metrics.Ceiling,
                    context, 176);
                Emitter.moh(StringResources.GetString(922917101), (int)metrics.Shift,
                    context,
                    92);
                Emitter.mog(StringResources.GetString(922916291),
                    metrics.Bits,
                    context, 176);
                Emitter.mmx(context, StringResources.GetString(922917081), metrics.FourthSlot,
                    66);
                Emitter.mog(StringResources.GetString(922916267),
                    metrics.Stride,
                    context, 176);
                Emitter.mpr(context, StringResources.GetString(922917064), metrics.Threshold,
                    43);
                Emitter.mog(StringResources.GetString(922916246),
                    metrics.Pad,
                    context, 176);
                // Extra goes out under code 76 here, as in the earlier block, which keeps it apart
                // from Budget below, tagged 77.
                Emitter.moh(StringResources.GetString(922917045), metrics.Extra,
                    context,
                    76);
                Emitter.mog(StringResources.GetString(922916223),
                    metrics.Cost,
                    context, 176);
                Emitter.moh(StringResources.GetString(922917028), metrics.Budget,
                    context,
                    77);
                Emitter.mog(StringResources.GetString(922916202),
                    metrics.Quota,
                    context, 176);
                Emitter.moh(StringResources.GetString(922917008), (int)metrics.Delta,
                    context,
                    78);
                Emitter.mog(StringResources.GetString(922916178),
                    metrics.Gain,
                    context, 176);
                Emitter.mmx(context, StringResources.GetString(922916990),
                    metrics.FifthSlot,
                    67);
                Emitter.mog(StringResources.GetString(922916156),
                    metrics.Loss,
                    context,
                    176);
                Emitter.moh(StringResources.GetString(922916962), metrics.Total,
                    context,
                    79);
                Emitter.mog(StringResources.GetString(922916124),
                    metrics.Serial,
                    context,
                    176);
                // Mark goes through Emitter.moh here, without the char cast the IsBefore block
                // applies before Emitter.moe.
                Emitter.moh(StringResources.GetString(922916934),
                    metrics.Mark,
                    context,
                    170);
                Emitter.mog(StringResources.GetString(922916092),
                    metrics.Tier,
                    context,
                    176);
                Emitter.moh(StringResources.GetString(922916914), metrics.Anchor, context,
                    171);
                Emitter.mog(StringResources.GetString(922916068),
                    metrics.Margin,
                    context,
                    176);
                Emitter.mok(StringResources.GetString(922916894),
                    metrics.dje_zA334UE5L4GAUKE5YQF785_ejd,
                    context, 290);
                Emitter.mog(StringResources.GetString(922916044),
                    metrics.Suffix,
                    context,
                    176);
                Emitter.moh(StringResources.GetString(922916812),
                    metrics.Frame,
                    context, 93);
                Emitter.mog(StringResources.GetString(922916011),
                    metrics.Lane,
                    context,
                    176);
                // Angle takes code 44, the code used for Rotation in the IsBefore block.
                Emitter.mpr(context, StringResources.GetString(922915984),
                    metrics.Angle,
                    44);
                Emitter.mog(StringResources.GetString(922915959),
                    metrics.Turn,
                    context,
                    176);
                _ = FeatureFlags.ufx;
                Emitter.moh(StringResources.GetString(922916761),
                    metrics.Salt,
                    context, 173);
                Emitter.mog(StringResources.GetString(922915930),
                    metrics.Cell,
                    context,
                    176);
            }
        }

        // The Release2013 block does not depend on FeatureFlags.ugq(). Most pairs here are a mok,
        // moh, mpr, mmx or mnr write followed by a mog write with code 176.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context)) {
            FeatureFlags.ugf();
            Emitter.mok(StringResources.GetString(922915900),
                metrics.Sign,
                context, 290);
            Emitter.mog(StringResources.GetString(922915885),
                metrics.Step,
                context,
                176);
            Emitter.mok(StringResources.GetString(922915866),
                metrics.Tick,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915851),
                metrics.Beat,
                context,
                176);
            Emitter.mok(StringResources.GetString(922915832),
                metrics.Token,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915817),
                metrics.Cursor,
                context,
                176);
            Emitter.mok(StringResources.GetString(922915798),
                metrics.Marker,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915783),
                metrics.Pivot,
                context,
                176);
            Emitter.mok(StringResources.GetString(922915764),
                metrics.Edge,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915749),
                metrics.Corner,
                context,
                176);
            Emitter.mok(StringResources.GetString(922915730),
                metrics.Axis,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915715),
                metrics.Bend,
                context,
                176);
            Emitter.mok(StringResources.GetString(922915696),
                metrics.Joint,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915681),
                metrics.Knot,
                context,
                176);
            Emitter.mok(StringResources.GetString(922915662),
                metrics.Wedge,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915647),
                metrics.Vertex,
                context,
                176);
            Emitter.mok(StringResources.GetString(922915628),
                metrics.Facet,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915613),
                metrics.Plane,
                context,
                176);
            // Sum is written through Emitter.moh with code 290, the code the surrounding mok calls
            // use. Rate later does the same, while the other moh writes in this block use 90.
            Emitter.moh(StringResources.GetString(922915594),
                metrics.Sum,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915578),
                metrics.Quarter,
                context,
                176);
            // Gamma, Alpha, Sheen, Reach and Trough all go through Emitter.mpr with code 40, so
            // they are told apart only by their string ids.
            Emitter.mpr(context, StringResources.GetString(922915558), metrics.Gamma,
                40);
            Emitter.mog(StringResources.GetString(922915542),
                metrics.Stage2,
                context,
                176);
            Emitter.mpr(context, StringResources.GetString(922915522), metrics.Alpha,
                40);
            Emitter.mog(StringResources.GetString(922915506),
                metrics.Beta,
                context,
                176);
            Emitter.moh(StringResources.GetString(922915486), metrics.Omega,
                context,
                90);
            Emitter.mog(StringResources.GetString(922915470),
                metrics.Nudge,
                context,
                176);
            Emitter.mmx(context, StringResources.GetString(922915450),
                metrics.SixthSlot,
                62);
            Emitter.mog(StringResources.GetString(922915435),
                metrics.Skew,
                context,
                176);
            Emitter.moh(StringResources.GetString(922915416), metrics.Rate,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915400),
                metrics.Jitter,
                context,
                176);
            Emitter.moh(StringResources.GetString(922915380), metrics.Pitch,
                context,
                90);
            Emitter.mog(StringResources.GetString(922915364),
                metrics.Yaw,
                context,
                176);
            Emitter.mmx(context, StringResources.GetString(922915344),
                metrics.SeventhSlot,
                62);
            Emitter.mog(StringResources.GetString(922915329),
                metrics.dje_zS8RWCTPP5DSMGP88TNAL4_ejd,
                context,
                176);
            Emitter.mok(StringResources.GetString(922915310),
                metrics.Flag,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915295),
                metrics.dje_zEYSH427FMWD4QHJPJLA5S_ejd,
                context,
                176);
            Emitter.moh(StringResources.GetString(922915276), metrics.Tally,
                context,
                90);
            Emitter.mog(StringResources.GetString(922915260),
                metrics.Hold,
                context,
                176);
            Emitter.moh(StringResources.GetString(922915240), metrics.Reserve,
                context,
                90);
            Emitter.mog(StringResources.GetString(922915224),
                metrics.Bolt,
                context,
                176);
            Emitter.moh(StringResources.GetString(922915204),
                metrics.Ridge,
                context,
                90);
            Emitter.mog(StringResources.GetString(922915188),
                metrics.Furrow,
                context,
                176);
            Emitter.mok(StringResources.GetString(922915168),
                metrics.Glint,
                context,
                290);
            Emitter.mog(StringResources.GetString(922915153),
                metrics.dje_zCERG8VAQGKBHY2N4AE47W_ejd,
                context,
                176);
            Emitter.moh(StringResources.GetString(922915134), metrics.Hue,
                context,
                90);
            Emitter.mog(StringResources.GetString(922915118),
                metrics.Tint,
                context,
                176);
            Emitter.mmx(context, StringResources.GetString(922915098),
                metrics.EighthSlot,
                62);
            Emitter.mog(StringResources.GetString(922915083), metrics.dje_zWL5CPXA7GD5HG3YZ6DYDE_ejd,
                context,
                176);
            Emitter.mpr(context, StringResources.GetString(922915064), metrics.Sheen,
                40);
            Emitter.mog(StringResources.GetString(922915048),
                metrics.Matte,
                context,
                176);
            Emitter.moh(StringResources.GetString(922915028), metrics.Luster,
                context,
                90);
            Emitter.mog(StringResources.GetString(922915010),
                metrics.dje_zP8RVEXXMEGPHT6GM8TMQ6BUZAE6Q_ejd,
                context,
                176);
            // Caption is written through Emitter.mnr with code 1, the same method and code
            // WriteStyles uses for VertexShader.
            Emitter.mnr(StringResources.GetString(922914988), metrics.Caption,
                context,
                1);
            Emitter.mog(StringResources.GetString(922914974),
                metrics.Lead,
                context,
                176);
            Emitter.mok(StringResources.GetString(922914956),
                metrics.Trail,
                context,
                290);
            Emitter.mog(StringResources.GetString(922914941),
                metrics.Tail,
                context,
                176);
            Emitter.mpr(context, StringResources.GetString(922914922), metrics.Reach,
                40);
            Emitter.mog(StringResources.GetString(922914906),
                metrics.Crest,
                context,
                176);
            Emitter.mpr(context, StringResources.GetString(922914886), metrics.Trough,
                40);
            Emitter.mog(StringResources.GetString(922914870),
                metrics.dje_z2DKSJ96Q4UACLA4Q3J4FQ_ejd,
                context,
                176);
        }

        FeatureFlags.ugf();
        // This is reached only if the Ratio check passed, or if the IsBefore block did not run.
        return Emitter.mlv();
    }
    /// <summary>
    /// Writes no fields of its own. After the same setup as the other writers, it hands context and
    /// document to FeatureFlags.uhn and returns Emitter.mlv's result.
    /// </summary>
    public static int WriteTrailer(string name, ObjectRecord document,
        WriteContext context,
        FontFile font, ObjectType objectType) {
        WriteContext scratch = new WriteContext();
        WriteContext current = context;
        Emitter.mlt(context, document, name, objectType, scratch, current);
        // This is the only step between setup and the return, so anything the trailer emits comes
        // from FeatureFlags.uhn.
        FeatureFlags.uhn(context, document);
        return Emitter.mlv();
    }
}
