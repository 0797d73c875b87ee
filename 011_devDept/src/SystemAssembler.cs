/*
 * Feeds a SpanningTreeBuilder from flat input lists and then flattens the resulting graph into two
 * parallel integer lists. SetData stores the lists. Build resets one read cursor per list, runs
 * the builder (which receives this instance), checks that every cursor ended exactly at its list's
 * length, and only then walks the graph. The private cursors advance only through the Next*,
 * ReadMask and CopyBits methods, each of which returns the next entry or a sentinel once its list
 * is exhausted. The eight per-type lists are indexed by a type 0..7, the same range ClassifyRow
 * returns.
 */
#pragma warning disable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal sealed class SystemAssembler {

    public SystemAssembler () {
    }

    /// <summary>
    /// Keeps the given references rather than copies. elementsEdgeVertexMap and nodesEdgesFlags
    /// need at least eight inner lists, since Build indexes them 0..7.
    /// </summary>
    public void SetData (IList<int> elements, IList<IList<int>> elementsEdgeVertexMap, IList<int> elementsNormalAlertness, IList<int> nodesCodes, 
        IList<IList<int>> nodesEdgesFlags, IList<int> nodesEdgesFlagsOffset, IList<int> nodesPersistentIndexes, long[] persistentDataBlock, IList<int> verticesCodes, IList<int> verticesPersistentIndexes) {

        m_elements = elements;
        m_elementsEdgeVertexMap = elementsEdgeVertexMap;
        m_elementsNormalAlertness = elementsNormalAlertness;
        m_nodesCodes = nodesCodes;
        m_nodesEdgesFlags = nodesEdgesFlags;
        m_nodesEdgesFlagsOffset = nodesEdgesFlagsOffset;
        m_nodesPersistentIndexes = nodesPersistentIndexes;
        m_persistentDataBlock = persistentDataBlock;
        m_verticesCodes = verticesCodes;            
        m_verticesPersistentIndexes = verticesPersistentIndexes;
    }

    public IList<IList<int>> Build () {
        // The builder is created once and reused, while the cursors reset on every call, so Build
        // can run again after a new SetData.
        if (m_indexArrays == null)
            m_indexArrays = new SpanningTreeBuilder (this);

        m_currentListIndex = new int[8];
        m_currentListEdgeOffset = new int[8];
        m_currentElementIndex = 0;
        m_currentNodeIndex = 0;
        m_currentVertexIndex = 0;
        m_currentPersistentIndex = 0;
        m_currentNodeEdgesFlagsOffsetIndex = 0;
        m_currentVertexCodeIndex = 0;
        m_indexArrays.Run ();

        // A per-type cursor that stops short of its list's length, or goes past it, throws.
        // ReadMask always advances, so reading past the end also ends up here.
        for (int index = 0; index < 8; index++) {
            if ((this.m_currentListIndex[index] != this.m_elementsEdgeVertexMap[index].Count) ||
                (m_currentListEdgeOffset[index] != m_nodesEdgesFlags[index].Count))
                throw new System.ArgumentException (StringResources.Resolve (923153629));
        }


        // The pairings are m_currentNodeIndex with m_elementsNormalAlertness, m_currentVertexIndex
        // with m_nodesCodes, m_currentPersistentIndex with the words of m_persistentDataBlock,
        // m_currentNodeEdgesFlagsOffsetIndex with m_verticesCodes, and m_currentVertexCodeIndex
        // with m_verticesPersistentIndexes.
        if (( m_currentElementIndex != m_elements.Count) ||
            ( m_currentNodeIndex != m_elementsNormalAlertness.Count)    ||
            ( m_currentVertexIndex != m_nodesCodes.Count) ||
            ( m_currentPersistentIndex != m_persistentDataBlock.Length) ||
            ( m_currentNodeEdgesFlagsOffsetIndex != m_verticesCodes.Count) ||
            ( m_currentVertexCodeIndex != m_verticesPersistentIndexes.Count))
        {
            throw new System.ArgumentException (StringResources.Resolve (923153629));
        }


        StorageProxy path = new StorageProxy (m_indexArrays.GetGraph ());
        int edgesPathListCount = path.Rank ();
        List<int> rowIndices = new List<int> ();
        List<int> rowValues = new List<int> ();
        // Only items with ColumnEnd >= 0 contribute. Each inner position adds one row index and
        // its offset, so result[0] and result[1] always have equal length.
        for (int item = 0; item < edgesPathListCount; item ++) {
            if (path.ColumnEnd (item) >= 0) {
                for (int innerIndex = 0; innerIndex < path.RowEnd (item); innerIndex++) {
                    int pathVertex = path.GetRowIndex (item, innerIndex);
                    rowIndices.Add (pathVertex);
                    int rowOffset = path.GetRowOffset (item, pathVertex);
                    rowValues.Add (rowOffset);
                }
            }

        }

        List<IList<int>> result = new List<IList<int>>();
        result.Add (rowIndices);
        result.Add (rowValues);
        return result;
    }

    /// <summary>
    /// Returns -1 without advancing once the type's list is exhausted.
    /// </summary>
    public int NextRowValue (int dataTypeInt) {
        int index = -1;
        if (m_currentListIndex[dataTypeInt] < m_elementsEdgeVertexMap[dataTypeInt].Count) {
            index = m_elementsEdgeVertexMap[dataTypeInt][m_currentListIndex[dataTypeInt]++];
        }
        return index;
    }

    public int NextFirst () {
        int index = -1;
        if (m_currentElementIndex < m_elements.Count)
            index = m_elements[m_currentElementIndex++];
        return index;
    }

    public int NextSecond () {
        int index = -1;
        if (m_currentNodeIndex < m_elementsNormalAlertness.Count)
            index = m_elementsNormalAlertness[m_currentNodeIndex++];
        return index;
    }

    /// <summary>
    /// Returns 0 rather than -1 when exhausted, so a 0 may be a real entry or the end.
    /// </summary>
    public int NextThird () {
        int index = 0;
        if (m_currentVertexIndex < m_nodesCodes.Count)
            index = m_nodesCodes[m_currentVertexIndex++];
        return index;
    }

    /// <summary>
    /// Returns the flag, or 0 past the end, and always advances the cursor. Type 7 also reads two
    /// more lists at the same cursor with no bound check, so they must reach that far. Both values
    /// are shifted by 30 and summed, so 1 and 2 give 3&lt;&lt;30 = 3221225472, which is ORed into
    /// mask.
    /// </summary>
    public long ReadMask (int dataTypeInt) {
        long mask = 0;
        int currentListEdgeOffset = m_currentListEdgeOffset[dataTypeInt];
        if (currentListEdgeOffset < m_nodesEdgesFlags[dataTypeInt].Count)
            mask = m_nodesEdgesFlags[dataTypeInt][currentListEdgeOffset];

        if (dataTypeInt == 7) {
            mask |= ((long)m_nodesPersistentIndexes[currentListEdgeOffset] << 30) + ((long)m_nodesEdgesFlagsOffset[currentListEdgeOffset] << 30);
        }
        ++m_currentListEdgeOffset[dataTypeInt];
        return mask;
    }

    /// <summary>
    /// wordCount is totalLength/32 rounded up, so 70 gives 3. That many longs are copied from the
    /// block, which must still hold them. Once the block is exhausted, target gets
    /// AppendZeroWords(0) and the cursor stays.
    /// </summary>
    public void CopyBits (BitSet target, int totalLength) {
        if (m_currentPersistentIndex < m_persistentDataBlock.Length) {
            target.AppendZeroWords (totalLength);
            int wordCount = (totalLength + 32 - 1) >> 5;

            for (int index = 0; index < wordCount; index++)
                target[index] = m_persistentDataBlock[m_currentPersistentIndex + index];

            m_currentPersistentIndex += wordCount;
        } else
            target.AppendZeroWords (0);
    }

    public int NextTail () {
        int index = -1;
        if (m_currentNodeEdgesFlagsOffsetIndex < m_verticesCodes.Count)
            index = m_verticesCodes[m_currentNodeEdgesFlagsOffsetIndex++];
        return index;
    }

    public int NextCode () {
        int index = -1;
        if (m_currentVertexCodeIndex < m_verticesPersistentIndexes.Count)
            index = m_verticesPersistentIndexes[m_currentVertexCodeIndex++];
        return index;
    }

    /// <summary>
    /// Sums the group indices of active links and compares the sum with 6 per active link for three
    /// links, or 4 per active link for four. Three links with two active at 5 and 8 give 13 &gt;
    /// 12, so the kind is 2. With no active links the sum 0 equals 0, giving 1 or 4. Five links
    /// give 6, and any other count, including 0, gives 7.
    /// </summary>
    public int ClassifyRow (int indice, TopologyStore model) {
        int sectionCount = model.GetNodeSection (indice);
        int activeCount = 0;
        int valueSum = 0;
        for (int index = 0; index < sectionCount; index++) {
            int link = model.GetNodeLink (indice, index);
            if (model.IsGroupActive (link)) {
                activeCount++;
                valueSum += model.GetGroupIndex (link);
            }
        }
        int kind = 0;
        if (sectionCount == 3) {
            if (valueSum < (activeCount * 6))
                kind = 0;
            else if (valueSum == (activeCount * 6))
                kind = 1;
            else
                kind = 2;
        } 
        else if (sectionCount == 4) {
            if (valueSum < (activeCount * 4))
                kind = 3;
            else if (valueSum == (activeCount * 4))
                kind = 4;
            else
                kind = 5;
        } 
        else if (sectionCount == 5) {
            kind = 6;
        } 
        else {
            kind = 7;
        }
        return kind;
    }

    private IList<int> m_elements;
    private IList<IList<int>> m_elementsEdgeVertexMap;
    private IList<int> m_elementsNormalAlertness;
    private IList<int> m_nodesCodes;
    private IList<IList<int>> m_nodesEdgesFlags;
    private IList<int> m_nodesEdgesFlagsOffset;
    private IList<int> m_nodesPersistentIndexes;
    private long[] m_persistentDataBlock;
    private IList<int> m_verticesCodes;
    private IList<int> m_verticesPersistentIndexes;

    private SpanningTreeBuilder m_indexArrays;

    private int[] m_currentListIndex;
    private int[] m_currentListEdgeOffset;
    private int m_currentElementIndex;
    private int m_currentNodeIndex;
    private int m_currentPersistentIndex;
    private int m_currentVertexIndex;
    private int m_currentNodeEdgesFlagsOffsetIndex;
    private int m_currentVertexCodeIndex;
}
