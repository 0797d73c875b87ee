/*
 * Provides one shared lookup between numeric message codes and their strings. The static table
 * _dic pairs each code with a string. The private constructor runs once for the singleton and
 * numbers the entries 0, 1, 2 and so on in the dictionary's enumeration order into _sdk, so each
 * entry has a sequential position and its original code. GetName and GetSortOrder look up by
 * position, GetLabel by original code, and IndexOf searches by string and returns a position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class Names : IResourceLookup2
{
    /// <summary>
    /// Keyed by sequential position; each value is the pair of original code and message.
    /// </summary>
    private readonly IReadOnlyDictionary<int, KeyValuePair<int, string>> _sdk;
    private readonly bool _isEnabled;

    private Names()
    {
        var sdk = new Dictionary<int, KeyValuePair<int, string>>();
        var key = 0;

        // Positions follow the order in which _dic enumerates its entries, starting at 0.
        foreach (var kvp in _dic)
        {
            sdk[key++] = kvp;
        }

        _sdk = sdk;
        _isEnabled = true;
    }

    /// <summary>
    /// Codes are neither contiguous nor sorted. The collection initializer calls Add, so a repeated
    /// code here would throw during type initialization.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, string> _dic = new Dictionary<int, string>
    {
        { 0, Strings.UnknownInput },
        { 1, Strings.NullInput },
        { 231, Strings.E_xt_endian_mismatch },
        { 232, Strings.E_xt_version_mismatch },
        { 235, Strings.E_xmt_xt_endian_mismatch },
        { 236, Strings.E_xmt_kernel_mismatch },
        { 237, Strings.E_xmt_version_too_old },
        { 238, Strings.E_xmt_xt_version_mismatch },
        { 13, Strings.E_invalid_body_type },
        { 14, Strings.E_invalid_facet_file_name },
        { 15, Strings.E_wrong_license },
        { 99, Strings.E_Pramode_not_positive },
        { 239, Strings.E_no_X_R_license },
        { 240, Strings.E_no_X_T_license },
        { 241, Strings.E_has_no_name },
        { 242, Strings.E_invalid_name_value_pair },
        { 243, Strings.E_not_number },
        { 244, Strings.E_both_normal_and_bounded },
        { 245, Strings.E_xmt_xt_license_mismatch },
        { 246, Strings.E_invalid_plane_normal },
        { 247, Strings.W_empty_region },
        { 248, Strings.W_data_in_empty_region },
        { 27, Strings.E_invalid_schema },
        { 28, Strings.E_invalid_xmt_header },
        { 249, Strings.E_xmb_kernel_mismatch },
        { 250, Strings.E_xmt_license_mismatch },
        { 251, Strings.E_invalid_integer_string },
        { 253, Strings.E_conflicting_modes },
        { 254, Strings.E_invalid_xmt_schema },
        { 255, Strings.E_both_integer_and_double },
        { 256, Strings.E_both_double_and_string },
        { 257, Strings.E_both_integer_array_and_double_array },
        { 258, Strings.E_both_double_array_and_string_array },
        { 259, Strings.E_both_integer_and_double_array },
        { 260, Strings.E_integer_1_too_small },
        { 261, Strings.E_integer_overflow },
        { 262, Strings.E_conflicting_schemas },
        { 263, Strings.E_conflicting_names },
        { 264, Strings.E_conflicting_types },
        { 265, Strings.E_poly_header_invalid },
        { 266, Strings.E_unknown_memory_token },
        { 109, Strings.E_cant_write_xt_format_1 },
        { 110, Strings.E_cant_write_xt_format_2 },
        { 267, Strings.E_cant_read_xt_format_1 },
        { 268, Strings.E_cant_read_xt_format_2 },
        { 269, Strings.E_past_eof_1 },
        { 270, Strings.E_past_eof_2 },
        { 272, Strings.E_data_size_all_zero },
        { 300, Strings.E_token_is_radius },
        { 301, Strings.E_radius_is_closed },
        { 302, Strings.E_circle_is_radius },
        { 305, Strings.E_owner_geometry_required },
        { 314, Strings.E_wire_invalid_token },
        { 315, Strings.E_pcurve_invalid_token },
        { 158, Strings.I_magnitude_too_big },
        { 155, Strings.W_point_normal_no_magnitude },
        { 163, Strings.E_point_normal_too_big },
        { 320, Strings.W_gstype_blend_inconsistent },
        { 321, Strings.I_gstype_blend_inconsistent },
        { 322, Strings.F_gstype_blend_inconsistent },
        { 323, Strings.E_cant_detect_loops },
        { 324, Strings.E_not_subset_of_plane },
        { 325, Strings.E_not_subset_of_space },
        { 326, Strings.E_less_than_two_regions },
        { 150, Strings.W_normal_too_small },
        { 164, Strings.E_normal_too_small },
        { 169, Strings.E_ray_invalid },
        { 327, Strings.E_edge_radius_too_small },
        { 328, Strings.E_point_in_curve_region },
        { 329, Strings.E_invalid_composite_curve },
        { 330, Strings.E_both_space_and_plane },
        { 331, Strings.E_both_space_and_surface },
        { 332, Strings.E_both_plane_and_surface },
        { 333, Strings.E_no_plane_nor_space },
        { 334, Strings.E_no_surface_nor_space },
        { 335, Strings.E_no_surface_nor_plane },
        { 336, Strings.W_boundary_surf_reversed },
        { 337, Strings.E_torus_self_intersect_error },
        { 338, Strings.E_curve_in_plane_is_invalid },
        { 339, StringTable.Get(873860445) },
        { 340, Strings.E_blend_number_mismatch },
        { 341, Strings.E_negative_offset_magnitude },
        { 342, Strings.E_setback_number_too_big },
        { 343, Strings.E_offset_number_too_big },
        { 344, Strings.E_bad_tol_or_error },
        { 345, Strings.E_no_normal },
        { 346, Strings.E_account }
    };

    /// <summary>
    /// Static initializers run in textual order, so _dic is already filled when this constructor
    /// copies it.
    /// </summary>
    private static readonly Names _this = new Names();

    public static Names GetInstance()
    {
        return _this;
    }

    public bool IsLoaded()
    {
        return _isEnabled;
    }

    /// <summary>
    /// code is a position, not a message code; a position that is not present makes the dictionary
    /// indexer throw KeyNotFoundException.
    /// </summary>
    public string GetName(int code)
    {
        return _sdk[code].Value;
    }

    /// <summary>
    /// Scans every entry for the one whose original code equals code; Single throws
    /// InvalidOperationException when none matches. For example, GetLabel(99) returns
    /// Strings.E_Pramode_not_positive.
    /// </summary>
    public string GetLabel(int code)
    {
        return _sdk
            .Single(_ => _.Value.Key == code)
            .Value
            .Value;
    }

    /// <summary>
    /// Returns the original message code stored at position code.
    /// </summary>
    public int GetSortOrder(int code)
    {
        return _sdk[code].Key;
    }

    /// <summary>
    /// Ordinal linear search over the messages. It returns 0 on a miss, which is also the first
    /// valid position, so a miss cannot be told apart from a match on that entry.
    /// </summary>
    public int IndexOf(string value)
    {
        foreach (var kvp in _sdk)
        {
            if (string.Equals(kvp.Value.Value, value, StringComparison.Ordinal))
            {
                return kvp.Key;
            }
        }

        return 0;
    }
}
