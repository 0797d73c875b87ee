/*
 * Routes one decoded object to the ModelSerializer method that handles its kind, comparing names
 * against strings fetched from StringLookup by numeric key. The RouteTypeName* entry points pick
 * one of the Route*Object routers by className. Each router first fills the record's Name, Label,
 * Owner and Node when the reference's target name matches, then picks one of three dispatchers by
 * sectionName. ReadObjectByType, ReadTableObjectByType and ReadControlObject each test objectName
 * against a fixed list and make one ModelSerializer call with the shared cursor, record and state,
 * and GetDwgObjectType turns a name into the DwgObjectType those calls receive. Apart from
 * SkipObject, which always returns 0, methods return 0 when a name matched a branch and 1 when
 * none did.
 */
using System;

/// <summary>
/// All members are static and the class keeps no fields, so anything carried between calls lives in
/// the record, cursor and state passed in.
/// </summary>
internal sealed class DwgObjectDispatcher
{
    /// <summary>
    /// Fills the record only when reference.TargetName equals objectName, then dispatches on
    /// sectionName and returns the dispatcher's 0 or 1 unchanged. It also returns 1 when
    /// sectionName matches none of the three keys, and in that case the record may already have
    /// been filled.
    /// </summary>
    public static int RouteHeaderObject(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        // The null test matters because string.Equals(null, null) is true. Without it, a null
        // TargetName and a null objectName would count as a match and fill the record.
        if ((reference.TargetName != null) && string.Equals(reference.TargetName, objectName))
        {

            // Builds the two-character text "in" on every call. PrefixMismatch receives it
            // together with a length of 2.
            char[] prefixChars = new char[] {
                'i',
                'n'
            };
            // Fills the record when sectionName is the 1159859928 string, or when PrefixMismatch
            // returns false for "in" over 2 characters. Otherwise the record keeps its earlier
            // Name, Label, Owner and Node, and dispatch below still runs.
            if ((string.Equals(sectionName, StringLookup.GetString(1159859928)) || !TextHelper.PrefixMismatch(sectionName, new String(prefixChars), 2)))
            {

                // Label takes className. This matters later: the key 1159859312 branches in the
                // dispatchers resolve their type from record.Label rather than from objectName.
                record.Name = objectName;
                record.Label = className;
                // Owner holds the DwgObjectType for objectName. A null or unlisted name gives
                // DWG_TYPE_UNUSED.
                record.Owner = GetDwgObjectType(objectName);
                record.Node = reference;
            }
        }

        // Section keys are tested in order 1159859928, 1159859949, 1159859936. The string ==
        // operator compares by value, and if two keys gave the same text the first branch would
        // win.
        if ((sectionName == StringLookup.GetString(1159859928)))
        {

            // The object section goes to the plain readers, which consume from the cursor and
            // write into the record.
            return (ReadObjectByType(cursor, record, state, objectName));
        }

        if ((sectionName == StringLookup.GetString(1159859949)))
        {

            // The 1159859949 section goes to the *Entry reader variants.
            return (ReadTableObjectByType(cursor, record, state, objectName));
        }

        if ((sectionName == StringLookup.GetString(1159859936)))
        {

            // The 1159859936 section goes to the Write*Section methods.
            return (ReadControlObject(cursor, record, state, objectName));
        }

        // No section matched, and this method itself never touched the cursor.
        return (1);
    }

    /// <summary>
    /// Same steps as RouteHeaderObject, except that the record is filled when reference.TargetName
    /// equals className instead of objectName. RouteLayoutObject and RouteSpecialObject use this
    /// className test, and RouteBlockObject uses the objectName test.
    /// </summary>
    public static int RouteFooterObject(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        // As in RouteHeaderObject, the null check stops a null TargetName and a null className
        // from counting as equal.
        if ((reference.TargetName != null) && string.Equals(reference.TargetName, className))
        {

            char[] prefixChars = new char[] {
                'i',
                'n'
            };
            if ((string.Equals(sectionName, StringLookup.GetString(1159859928)) || !TextHelper.PrefixMismatch(sectionName, new String(prefixChars), 2)))
            {

                // Name still takes objectName, so after a className match Name and Label can hold
                // different text.
                record.Name = objectName;
                record.Label = className;
                record.Owner = GetDwgObjectType(objectName);
                record.Node = reference;
            }
        }

        // Dispatch depends only on sectionName and objectName; className plays no part after the
        // record fill.
        if ((sectionName == StringLookup.GetString(1159859928)))
        {

            return (ReadObjectByType(cursor, record, state, objectName));
        }

        if ((sectionName == StringLookup.GetString(1159859949)))
        {

            return (ReadTableObjectByType(cursor, record, state, objectName));
        }

        if ((sectionName == StringLookup.GetString(1159859936)))
        {

            return (ReadControlObject(cursor, record, state, objectName));
        }

        return (1);
    }

    /// <summary>
    /// Uses the objectName comparison of RouteHeaderObject. The RouteTypeName* methods send a
    /// different set of classNames here.
    /// </summary>
    public static int RouteBlockObject(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        // A null TargetName skips the fill but not the dispatch below.
        if ((reference.TargetName != null) && string.Equals(reference.TargetName, objectName))
        {

            char[] prefixChars = new char[] {
                'i',
                'n'
            };
            if ((string.Equals(sectionName, StringLookup.GetString(1159859928)) || !TextHelper.PrefixMismatch(sectionName, new String(prefixChars), 2)))
            {

                record.Name = objectName;
                record.Label = className;
                record.Owner = GetDwgObjectType(objectName);
                record.Node = reference;
            }
        }

        if ((sectionName == StringLookup.GetString(1159859928)))
        {

            return (ReadObjectByType(cursor, record, state, objectName));
        }

        if ((sectionName == StringLookup.GetString(1159859949)))
        {

            return (ReadTableObjectByType(cursor, record, state, objectName));
        }

        if ((sectionName == StringLookup.GetString(1159859936)))
        {

            return (ReadControlObject(cursor, record, state, objectName));
        }

        return (1);
    }

    /// <summary>
    /// Uses the className comparison of RouteFooterObject. Keys 1159859206 and 1159859240 reach it
    /// from RouteTypeNameGroupA, RouteLastTypeName and RouteTailTypeName.
    /// </summary>
    public static int RouteLayoutObject(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        if ((reference.TargetName != null) && string.Equals(reference.TargetName, className))
        {

            char[] prefixChars = new char[] {
                'i',
                'n'
            };
            if ((string.Equals(sectionName, StringLookup.GetString(1159859928)) || !TextHelper.PrefixMismatch(sectionName, new String(prefixChars), 2)))
            {

                record.Name = objectName;
                record.Label = className;
                record.Owner = GetDwgObjectType(objectName);
                record.Node = reference;
            }
        }

        if ((sectionName == StringLookup.GetString(1159859928)))
        {

            return (ReadObjectByType(cursor, record, state, objectName));
        }

        if ((sectionName == StringLookup.GetString(1159859949)))
        {

            return (ReadTableObjectByType(cursor, record, state, objectName));
        }

        if ((sectionName == StringLookup.GetString(1159859936)))
        {

            return (ReadControlObject(cursor, record, state, objectName));
        }

        return (1);
    }

    /// <summary>
    /// Uses the className comparison. Key 1159859431 reaches it from RouteTypeNameGroupA,
    /// RouteTypeNameGroupB, RouteLastTypeName and RouteTailTypeName.
    /// </summary>
    public static int RouteSpecialObject(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        if ((reference.TargetName != null) && string.Equals(reference.TargetName, className))
        {

            char[] prefixChars = new char[] {
                'i',
                'n'
            };
            if ((string.Equals(sectionName, StringLookup.GetString(1159859928)) || !TextHelper.PrefixMismatch(sectionName, new String(prefixChars), 2)))
            {

                record.Name = objectName;
                record.Label = className;
                record.Owner = GetDwgObjectType(objectName);
                record.Node = reference;
            }
        }

        if ((sectionName == StringLookup.GetString(1159859928)))
        {

            return (ReadObjectByType(cursor, record, state, objectName));
        }

        if ((sectionName == StringLookup.GetString(1159859949)))
        {

            return (ReadTableObjectByType(cursor, record, state, objectName));
        }

        if ((sectionName == StringLookup.GetString(1159859936)))
        {

            return (ReadControlObject(cursor, record, state, objectName));
        }

        return (1);
    }

    /// <summary>
    /// Walks a chain of value comparisons, and the first match decides. Example: an objectName
    /// equal to the 1159859645 string gives DWG_TYPE_HATCH. A name matching none of the listed
    /// keys, including keys 1159859312 and 1159859440 that the dispatchers handle, gives
    /// DWG_TYPE_UNUSED.
    /// </summary>
    public static DwgObjectType GetDwgObjectType(string objectName)
    {
        // A null name falls straight through to DWG_TYPE_UNUSED instead of throwing.
        if ((objectName != null))
        {

            if ((objectName == StringLookup.GetString(1159859957)))
            {

                return (DwgObjectType.DWG_TYPE_DICTIONARYWDFLT);
            }

            if ((objectName == StringLookup.GetString(1159859497)))
            {

                return (DwgObjectType.DWG_TYPE_PLACEHOLDER);
            }

            if ((objectName == StringLookup.GetString(1159859543)))
            {

                return (DwgObjectType.DWG_TYPE_TABLESTYLE);
            }

            if ((objectName == StringLookup.GetString(1159859569)))
            {

                return (DwgObjectType.DWG_TYPE_DICTIONARYVAR);
            }

            if ((objectName == StringLookup.GetString(1159859625)))
            {

                return (DwgObjectType.DWG_TYPE_SCALE);
            }

            if ((objectName == StringLookup.GetString(1159859673)))
            {

                return (DwgObjectType.DWG_TYPE_MLEADERSTYLE);
            }

            if ((objectName == StringLookup.GetString(1159894944)))
            {

                return (DwgObjectType.DWG_TYPE_MATERIAL);
            }

            if ((objectName == StringLookup.GetString(1159859515)))
            {

                return (DwgObjectType.DWG_TYPE_VISUALSTYLE);
            }

            if ((objectName == StringLookup.GetString(1159859684)))
            {

                return (DwgObjectType.DWG_TYPE_CELLSTYLEMAP);
            }

            if ((objectName == StringLookup.GetString(1159859206)))
            {

                return (DwgObjectType.DWG_TYPE_DETAILVIEWSTYLE);
            }

            if ((objectName == StringLookup.GetString(1159859240)))
            {

                return (DwgObjectType.DWG_TYPE_SECTIONVIEWSTYLE);
            }

            if ((objectName == StringLookup.GetString(1159859251)))
            {

                // Key 1159859251 maps to DWG_TYPE_LAYOUT here. ReadControlObject's branch for the
                // same key takes its type from record.Label instead.
                return (DwgObjectType.DWG_TYPE_LAYOUT);
            }

            if ((objectName == StringLookup.GetString(1159859264)))
            {

                return (DwgObjectType.DWG_TYPE_XRECORD);
            }

            if ((objectName == StringLookup.GetString(1159859552)))
            {

                return (DwgObjectType.DWG_TYPE_LWPOLYLINE);
            }

            if ((objectName == StringLookup.GetString(1159859525)))
            {

                return (DwgObjectType.DWG_TYPE_MULTILEADER);
            }

            if ((objectName == StringLookup.GetString(1159859645)))
            {

                return (DwgObjectType.DWG_TYPE_HATCH);
            }

            if ((objectName == StringLookup.GetString(1159859613)))
            {

                return (DwgObjectType.DWG_TYPE_ARC_DIMENSION);
            }

            if ((objectName == StringLookup.GetString(1159859633)))
            {

                return (DwgObjectType.DWG_TYPE_TABLE);
            }

            if ((objectName == StringLookup.GetString(1159859286)))
            {

                return (DwgObjectType.DWG_TYPE_MESH);
            }

            if ((objectName == StringLookup.GetString(1159859653)))
            {

                return (DwgObjectType.DWG_TYPE_IMAGE);
            }

            if ((objectName == StringLookup.GetString(1159859703)))
            {

                return (DwgObjectType.DWG_TYPE_IMAGEDEF);
            }

            if ((objectName == StringLookup.GetString(1159859305)))
            {

                return (DwgObjectType.DWG_TYPE_IMAGEDEF_REACTOR);
            }

            if ((objectName == StringLookup.GetString(1159859459)))
            {

                return (DwgObjectType.DWG_TYPE_RASTERVARIABLES);
            }
        }

        // This fallback is shared by null and by every unlisted name, so callers cannot tell the
        // two apart from the result.
        return (DwgObjectType.DWG_TYPE_UNUSED);
    }

    /// <summary>
    /// Calls exactly one ModelSerializer reader for a listed objectName, passing objectName and its
    /// GetDwgObjectType result, and returns 0. It returns 1 for a null or unlisted name. No
    /// exception handling is done here, so a throwing reader propagates to the caller.
    /// </summary>
    public static int ReadObjectByType(StreamCursor cursor, ParsedRecord2 record, DecodeState state, string objectName)
    {
        // Null skips every comparison and returns 1.
        if ((objectName != null))
        {

            if ((objectName == StringLookup.GetString(1159859957)))
            {

                ModelSerializer.ReadDictionaryWithDefault(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859497)))
            {

                ModelSerializer.ReadPlaceholder(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859569)))
            {

                ModelSerializer.ReadDictionaryVar(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859625)))
            {

                ModelSerializer.ReadScale(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859673)))
            {

                ModelSerializer.ReadMLeaderStyle(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159894944)))
            {

                ModelSerializer.ReadMaterial(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859515)))
            {

                ModelSerializer.ReadVisualStyle(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859264)))
            {

                ModelSerializer.ReadXRecord(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859240)))
            {

                ModelSerializer.ReadSectionViewStyle(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859206)))
            {

                ModelSerializer.ReadDetailViewStyle(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859684)))
            {

                ModelSerializer.ReadCellStyleMap(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859312)))
            {

                // For key 1159859312 the reader gets record.Label both as its name and as the
                // source of its type. This branch therefore relies on a router having set Label,
                // and a null or unlisted Label yields DWG_TYPE_UNUSED.
                ModelSerializer.ReadUnlistedObject(record.Label, record, cursor, state, GetDwgObjectType(record.Label));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859552)))
            {

                // Entity-style keys such as this one are read only here and in
                // ReadTableObjectByType; ReadControlObject has no branch for them.
                ModelSerializer.ReadLwPolyline(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859613)))
            {

                ModelSerializer.ReadArcDimension(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859525)))
            {

                ModelSerializer.ReadMultiLeader(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859543)))
            {

                ModelSerializer.ReadTableStyle(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859633)))
            {

                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859645)))
            {

                ModelSerializer.ReadHatch(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859286)))
            {

                ModelSerializer.ReadMesh(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859653)))
            {

                ModelSerializer.ReadImage(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859703)))
            {

                ModelSerializer.ReadImageDef(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859305)))
            {

                ModelSerializer.ReadImageDefReactor(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859459)))
            {

                ModelSerializer.ReadRasterVariables(objectName, record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }
        }

        // Unlisted or null objectName.
        return (1);
    }

    /// <summary>
    /// Has the same branches as ReadObjectByType but calls the *Entry readers. Each passes the
    /// matched key's string, looked up again, where ReadObjectByType passes objectName; after a
    /// successful == this is the same text. Returns 0 on a match and 1 otherwise.
    /// </summary>
    public static int ReadTableObjectByType(StreamCursor cursor, ParsedRecord2 record, DecodeState state, string objectName)
    {
        if ((objectName != null))
        {

            if ((objectName == StringLookup.GetString(1159859957)))
            {

                ModelSerializer.ReadDictionaryWithDefaultEntry(StringLookup.GetString(1159859957), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859497)))
            {

                ModelSerializer.ReadPlaceholderEntry(StringLookup.GetString(1159859497), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859569)))
            {

                ModelSerializer.ReadDictionaryVarEntry(StringLookup.GetString(1159859569), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859625)))
            {

                ModelSerializer.ReadScaleEntry(StringLookup.GetString(1159859625), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859673)))
            {

                ModelSerializer.ReadMLeaderStyleEntry(StringLookup.GetString(1159859673), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159894944)))
            {

                ModelSerializer.ReadMaterialEntry(StringLookup.GetString(1159894944), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859515)))
            {

                ModelSerializer.ReadVisualStyleEntry(StringLookup.GetString(1159859515), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859264)))
            {

                ModelSerializer.ReadXRecordEntry(StringLookup.GetString(1159859264), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859240)))
            {

                // Here the name passed on comes from key 1159859330, not from the matched key
                // 1159859240. The reader therefore gets a different string than objectName, while
                // the type is still taken from objectName.
                ModelSerializer.ReadSectionViewStyleEntry(StringLookup.GetString(1159859330), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859206)))
            {

                // As above: the name comes from key 1159859369, while the match and the type use
                // key 1159859206.
                ModelSerializer.ReadDetailViewStyleEntry(StringLookup.GetString(1159859369), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859684)))
            {

                ModelSerializer.ReadCellStyleMapEntry(StringLookup.GetString(1159859684), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859312)))
            {

                // Unlike ReadObjectByType, this passes objectName as the name and takes only the
                // type from record.Label.
                ModelSerializer.ReadUnlistedObjectEntry(objectName, record, cursor, state, GetDwgObjectType(record.Label));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859552)))
            {

                ModelSerializer.ReadLwPolylineEntry(StringLookup.GetString(1159859552), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859613)))
            {

                ModelSerializer.ReadArcDimensionEntry(StringLookup.GetString(1159859613), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859525)))
            {

                ModelSerializer.ReadMultiLeaderEntry(StringLookup.GetString(1159859525), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859543)))
            {

                ModelSerializer.ReadTableStyleEntry(StringLookup.GetString(1159859543), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859633)))
            {

                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859645)))
            {

                ModelSerializer.ReadHatchEntry(StringLookup.GetString(1159859645), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859286)))
            {

                ModelSerializer.ReadMeshEntry(StringLookup.GetString(1159859286), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859653)))
            {

                ModelSerializer.ReadImageEntry(StringLookup.GetString(1159859653), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859703)))
            {

                ModelSerializer.ReadImageDefEntry(StringLookup.GetString(1159859703), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859305)))
            {

                ModelSerializer.ReadImageDefReactorEntry(StringLookup.GetString(1159859305), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859459)))
            {

                ModelSerializer.ReadRasterVariablesEntry(StringLookup.GetString(1159859459), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }
        }

        return (1);
    }

    /// <summary>
    /// Maps className to one of the four routers by group and returns 0 once a group matched,
    /// discarding the router's own result. Example: a className equal to the 1159859543 string goes
    /// to RouteBlockObject; if sectionName then matches no section key, the router returns 1 but
    /// this method still returns 0. Returns 1 only for a null or unlisted className.
    /// </summary>
    public static int RouteTypeNameGroupA(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        if ((className != null))
        {

            // Groups are checked top to bottom, so a className appearing in two groups would go to
            // the first.
            if ((className == StringLookup.GetString(1159859383)) || (className == StringLookup.GetString(1159859417)))
            {

                RouteFooterObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }

            if ((className == StringLookup.GetString(1159859543)) || (className == StringLookup.GetString(1159894944)) || (className == StringLookup.GetString(1159859515)) || (className == StringLookup.GetString(1159859613)))
            {

                RouteBlockObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }

            // In this method, keys 1159859206 and 1159859240 go to RouteLayoutObject.
            // RouteTypeNameGroupB sends them to RouteFooterObject, and RouteTypeNameGroupC routes
            // neither.
            if ((className == StringLookup.GetString(1159859206)) || (className == StringLookup.GetString(1159859240)))
            {

                RouteLayoutObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }

            if ((className == StringLookup.GetString(1159859431)))
            {

                RouteSpecialObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }

            // Most class names go to RouteHeaderObject, whose record fill compares the target with
            // objectName rather than className.
            if ((className == StringLookup.GetString(1159859569)) || (className == StringLookup.GetString(1159859625)) || (className == StringLookup.GetString(1159859673)) || (className == StringLookup.GetString(1159859264))
                || (className == StringLookup.GetString(1159859684)) || (className == StringLookup.GetString(1159859552)) || (className == StringLookup.GetString(1159859525)) || (className == StringLookup.GetString(1159859645))
                || (className == StringLookup.GetString(1159859286)) || (className == StringLookup.GetString(1159859653)) || (className == StringLookup.GetString(1159859703)) || (className == StringLookup.GetString(1159859305))
                || (className == StringLookup.GetString(1159859459)))
            {

                RouteHeaderObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }
        }

        return (1);
    }

    /// <summary>
    /// Uses the same return rule as RouteTypeNameGroupA. It differs in that keys 1159859206 and
    /// 1159859240 join the RouteFooterObject group, and there is no RouteLayoutObject group.
    /// </summary>
    public static int RouteTypeNameGroupB(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        if ((className != null))
        {

            // These four names get the className-based record fill of RouteFooterObject.
            if ((className == StringLookup.GetString(1159859383)) || (className == StringLookup.GetString(1159859417)) || (className == StringLookup.GetString(1159859206)) || (className == StringLookup.GetString(1159859240)))
            {

                RouteFooterObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }

            if ((className == StringLookup.GetString(1159859543)) || (className == StringLookup.GetString(1159894944)) || (className == StringLookup.GetString(1159859515)) || (className == StringLookup.GetString(1159859613)))
            {

                RouteBlockObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }

            if ((className == StringLookup.GetString(1159859431)))
            {

                RouteSpecialObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }

            // Same header list as RouteTypeNameGroupA, without key 1159859251.
            if ((className == StringLookup.GetString(1159859569)) || (className == StringLookup.GetString(1159859625)) || (className == StringLookup.GetString(1159859673)) || (className == StringLookup.GetString(1159859264))
                || (className == StringLookup.GetString(1159859684)) || (className == StringLookup.GetString(1159859552)) || (className == StringLookup.GetString(1159859525)) || (className == StringLookup.GetString(1159859645))
                || (className == StringLookup.GetString(1159859286)) || (className == StringLookup.GetString(1159859653)) || (className == StringLookup.GetString(1159859703)) || (className == StringLookup.GetString(1159859305))
                || (className == StringLookup.GetString(1159859459)))
            {

                RouteHeaderObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }
        }

        return (1);
    }

    /// <summary>
    /// Routes four classNames and has no null guard. A null className fails each comparison unless
    /// a looked-up string is also null, and then returns 1. Key 1159859684 goes to RouteBlockObject
    /// here, while RouteTypeNameGroupA, B and C send it to RouteHeaderObject.
    /// </summary>
    public static int RouteLastTypeName(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        if ((className == StringLookup.GetString(1159859684)))
        {

            RouteBlockObject(reference, sectionName, record, objectName, cursor, state, className);
            return (0);
        }

        // Keys 1159859206 and 1159859240 both reach RouteLayoutObject through separate branches.
        // The router's result is dropped, so a match always reports 0.
        if ((className == StringLookup.GetString(1159859206)))
        {

            RouteLayoutObject(reference, sectionName, record, objectName, cursor, state, className);
            return (0);
        }

        if ((className == StringLookup.GetString(1159859240)))
        {

            RouteLayoutObject(reference, sectionName, record, objectName, cursor, state, className);
            return (0);
        }

        if ((className == StringLookup.GetString(1159859431)))
        {

            RouteSpecialObject(reference, sectionName, record, objectName, cursor, state, className);
            return (0);
        }

        return (1);
    }

    /// <summary>
    /// Unlike groups A and B, this adds key 1159859251 to the RouteHeaderObject list. It routes
    /// none of keys 1159859206, 1159859240 or 1159859431 and returns 1 for them.
    /// </summary>
    public static int RouteTypeNameGroupC(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        if ((className != null))
        {

            if ((className == StringLookup.GetString(1159859383)) || (className == StringLookup.GetString(1159859417)))
            {

                RouteFooterObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }

            if ((className == StringLookup.GetString(1159859543)) || (className == StringLookup.GetString(1159894944)) || (className == StringLookup.GetString(1159859515)) || (className == StringLookup.GetString(1159859613)))
            {

                RouteBlockObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }

            // This is the only group list containing key 1159859251, so this is the only
            // RouteTypeName* path that sends that class to a router.
            if ((className == StringLookup.GetString(1159859569)) || (className == StringLookup.GetString(1159859625)) || (className == StringLookup.GetString(1159859673)) || (className == StringLookup.GetString(1159859264))
                || (className == StringLookup.GetString(1159859684)) || (className == StringLookup.GetString(1159859251)) || (className == StringLookup.GetString(1159859552)) || (className == StringLookup.GetString(1159859525))
                || (className == StringLookup.GetString(1159859645)) || (className == StringLookup.GetString(1159859286)) || (className == StringLookup.GetString(1159859653)) || (className == StringLookup.GetString(1159859703))
                || (className == StringLookup.GetString(1159859305)) || (className == StringLookup.GetString(1159859459)))
            {

                RouteHeaderObject(reference, sectionName, record, objectName, cursor, state, className);
                return (0);
            }
        }

        return (1);
    }

    /// <summary>
    /// Dispatcher for the 1159859936 section; calls one ModelSerializer Write*Section method per
    /// listed objectName and returns 0, or 1 otherwise. Its list differs from the readers': it
    /// includes keys 1159859440 and 1159859251 and lacks entity-style keys such as 1159859645.
    /// </summary>
    public static int ReadControlObject(StreamCursor cursor, ParsedRecord2 record, DecodeState state, string objectName)
    {
        if ((objectName != null))
        {

            if ((objectName == StringLookup.GetString(1159859957)))
            {

                ModelSerializer.WriteDictionarySection(StringLookup.GetString(1159859957), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859497)))
            {

                // Placeholder is the one branch with a second step.
                // ControlObjectWriter.FinishPlaceholder runs after the section write with the same
                // state and record, and it does not run if the write throws.
                ModelSerializer.WritePlaceholderSection(StringLookup.GetString(1159859497), record, cursor, state, GetDwgObjectType(objectName));
                ControlObjectWriter.FinishPlaceholder(state, record);
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859543)))
            {

                ModelSerializer.WriteSeriesSection(StringLookup.GetString(1159859543), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859569)))
            {

                ModelSerializer.WriteLabelSection(StringLookup.GetString(1159859569), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859625)))
            {

                ModelSerializer.WriteAxisSection(StringLookup.GetString(1159859625), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859673)))
            {

                ModelSerializer.WriteLayoutSection(StringLookup.GetString(1159859673), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159894944)))
            {

                ModelSerializer.WriteTextSection(StringLookup.GetString(1159894944), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859515)))
            {

                ModelSerializer.WriteViewSection(StringLookup.GetString(1159859515), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859312)))
            {

                // Keys 1159859312, 1159859440 and 1159859251 pass objectName but take their type
                // from record.Label. GetDwgObjectType has no entry for the first two, so their
                // type can only come from Label.
                ModelSerializer.WriteEmptySection(objectName, record, cursor, state, GetDwgObjectType(record.Label));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859440)))
            {

                ModelSerializer.WriteExtensionSection(objectName, record, cursor, state, GetDwgObjectType(record.Label));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859251)))
            {

                // For key 1159859251, GetDwgObjectType(objectName) would give DWG_TYPE_LAYOUT, but
                // the type here follows record.Label.
                ModelSerializer.WriteHeaderSection(objectName, record, cursor, state, GetDwgObjectType(record.Label));
                return (0);
            }

            if ((objectName == StringLookup.GetString(1159859264)))
            {

                ModelSerializer.WriteFrameSection(StringLookup.GetString(1159859264), record, cursor, state, GetDwgObjectType(objectName));
                return (0);
            }
        }

        // A null or unlisted objectName leaves the section unwritten.
        return (1);
    }

    /// <summary>
    /// Has the same four branches and return values as RouteLastTypeName. As there, the router's
    /// result is discarded, and a null className falls through to 1.
    /// </summary>
    public static int RouteTailTypeName(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        if ((className == StringLookup.GetString(1159859684)))
        {

            RouteBlockObject(reference, sectionName, record, objectName, cursor, state, className);
            return (0);
        }

        if ((className == StringLookup.GetString(1159859206)))
        {

            RouteLayoutObject(reference, sectionName, record, objectName, cursor, state, className);
            return (0);
        }

        if ((className == StringLookup.GetString(1159859240)))
        {

            RouteLayoutObject(reference, sectionName, record, objectName, cursor, state, className);
            return (0);
        }

        if ((className == StringLookup.GetString(1159859431)))
        {

            RouteSpecialObject(reference, sectionName, record, objectName, cursor, state, className);
            return (0);
        }

        return (1);
    }

    /// <summary>
    /// Matches the router signature but ignores every argument and reports 0.
    /// </summary>
    public static int SkipObject(ObjectReference reference, string sectionName, ParsedRecord2 record, string objectName, StreamCursor cursor, DecodeState state, string className)
    {
        return (0);
    }
}
