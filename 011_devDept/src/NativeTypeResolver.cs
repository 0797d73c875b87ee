/*
 * Resolves field layouts by name from caller-supplied dictionaries and writes values into fields
 * of RecordSet2 and other objects through reflection. Each TrySetField overload finds the
 * FieldLayout stored under the argument name and takes the RecordSet2 from the font file's
 * VerticalData. It reflects the public RecordSet2 field of that same name and passes everything,
 * with CharMap.Version, to the SetFieldValue overload for the value's type. SetFieldValue branches
 * on the layout's Alignment, TypeName and Flags and on the format version. Depending on the branch
 * it stores the value as is, pads or converts it first, appends its text to the static
 * PrimitiveReader, or returns without writing. TryBindObjectField and TryBindField resolve an
 * entry through BlockHeaderLocator and report whether a matching layout exists, and TryBindField
 * may also copy a reference id out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

internal sealed partial class NativeTypeResolver
{
    /// <summary>
    /// Returns true unconditionally. The TrySetField overloads and TryBindField run their argument
    /// guards only when this returns false, while TryBindObjectField runs its guard only when it
    /// returns true, so this one value decides which methods check their inputs.
    /// </summary>
    public static bool IsCheckEnabled()
    {
        return true;
    }

    /// <summary>
    /// Gets the layout array stored under argumentName and scans it in order, returning the first
    /// FieldLayout whose Name TextUtilities.IsEqual accepts against entityName; a later layout with
    /// the same Name is never reached. Returns null when there is no cache entry, when its Fields
    /// is null, or when nothing matches.
    /// </summary>
    public static NativeTypeResolver.FieldLayout FindMatchingField(string argumentName, string entityName, Dictionary<string, NativeTypeResolver.CacheEntry> allEntitiesRelInfo)
    {
        NativeTypeResolver.FieldLayout[] fields = GetFieldArray(argumentName, allEntitiesRelInfo);
        if (fields != null)
        {
            // Linear scan over every layout of the entry; the cost grows with the number of fields
            // in it.
            for (int i = 0; i < fields.Length; i++)
            {
                NativeTypeResolver.FieldLayout field = fields[i];
                if ((field.Name != null) || (field.Name != string.Empty))
                {
                    // Matching follows the rules of TextUtilities.IsEqual rather than the ordinal
                    // == used elsewhere in this class.
                    if (TextUtilities.IsEqual(field.Name, entityName))
                    {
                        return field;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Hands the name to FindCacheEntry and returns that entry's Fields, or null when no entry was
    /// found, so callers must treat null as having no layouts.
    /// </summary>
    public static NativeTypeResolver.FieldLayout[] GetFieldArray(string argumentName, Dictionary<string, NativeTypeResolver.CacheEntry> allEntitiesRelInfo)
    {
        NativeTypeResolver.CacheEntry entry = NativeTypeResolver.FindCacheEntry(argumentName, allEntitiesRelInfo);
        if (entry == null)
        {
            return null;
        }
        return entry.Fields;
    }

    /// <summary>
    /// Plain dictionary lookup: TryGetValue leaves layout null on a miss, so an unknown entityName
    /// yields null instead of throwing; a null entityName makes TryGetValue throw
    /// ArgumentNullException.
    /// </summary>
    public static NativeTypeResolver.FieldLayout LookupField(string entityName, Dictionary<string, NativeTypeResolver.FieldLayout> specEntityRelInfo)
    {
        NativeTypeResolver.FieldLayout layout = null;
        specEntityRelInfo.TryGetValue(entityName, out layout);
        return layout;
    }

    //Setter Functions
    public static bool TrySetField(FontFile nativeInstance, string argumentName, ref double argument, bool isEntsPlanned, Dictionary<string, NativeTypeResolver.FieldLayout> allEntitiesRelInfo)
    {
        // This guard runs only when IsCheckEnabled returns false; with the value it returns here,
        // a null nativeInstance or a zero argument is not rejected and execution goes straight to
        // the dictionary lookup.
        if (!NativeTypeResolver.IsCheckEnabled())
        {
            if ((nativeInstance == null) || (argumentName == string.Empty) || (argument == 0))
            {
                return false;
            }
        }
        NativeTypeResolver.FieldLayout layout = null;
        // The dictionary key is the argument name, and the same name is used below to reflect the
        // RecordSet2 field, so keys and public RecordSet2 field names must line up.
        allEntitiesRelInfo.TryGetValue(argumentName, out layout);
        if (layout != null)
        {
            RecordSet2 record = nativeInstance.VerticalData;
            // GetField finds only a public instance field named exactly argumentName and returns
            // null when there is none; any SetFieldValue path that then calls SetValue throws
            // NullReferenceException. CharMap.Version is what selects the version-dependent
            // branches.
            NativeTypeResolver.SetFieldValue(typeof(RecordSet2).GetField(argumentName), record, layout, nativeInstance.CharMap.Version, ref argument, isEntsPlanned);
            // True means a layout was found and SetFieldValue ran, not that the field changed:
            // several SetFieldValue paths return without writing anything.
            return true;
        }

        // No layout registered under this name, so nothing is touched.
        return false;
    }

    public static bool TrySetField(FontFile nativeInstance, string argumentName, ref string argument, bool isEntsPlanned, Dictionary<string, NativeTypeResolver.FieldLayout> allEntitiesRelInfo)
    {
        if (!NativeTypeResolver.IsCheckEnabled())
        {
            // Empty is tested before null; both == comparisons on strings are valid when argument
            // is null.
            if ((nativeInstance == null) || (argumentName == string.Empty) || (argument == string.Empty) || (argument == null))
            {
                return false;
            }
        }
        NativeTypeResolver.FieldLayout layout = null;
        allEntitiesRelInfo.TryGetValue(argumentName, out layout);
        if (layout != null)
        {
            RecordSet2 record = nativeInstance.VerticalData;
            // The string is passed by ref, so the string SetFieldValue overload works on the
            // caller's variable.
            NativeTypeResolver.SetFieldValue(typeof(RecordSet2).GetField(argumentName), record, layout, nativeInstance.CharMap.Version, ref argument, isEntsPlanned);
            return true;
        }

        return false;
    }

    public static bool TrySetField(FontFile nativeInstance, string argumentName, ref long argument, bool isEntsPlanned, Dictionary<string, NativeTypeResolver.FieldLayout> allEntitiesRelInfo)
    {
        if (!NativeTypeResolver.IsCheckEnabled())
        {
            // Same flow as the double overload; the long SetFieldValue overload narrows the value
            // to the target field's integer type and can change the caller's variable.
            if ((nativeInstance == null) || (argumentName == string.Empty) || (argument == 0))
            {
                return false;
            }
        }
        NativeTypeResolver.FieldLayout layout = null;
        allEntitiesRelInfo.TryGetValue(argumentName, out layout);
        if (layout != null)
        {
            RecordSet2 record = nativeInstance.VerticalData;
            NativeTypeResolver.SetFieldValue(typeof(RecordSet2).GetField(argumentName), record, layout, nativeInstance.CharMap.Version, ref argument, isEntsPlanned);
            return true;
        }

        return false;
    }
    /// <summary>
    /// Frame2 is passed by value, which selects the SetFieldValue overload that takes a RecordSet2
    /// target and a Frame2.
    /// </summary>
    public static bool TrySetField(FontFile nativeInstance, string argumentName, Frame2 argument, bool isEntsPlanned, Dictionary<string, NativeTypeResolver.FieldLayout> allEntitiesRelInfo)
    {
        if (!NativeTypeResolver.IsCheckEnabled())
        {
            if ((nativeInstance == null) || (argumentName == string.Empty) || (argument == null))
            {
                return false;
            }
        }
        NativeTypeResolver.FieldLayout layout = null;
        allEntitiesRelInfo.TryGetValue(argumentName, out layout);
        if (layout != null)
        {
            RecordSet2 record = nativeInstance.VerticalData;
            NativeTypeResolver.SetFieldValue(typeof(RecordSet2).GetField(argumentName), record, layout, nativeInstance.CharMap.Version, argument, isEntsPlanned);
            return true;
        }

        return false;
    }

    public static bool TrySetField(FontFile nativeInstance, string argumentName, ref ScaledSample argument, bool isEntsPlanned, Dictionary<string, NativeTypeResolver.FieldLayout> allEntitiesRelInfo)
    {
        if (!NativeTypeResolver.IsCheckEnabled())
        {
            // An argument equal to default(ScaledSample) counts as empty in this guard.
            if ((nativeInstance == null) || (argumentName == string.Empty) || (argument.Equals(default(ScaledSample))))
            {
                return false;
            }
        }
        NativeTypeResolver.FieldLayout layout = null;
        allEntitiesRelInfo.TryGetValue(argumentName, out layout);
        if (layout != null)
        {
            RecordSet2 record = nativeInstance.VerticalData;
            NativeTypeResolver.SetFieldValue(typeof(RecordSet2).GetField(argumentName), record, layout, nativeInstance.CharMap.Version, ref argument, isEntsPlanned);
            return true;
        }

        return false;
    }

    /// <summary>
    /// TextStyle2 is passed by value and routed to the TextStyle2 SetFieldValue overload.
    /// </summary>
    public static bool TrySetField(FontFile nativeInstance, string argumentName, TextStyle2 argument, bool isEntsPlanned, Dictionary<string, NativeTypeResolver.FieldLayout> allEntitiesRelInfo)
    {
        if (!NativeTypeResolver.IsCheckEnabled())
        {
            if ((nativeInstance == null) || (argumentName == string.Empty) || (argument == null))
            {
                return false;
            }
        }
        NativeTypeResolver.FieldLayout layout = null;
        allEntitiesRelInfo.TryGetValue(argumentName, out layout);
        if (layout != null)
        {
            RecordSet2 record = nativeInstance.VerticalData;
            NativeTypeResolver.SetFieldValue(typeof(RecordSet2).GetField(argumentName), record, layout, nativeInstance.CharMap.Version, argument, isEntsPlanned);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Passing the vector by ref selects the RecordSet2 overload taking ref Vector33, not the
    /// object-target overload that takes Vector33 by value.
    /// </summary>
    public static bool TrySetField(FontFile nativeInstance, string argumentName, ref Vector33 argument, bool isEntsPlanned, Dictionary<string, NativeTypeResolver.FieldLayout> allEntitiesRelInfo)
    {
        if (!NativeTypeResolver.IsCheckEnabled())
        {
            if ((nativeInstance == null) || (argumentName == string.Empty) || (argument.Equals(default(Vector33))))
            {
                return false;
            }
        }
        NativeTypeResolver.FieldLayout layout = null;
        allEntitiesRelInfo.TryGetValue(argumentName, out layout);
        if (layout != null)
        {
            RecordSet2 record = nativeInstance.VerticalData;
            NativeTypeResolver.SetFieldValue(typeof(RecordSet2).GetField(argumentName), record, layout, nativeInstance.CharMap.Version, ref argument, isEntsPlanned);
            return true;
        }

        return false;

    }

    /// <summary>
    /// Same flow as the other setters, routed to the ref Vector2d overload of SetFieldValue.
    /// </summary>
    public static bool TrySetField(FontFile nativeInstance, string argumentName, ref Vector2d argument, bool isEntsPlanned, Dictionary<string, NativeTypeResolver.FieldLayout> allEntitiesRelInfo)
    {
        if (!NativeTypeResolver.IsCheckEnabled())
        {
            if ((nativeInstance == null) || (argumentName == string.Empty) || (argument.Equals(default(Vector2d))))
            {
                return false;
            }
        }
        NativeTypeResolver.FieldLayout layout = null;
        allEntitiesRelInfo.TryGetValue(argumentName, out layout);
        if (layout != null)
        {
            RecordSet2 record = nativeInstance.VerticalData;
            NativeTypeResolver.SetFieldValue(typeof(RecordSet2).GetField(argumentName), record, layout, nativeInstance.CharMap.Version, ref argument, isEntsPlanned);
            return true;
        }

        return false;

    }

    /// <summary>
    /// Same flow, routed to the ref Point2D3 overload of SetFieldValue.
    /// </summary>
    public static bool TrySetField(FontFile nativeInstance, string argumentName, ref Point2D3 argument, bool isEntsPlanned, Dictionary<string, NativeTypeResolver.FieldLayout> allEntitiesRelInfo)
    {
        if (!NativeTypeResolver.IsCheckEnabled())
        {
            if ((nativeInstance == null) || (argumentName == string.Empty) || (argument.Equals(default(Vector2d))))
            {
                return false;
            }
        }
        NativeTypeResolver.FieldLayout layout = null;
        allEntitiesRelInfo.TryGetValue(argumentName, out layout);
        if (layout != null)
        {
            RecordSet2 record = nativeInstance.VerticalData;
            NativeTypeResolver.SetFieldValue(typeof(RecordSet2).GetField(argumentName), record, layout, nativeInstance.CharMap.Version, ref argument, isEntsPlanned);
            return true;
        }

        return false;

    }

    // Internal Helper Functions
    public static void SetFieldValue(FieldInfo gzzFieldInfo, RecordSet2 gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, ref double gzzArgument, bool isEntsPlanned)
    {
        // Alignment chooses the strategy: non-zero goes through the padded-text and
        // version-dependent paths below, zero writes the double directly unless TypeName and
        // version rule it out.
        if (relGzzInfo.Alignment != 0)
        {
            if (gzzArgument == 0)
            {
                char[] tempArray = Convert.ToString(gzzArgument).ToCharArray();
                if (tempArray.Length != relGzzInfo.Length)
                {
                    // Array.Resize pads with '\0' when it grows the array and drops trailing
                    // characters when it shrinks it; a negative Length after the int cast makes
                    // Resize throw.
                    Array.Resize<char>(ref tempArray, (int)relGzzInfo.Length);
                }
                // A boxed double is stored, so the target field must be double-typed or SetValue
                // throws ArgumentException.
                gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToDouble(new string(tempArray)));
            }
            else
            {
                // For a non-zero value the field is not assigned in this branch. To reach
                // PrimitiveReader, TypeName must not contain resource string 922927653, Flags must
                // be non-zero and the version must be Ifc4 or later. Example: Flags 0 passes the
                // outer test but fails the inner one, so the call returns having done nothing.
                if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) && ((relGzzInfo.Flags == 0) || (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                    {
                        if (isEntsPlanned)
                        {
                            // With isEntsPlanned set, the value's default ToString text is
                            // appended to the shared PrimitiveReader instead of being stored;
                            // double.ToString uses the current culture, so the decimal separator
                            // can vary.
                            PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                            return;
                        }
                        else
                        {
                            if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                            {
                                int index = 0;
                                {
                                    char[] chars = gzzArgument.ToString().ToCharArray();
                                    for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                    {
                                    }
                                }
                            }

                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Alignment zero stores the double unchanged unless TypeName contains resource string
            // 922927548 and the version is below Ifc2x3, in which case nothing is written.
            if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) || (gzzIfcSchemaVersion >= FormatVersion.Ifc2x3))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
        }
    }

    public static void SetFieldValue(FieldInfo gzzFieldInfo, RecordSet2 gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, ref string gzzArgument, bool isEntsPlanned)
    {
        if (relGzzInfo.Alignment != 0)
        {
            // A null or empty value becomes Length '\0' characters, which are passed by reference
            // to TextUtilities.TrimNulls before the resulting string is stored; the early return
            // keeps empty input away from the version checks below.
            if ((gzzArgument == string.Empty) || (gzzArgument == null))
            {
                // The ?? keeps ToCharArray from being called on null.
                char[] tempArray = (gzzArgument ?? string.Empty).ToCharArray();
                if (tempArray.Length != relGzzInfo.Length)
                {
                    Array.Resize<char>(ref tempArray, (int)relGzzInfo.Length);
                }
                TextUtilities.TrimNulls(ref tempArray);
                gzzFieldInfo.SetValue(gzzNativeInstance, new string(tempArray));
                return;
            }
            // This test is the exact complement of the outer test in the numeric overloads: a
            // TypeName containing resource string 922927653, or non-zero Flags before Ifc4, stores
            // the string unchanged.
            if ((relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) || ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion < FormatVersion.Ifc4)))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
            else
            {
                // Otherwise only non-zero Flags at Ifc4 or later reach PrimitiveReader; with Flags
                // 0 the method falls through without storing.
                if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    if (isEntsPlanned)
                    {
                        // ToString on a string yields that same string, so its characters are
                        // appended as they are.
                        PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                        return;
                    }
                    else
                    {
                        if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                        {
                            int index = 0;
                            {
                                char[] chars = gzzArgument.ToCharArray();
                                for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                {
                                }
                            }
                        }

                        return;
                    }
                }
            }
        }
        else
        {
            if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) || (gzzIfcSchemaVersion >= FormatVersion.Ifc2x3))
            {
                char[] tempArray = gzzArgument.ToCharArray();
                if (tempArray.Length != relGzzInfo.Length)
                {
                    Array.Resize<char>(ref tempArray, (int)relGzzInfo.Length);
                }
                // The stored value is a boxed double, so the target field must be double-typed.
                gzzFieldInfo.SetValue(gzzNativeInstance,
                                     Convert.ToDouble(new string(tempArray)));
            }
        }
    }

    public static void SetFieldValue(FieldInfo gzzFieldInfo, RecordSet2 gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, ref long gzzArgument, bool isEntsPlanned)
    {
        if (relGzzInfo.Alignment != 0)
        {
            // Zero is turned into "0", fitted to Length and parsed with Convert.ToUInt32, so the
            // field must accept a uint; with Length 0 the string is empty and parsing throws
            // FormatException.
            if (gzzArgument == 0)
            {
                char[] tempArray = Convert.ToString(gzzArgument).ToCharArray();
                if (tempArray.Length != relGzzInfo.Length)
                {
                    Array.Resize<char>(ref tempArray, (int)relGzzInfo.Length);
                }
                gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToUInt32(new string(tempArray)));
            }
            else
            {
                // Same two-stage test as the double overload: a non-zero value is never stored
                // here, and only the case with Flags set, Ifc4 or later and isEntsPlanned appends
                // its digits to PrimitiveReader.
                if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) && ((relGzzInfo.Flags == 0) || (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                    {
                        if (isEntsPlanned)
                        {
                            PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                            return;
                        }
                        else
                        {
                            if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                            {
                                int index = 0;
                                {
                                    char[] chars = gzzArgument.ToString().ToCharArray();
                                    for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                    {
                                    }
                                }
                            }

                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // The value is written only when TypeName lacks resource string 922927548 or the
            // version is Ifc2x3 or later.
            if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) || (gzzIfcSchemaVersion >= FormatVersion.Ifc2x3))
            {
                // The field type's Name is compared with resource strings in turn to pick a
                // conversion: UInt16, UInt32, UInt64, Char, Int16, and otherwise the long is boxed
                // unchanged. These Convert calls are checked, so out-of-range input throws
                // OverflowException; for example 70000 in the UInt16 case throws.
                if (gzzFieldInfo.FieldType.Name == StringResources.GetString(922969372))
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToUInt16(gzzArgument));
                else if (gzzFieldInfo.FieldType.Name == StringResources.GetString(922969359))
                {
                    // Only the UInt32 case clamps: -5 becomes 0 before conversion, and because the
                    // argument is ref, the caller's variable also ends up 0.
                    if (gzzArgument < 0)
                        gzzArgument = 0;

                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToUInt32(gzzArgument));
                }
                else if (gzzFieldInfo.FieldType.Name == StringResources.GetString(922969346))
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToUInt64(gzzArgument));
                else if (gzzFieldInfo.FieldType.Name == StringResources.GetString(922969333))
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToChar(gzzArgument));
                else if (gzzFieldInfo.FieldType.Name == StringResources.GetString(922969322))
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToInt16(gzzArgument));
                else
                    gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
        }
    }

    public static void SetFieldValue(FieldInfo gzzFieldInfo, RecordSet2 gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, Frame2 gzzArgument, bool isEntsPlanned)
    {
        // A null frame is written straight into the field and clears it. A non-null frame is not
        // stored while Alignment is non-zero; at most its ToString text is appended to
        // PrimitiveReader.
        if (relGzzInfo.Alignment != 0)
        {
            if (gzzArgument == null)
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
            else
            {
                if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) && ((relGzzInfo.Flags == 0) || (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                    {
                        if (isEntsPlanned)
                        {
                            PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                            return;
                        }
                        else
                        {
                            if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                            {
                                int index = 0;
                                {
                                    char[] chars = gzzArgument.ToString().ToCharArray();
                                    for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                    {
                                    }
                                }
                            }

                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Alignment zero stores the frame reference itself unless TypeName contains resource
            // string 922927548 and the version predates Ifc2x3.
            if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) || (gzzIfcSchemaVersion >= FormatVersion.Ifc2x3))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
        }
    }
    public static void SetFieldValue(FieldInfo gzzFieldInfo, ChunkData gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, Frame2 gzzArgument, bool isEntsPlanned)
    {
        // Same decision tree as the RecordSet2 Frame2 overload, but the target is a ChunkData, so
        // the FieldInfo must belong to a type compatible with ChunkData or SetValue throws
        // ArgumentException.
        if (relGzzInfo.Alignment != 0)
        {
            if (gzzArgument == null)
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
            else
            {
                if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) && ((relGzzInfo.Flags == 0) || (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                    {
                        if (isEntsPlanned)
                        {
                            PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                            return;
                        }
                        else
                        {
                            if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                            {
                                int index = 0;
                                {
                                    char[] chars = gzzArgument.ToString().ToCharArray();
                                    for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                    {
                                    }
                                }
                            }

                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Alignment zero stores the frame unless the TypeName and pre-Ifc2x3 version test
            // rules it out.
            if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) || (gzzIfcSchemaVersion >= FormatVersion.Ifc2x3))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
        }
    }

    public static void SetFieldValue(FieldInfo gzzFieldInfo, object gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, object gzzArgument, bool isEntsPlanned)
    {
        // General overload: both target and value are object, so it serves any record type and
        // converts by the field's declared type when Alignment is zero.
        if (relGzzInfo.Alignment != 0)
        {
            // Null is stored directly, clearing the field.
            if (gzzArgument == null)
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
            else
            {
                // Complement of the numeric outer test: a TypeName containing resource string
                // 922927653, or Flags set before Ifc4, stores the value's Convert.ToString text,
                // so the field must be string-typed.
                if ((relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) || ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion < FormatVersion.Ifc4)))
                {
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToString(gzzArgument));
                }
                else
                {
                    // Flags set at Ifc4 or later, with TypeName differing from the resource
                    // string, goes to PrimitiveReader or stores nothing.
                    if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                    {
                        if (isEntsPlanned)
                        {
                            PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                            return;
                        }
                        else
                        {
                            if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                            {
                                int index = 0;
                                {
                                    char[] chars = gzzArgument.ToString().ToCharArray();
                                    for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                    {
                                    }
                                }
                            }

                            return;
                        }
                    }
                    else
                    {
                        // Unlike the typed overloads, the remaining non-zero-Alignment cases store
                        // the value as given, so its runtime type must match the field.
                        gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
                    }
                }
            }
        }
        else
        {
            // TypeName containing resource string 922927548 before Ifc2x3 keeps the raw value;
            // every other case converts to the field's declared type.
            if ((relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) && (gzzIfcSchemaVersion < FormatVersion.Ifc2x3))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
            else
            {
                // Signed targets are clamped instead of overflowing: the value is widened with
                // Convert.ToUInt64 and compared with MaxValue. Example: 40000 into a short stores
                // 32767, while 100 stores 100. A negative argument makes Convert.ToUInt64 throw
                // OverflowException, so this path needs non-negative input.
                if (gzzFieldInfo.FieldType == typeof(short))
                {
                    if (Convert.ToUInt64(gzzArgument) > Convert.ToUInt64(short.MaxValue))
                    {
                        short temp = short.MaxValue;
                        gzzFieldInfo.SetValue(gzzNativeInstance, temp);
                    }
                    else
                        gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToInt16(gzzArgument));
                }
                else if (gzzFieldInfo.FieldType == typeof(int))
                {
                    // Same clamp for int: 3000000000 stores 2147483647, while smaller values go
                    // through Convert.ToInt32.
                    if (Convert.ToUInt64(gzzArgument) > Convert.ToUInt64(int.MaxValue))
                    {
                        int temp = int.MaxValue;
                        gzzFieldInfo.SetValue(gzzNativeInstance, temp);
                    }
                    else
                        gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToInt32(gzzArgument));
                }
                else if (gzzFieldInfo.FieldType == typeof(uint))
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToUInt32(gzzArgument));
                else if (gzzFieldInfo.FieldType == typeof(ushort))
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToUInt16(gzzArgument));
                else if (gzzFieldInfo.FieldType == typeof(double))
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToDouble(gzzArgument));
                else if (gzzFieldInfo.FieldType == typeof(string))
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToString(gzzArgument));
                else if (gzzFieldInfo.FieldType == typeof(char))
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToChar(gzzArgument));
                else if (gzzFieldInfo.FieldType == typeof(Frame2))
                    gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
                else if (gzzFieldInfo.FieldType == typeof(Vector33))
                    gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
                else
                    gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
        }
    }

    public static void SetFieldValue(FieldInfo gzzFieldInfo, object gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, Vector33 gzzArgument, bool isEntsPlanned)
    {
        if (relGzzInfo.Alignment != 0)
        {
            // A vector equal to default(Vector33) is stored as is.
            if (gzzArgument.Equals(default(Vector33)))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
            else
            {
                // Matching layouts store the vector's Convert.ToString text, which requires a
                // string-typed field.
                if ((relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) || ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion < FormatVersion.Ifc4)))
                {
                    gzzFieldInfo.SetValue(gzzNativeInstance, Convert.ToString((object)gzzArgument));
                }
                else if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    // With isEntsPlanned set, the vector's ToString text is appended to
                    // PrimitiveReader and the field keeps its old value.
                    if (isEntsPlanned)
                    {
                        PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                        return;
                    }
                    else
                    {
                        if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                        {
                            int index = 0;
                            {
                                char[] chars = gzzArgument.ToString().ToCharArray();
                                for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                {
                                }
                            }
                        }

                        return;
                    }
                }
                else
                {
                    // Any other non-zero-Alignment case stores the boxed vector.
                    gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
                }
            }
        }
        else
        {
            // With Alignment zero every path stores the boxed vector.
            if ((relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) && (gzzIfcSchemaVersion < FormatVersion.Ifc2x3))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
            else
            {
                if (gzzFieldInfo.FieldType.Name == StringResources.GetString(922969310))
                {
                    gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
                }
                else
                {
                    gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
                }
            }
        }
    }

    public static void SetFieldValue(FieldInfo gzzFieldInfo, RecordSet2 gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, ref ScaledSample gzzArgument, bool isEntsPlanned)
    {
        if (relGzzInfo.Alignment != 0)
        {
            // A default ScaledSample is written into the field unchanged.
            if (gzzArgument.Equals(default(ScaledSample)))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, gzzArgument);
            }
            else
            {
                // A non-default value is not stored while Alignment is non-zero; at most its text
                // is appended to PrimitiveReader under the Flags and Ifc4 condition.
                if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) && ((relGzzInfo.Flags == 0) || (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                    {
                        if (isEntsPlanned)
                        {
                            PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                            return;
                        }
                        else
                        {
                            if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                            {
                                int index = 0;
                                {
                                    char[] chars = gzzArgument.ToString().ToCharArray();
                                    for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                    {
                                    }
                                }
                            }

                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Alignment zero stores the boxed sample unless TypeName contains resource string
            // 922927548 and the version predates Ifc2x3.
            if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) || (gzzIfcSchemaVersion >= FormatVersion.Ifc2x3))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
            }
        }
    }

    public static void SetFieldValue(FieldInfo gzzFieldInfo, RecordSet2 gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, TextStyle2 gzzArgument, bool isEntsPlanned)
    {
        if (relGzzInfo.Alignment != 0)
        {
            // A null style is written through and clears the field.
            if (gzzArgument == null)
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
            }
            else
            {
                // A non-null style is not stored while Alignment is non-zero; only the
                // PrimitiveReader text path can act on it.
                if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) && ((relGzzInfo.Flags == 0) || (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                    {
                        if (isEntsPlanned)
                        {
                            PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                            return;
                        }
                        else
                        {
                            if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                            {
                                int index = 0;
                                {
                                    char[] chars = gzzArgument.ToString().ToCharArray();
                                    for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                    {
                                    }
                                }
                            }

                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // With Alignment zero the style is stored whatever the TypeName and version are.
            if ((relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) && (gzzIfcSchemaVersion < FormatVersion.Ifc2x3))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
            }
            else
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
            }
        }
    }
    public static void SetFieldValue(FieldInfo gzzFieldInfo, RecordSet2 gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, ref Vector33 gzzArgument, bool isEntsPlanned)
    {
        // Same structure as the ScaledSample overload: non-zero Alignment at most appends text to
        // PrimitiveReader.
        if (relGzzInfo.Alignment != 0)
        {
            if (gzzArgument.Equals(default(ScaledSample)))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
            }
            else
            {
                if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) && ((relGzzInfo.Flags == 0) || (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                    {
                        if (isEntsPlanned)
                        {
                            PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                            return;
                        }
                        else
                        {
                            if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                            {
                                int index = 0;
                                {
                                    char[] chars = gzzArgument.ToString().ToCharArray();
                                    for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                    {
                                    }
                                }
                            }

                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Alignment zero stores the boxed vector when the TypeName and version test allows it.
            if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) || (gzzIfcSchemaVersion >= FormatVersion.Ifc2x3))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
            }
        }
    }

    public static void SetFieldValue(FieldInfo gzzFieldInfo, RecordSet2 gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, ref Vector2d gzzArgument, bool isEntsPlanned)
    {
        // Same structure as the other vector overloads, here for a by-ref Vector2d.
        if (relGzzInfo.Alignment != 0)
        {
            if (gzzArgument.Equals(default(ScaledSample)))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
            }
            else
            {
                if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) && ((relGzzInfo.Flags == 0) || (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                    {
                        if (isEntsPlanned)
                        {
                            PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                            return;
                        }
                        else
                        {
                            if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                            {
                                int index = 0;
                                {
                                    char[] chars = gzzArgument.ToString().ToCharArray();
                                    for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                    {
                                    }
                                }
                            }

                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Alignment zero stores the boxed Vector2d when the TypeName and version test allows
            // it.
            if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) || (gzzIfcSchemaVersion >= FormatVersion.Ifc2x3))
            {
                if (gzzFieldInfo.FieldType.Name == StringResources.GetString(922969288))
                {
                    gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
                }
                else
                {
                    gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
                }
            }
        }
    }

    public static void SetFieldValue(FieldInfo gzzFieldInfo, RecordSet2 gzzNativeInstance, NativeTypeResolver.FieldLayout relGzzInfo, FormatVersion gzzIfcSchemaVersion, ref Point2D3 gzzArgument, bool isEntsPlanned)
    {
        // Same structure as the Vector2d overload, here for a by-ref Point2D3.
        if (relGzzInfo.Alignment != 0)
        {
            if (gzzArgument.Equals(default(ScaledSample)))
            {
                gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
            }
            else
            {
                if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927653))) && ((relGzzInfo.Flags == 0) || (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                {
                    if ((TextUtilities.IsNotEqual(relGzzInfo.TypeName, StringResources.GetString(922927653))) && ((relGzzInfo.Flags != 0) && (gzzIfcSchemaVersion >= FormatVersion.Ifc4)))
                    {
                        if (isEntsPlanned)
                        {
                            PrimitiveReader.Append(gzzArgument.ToString().ToCharArray());
                            return;
                        }
                        else
                        {
                            if (!Log2.FeatureFlag43 || (Log2.MinDepth != 2))
                            {
                                int index = 0;
                                {
                                    char[] chars = gzzArgument.ToString().ToCharArray();
                                    for (index = 0; index < chars.Length && chars[index] != 0; index++)
                                    {
                                    }
                                }
                            }

                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Alignment zero stores the boxed point when the TypeName and version test allows it.
            if ((!relGzzInfo.TypeName.Contains(StringResources.GetString(922927548))) || (gzzIfcSchemaVersion >= FormatVersion.Ifc2x3))
            {
                if (gzzFieldInfo.FieldType.Name == StringResources.GetString(922969288))
                {
                    gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
                }
                else
                {
                    gzzFieldInfo.SetValue(gzzNativeInstance, (object)gzzArgument);
                }
            }
        }
    }

    public static bool TryBindObjectField(object entityInfo, string argumentName, string argumentAbsTypeName, object argument, bool isEntsPlanned, Dictionary<string, NativeTypeResolver.CacheEntry> allEntitiesRelInfo)
    {
        // Unlike the setters, this guard does run because IsCheckEnabled returns true: a null
        // entityInfo, a null or empty type name, or a null argument returns false. argumentName is
        // not checked here.
        if (NativeTypeResolver.IsCheckEnabled())
        {
            if ((entityInfo == null) || (argumentAbsTypeName == string.Empty) || (argumentAbsTypeName == null) || (argument == null))
            {
                return false;
            }
        }

        int index = 0;
        // Only a Wrapper is accepted; any other object returns false without a lookup.
        Wrapper wrapper = entityInfo as Wrapper;
        if (wrapper != null)
        {
            // ResolveEntry receives index by reference, starting at 0.
            EntryReference nativeInstanceAndAbsType = BlockHeaderLocator.ResolveEntry(wrapper, ref index);

            // When the resolved entry's Title already contains argumentName, binding is refused; a
            // null entry skips this test. string.Contains throws ArgumentNullException if
            // argumentName is null.
            if ((nativeInstanceAndAbsType != null) && nativeInstanceAndAbsType.Title.Contains(argumentName))
            {
                return false;
            }

            // The result says whether a layout named argumentAbsTypeName exists under
            // argumentName; the method does not write argument into any field.
            NativeTypeResolver.FieldLayout layout = NativeTypeResolver.FindMatchingField(argumentName, argumentAbsTypeName, allEntitiesRelInfo);
            if (layout == null)
            {
                return false;
            }
            return true;
        }
        else
            return false;
    }

    public static bool TryBindField(LayoutBlock placementNativeInstance, string relativeToArgumentName, string relativeToArgumentAbsTypeOrEntityName, ref uint uintLinearPlacementRelTo, NativeTypeResolver.FieldLayout valAllowedType, Dictionary<string, NativeTypeResolver.CacheEntry> allEntitiesRelInfo)
    {
        // This guard runs only when IsCheckEnabled returns false, so with the value it returns, a
        // null placementNativeInstance reaches ResolveEntry.
        if (!NativeTypeResolver.IsCheckEnabled())
        {
            if ((placementNativeInstance == null) || (relativeToArgumentName == string.Empty)  || (relativeToArgumentAbsTypeOrEntityName == string.Empty))
            {
                return false;
            }
        }

        int index = 0;
        EntryReference entry = BlockHeaderLocator.ResolveEntry(placementNativeInstance, ref index);
        // An entry whose Title TextUtilities.IsNotEqual reports as different from
        // relativeToArgumentName rejects the bind; a null entry skips the check.
        if ((entry != null) && (TextUtilities.IsNotEqual(entry.Title, relativeToArgumentName)))
        {
            return false;
        }

        // The layout must exist under relativeToArgumentName with a Name matching
        // relativeToArgumentAbsTypeOrEntityName, or the bind fails.
        NativeTypeResolver.FieldLayout layout = NativeTypeResolver.FindMatchingField(relativeToArgumentName, relativeToArgumentAbsTypeOrEntityName, allEntitiesRelInfo);
        if (layout == null)
        {
            return false;
        }

        if (valAllowedType != null)
        {
            valAllowedType = layout;
        }

        // Only when the type-or-entity name equals resource string 922937778 under ordinal == is
        // the placement's ReferenceId copied to the ref output; otherwise uintLinearPlacementRelTo
        // keeps the caller's value while true is still returned.
        if (relativeToArgumentAbsTypeOrEntityName == StringResources.GetString(922937778))
        {
            uintLinearPlacementRelTo = placementNativeInstance.ReferenceId;
        }
        return true;
    }
}
