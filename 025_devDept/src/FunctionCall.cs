/*
 * Parses a bracketed call text into a tree of named calls with typed arguments. ParseFunctions
 * finds top-level bracketed segments with FindClosingBracket, names a child from the text before
 * each segment's first '(', and hands the segment to that child's ParseArguments. ParseArguments
 * sorts tokens into quoted strings, flags, numbers and '#' indices, grouping numbers and indices
 * between brackets. The Get methods read stored values by position and return a default instead of
 * throwing when the position is too large.
 */
using System;
using System.Collections.Generic;
using System.Text;

using devDept.Geometry;
using devDept.Graphics;

internal sealed class FunctionCall
{
    #region [        Public members       ]

    internal String Name;

    /// <summary>
    /// Set to -1 on construction and not changed by the parsing here.
    /// </summary>
    internal Int32 Index;

    internal List<FunctionCall> Children;

    #endregion

    #region [        Private members       ]

    /// <summary>
    /// Arguments by kind, in order of appearance; each entry of doubleGroups and intGroups is a run
    /// of values closed by a bracket.
    /// </summary>
    private List<String> strings;
    private List<Boolean> flags;
    private List<List<Double>> doubleGroups;
    private List<List<Int32>> intGroups;
    #endregion

    #region [    Constructors   ]

    public FunctionCall(String Name)
    {
        this.Name = Name;

        Index = -1;

        Children = new List<FunctionCall>();

        strings = new List<String>();

        flags = new List<Boolean>();

        doubleGroups = new List<List<Double>>();

        intGroups = new List<List<Int32>>();

    }

    #endregion

    #region [      Internal methods    ]

    internal void ParseFunctions(String sInputFullTag, ref Boolean bIsItaly)
    {
        sInputFullTag = sInputFullTag.Trim();

        // Scanning starts one past the first match of a lookup string; when that string is absent,
        // IndexOf gives -1 and the scan starts at 0.
        Int32 nFirstIndex = sInputFullTag.IndexOf(StringLookup.GetString(1159768709)) +1;

        String sTemp, sFull = String.Empty;
        Int32 nLastIndex, nIndex;
        FunctionCall oChildTag;

        Int32 nMaxIndex = sInputFullTag.Length - 1;

        // The loop ends when the next start lands exactly on the last character, or when no
        // closing bracket is found.
        while (nFirstIndex != nMaxIndex)
        {
            sFull = String.Empty;

            nLastIndex = FindClosingBracket(sInputFullTag, nFirstIndex, ref sFull);

            if (nLastIndex < 0) break;

            nIndex = sFull.IndexOf('(');

            // Segments without '(' add no child.
            if (nIndex > -1)
            {
                sTemp = sFull.Substring(0, nIndex);
                sTemp = sTemp.Trim();

                // yey takes both the name and bIsItaly by reference and may change either before
                // the child is created.
                TextScanner.yey(ref sTemp, ref bIsItaly);

                oChildTag = new FunctionCall(sTemp);

                oChildTag.ParseArguments(sFull);

                AddChild(oChildTag);
            }

            nFirstIndex = nLastIndex + 1;
        }
    }

    internal void ParseArguments(String sInputCommaTag)
    {
        Int32 nOffset = 0;
        String sTemp;

        List<Double> gcrCoord;
        List<Int32> lstIndex;

        Int32 iCharPos = sInputCommaTag.IndexOf('\'');
        Int32 jCharPos = sInputCommaTag.IndexOf('(');

        // Scanning starts at the first quote when it comes after index 0 and before the first '(';
        // otherwise it starts at the first '('.
        if (iCharPos > 0 && jCharPos > iCharPos)
        {
            nOffset = iCharPos;
        }
        else
        {
            nOffset = jCharPos;
        }

        gcrCoord = new List<Double>();
        lstIndex = new List<Int32>();

        Int32 nIndex;
        while (nOffset < sInputCommaTag.Length)
        {
            sTemp = String.Empty;

            if (sInputCommaTag[nOffset] == ';')
                break;

            if (sInputCommaTag[nOffset] == '\'')
            {
                // Collects characters up to the next quote; nOffset then lands on the closing
                // quote. An empty quoted text adds nothing.
                while (nOffset < sInputCommaTag.Length - 1 && sInputCommaTag[nOffset + 1] != '\'')
                {
                    sTemp += sInputCommaTag[nOffset + 1].ToString();
                    nOffset++;
                }
                nOffset++;
                if (sTemp.Length > 0)
                {
                    AddString(sTemp);
                    sTemp = sTemp.Remove(0);
                    if (nOffset == sInputCommaTag.Length)
                        break;
                }
            }

            if (sInputCommaTag[nOffset] != '#')
            {
                // A token runs to the next delimiter. When the current character is itself a
                // delimiter, the token is empty and nothing is stored.
                nIndex = sInputCommaTag.IndexOfAny(new[] { ',', '#', ' ', '(', ')', '\n', '\'', ';' }, nOffset);
                sTemp = sInputCommaTag.Substring(nOffset, nIndex - nOffset);
                nOffset += (nIndex - nOffset);
                if (sTemp.Length > 0)
                {
                    if (Utility.DoubleTryParse(sTemp, out Double dValue))
                    {
                        gcrCoord.Add(dValue);
                    }
                    else
                    {
                        // A non-numeric token becomes a flag when it contains one of the first
                        // three lookup strings: false for the first two, true for the third. Every
                        // other token is kept as a string.
                        if (sTemp.Contains(StringLookup.GetString(1159741684))) AddFlag(false);

                        else if (sTemp.Contains(StringLookup.GetString(1159837776))) AddFlag(false);

                        else if (sTemp.Contains(StringLookup.GetString(1159748617))) AddFlag(true);

                        else if (sTemp.Contains(StringLookup.GetString(1159741672))) AddString(sTemp);

                        else if (sTemp.Contains(StringLookup.GetString(1159837802))) AddString(sTemp);

                        else AddString(sTemp);
                    }
                }
            }
            else
            {
                // A '#' token runs to the next comma, space or ')'. nOffset is left on its last
                // character so the increment below lands on the delimiter, which the next pass
                // handles.
                nIndex = sInputCommaTag.IndexOfAny(new[] { ',', ' ', ')' }, nOffset + 1);
                sTemp = sInputCommaTag.Substring(nOffset + 1, nIndex - (nOffset + 1));
                nOffset += (nIndex - (nOffset + 1));

                sTemp = sTemp.Trim();
                if (Int32.TryParse(sTemp, out Int32 xIndex))
                {
                    lstIndex.Add(xIndex);
                }
            }

            // A bracket closes the current runs: each non-empty run is stored as its own copied
            // group and then cleared. For "f(1, 2 #3)", the ')' stores [1, 2] as a double group
            // and [3] as an int group.
            if (sInputCommaTag[nOffset] == ')' || sInputCommaTag[nOffset] == '(')
            {

                if (gcrCoord.Count > 0)
                {
                    AddDoubleGroup(gcrCoord);
                    gcrCoord.Clear();
                }

                if (lstIndex.Count > 0)
                {
                    AddIntGroup(lstIndex);
                    lstIndex.Clear();
                }
            }

            nOffset++;
        }
    }

    private void AddIntGroup(List<Int32> lstindex)
    {
        // Copies the list so the caller's Clear after adding leaves the stored group intact.
        List<Int32> lstIndex = new List<Int32>(lstindex);
        intGroups.Add(lstIndex);
    }

    private void AddDoubleGroup(List<Double> _gridIn)
    {
        List<Double> _addGridIn = new List<Double>(_gridIn);
        doubleGroups.Add(_addGridIn);
    }

    private void AddFlag(Boolean bInput)
    {
        flags.Add(bInput);
    }

    private void AddString(String sInput)
    {
        strings.Add(sInput);
    }

    private void AddChild(FunctionCall oChildTag)
    {
        Children.Add(oChildTag);
    }

    private Int32 FindClosingBracket(String sInputFullTag, Int32 nFirstIndex, ref String sFullTag)
    {
        Int32 nCloseBracket = -1;
        // The counter starts at -1 so the first '(' makes it 0, and a ')' met while it is 0 is the
        // match. For "a(b(c))" from index 0, the counter becomes 0 at index 1 and 1 at index 3,
        // drops to 0 at index 5, and index 6 is returned.
        Int32 nTotalBracket = -1;
        Int32 nIndex;

        // The character at nFirstIndex itself is not scanned.
        for (nIndex = nFirstIndex + 1; nIndex < sInputFullTag.Length; nIndex++)
        {
            Char cChar = sInputFullTag[nIndex];

            if (cChar == '(')
                nTotalBracket++;

            if (cChar == ')')
            {
                if (nTotalBracket == 0)
                {
                    nCloseBracket = nIndex;

                    break;
                }

                nTotalBracket--;
            }
        }

        Int32 nCount = nCloseBracket + 1 - nFirstIndex;

        // With no match, -1 is returned and sFullTag keeps its previous value.
        if (nCount > 0)
        {
            sFullTag = sInputFullTag.Substring(nFirstIndex, nCount);
            sFullTag = sFullTag.Trim();
        }

        return nCloseBracket;
    }

    internal String GetArgument(Int32 nIndex)
    {
        // An index past the last stored string gives an empty string.
        if (strings.Count > nIndex)
            return strings[nIndex];
        return String.Empty;
    }

    internal void GetDoubleGroup(Int32 nIndex, ref List<Double> gcrVertexGridIn)
    {
        // Hands back the stored list itself, so changes made through it change this call's data.
        // The ref argument is left untouched when nIndex is out of range.
        if (nIndex < doubleGroups.Count)
            gcrVertexGridIn = doubleGroups[nIndex];
    }

    internal Double GetDouble(Int32 nIndex, Int32 nGridIndex)
    {
        // -1 is returned when either position is past the end, which can't be told apart from a
        // stored -1.
        Double dVal = -1;

        if (nIndex < doubleGroups.Count && nGridIndex < doubleGroups[nIndex].Count)
            dVal = doubleGroups[nIndex][nGridIndex];

        return dVal;
    }

    internal Int32 GetInt(Int32 nIndex, Int32 nGridIndex)
    {
        Int32 nVal = -1;

        // Same rule as GetDouble: -1 when either position is past the end.
        if (nIndex < intGroups.Count && nGridIndex < intGroups[nIndex].Count)
            nVal = intGroups[nIndex][nGridIndex];

        return nVal;
    }

    internal void GetIntGroup(Int32 nIndex, ref List<Int32> gcrVIndexIn)
    {
        if (nIndex < intGroups.Count)
            gcrVIndexIn = intGroups[nIndex];
    }
    #endregion

}
