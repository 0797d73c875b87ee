using System;
using System.Diagnostics;

internal struct CodeGroup
{
    #region Constructor

    public CodeGroup(int firstId, int lastId, int localId)
    {
        // A group covering a single id (lastId == firstId) is allowed.
        if (lastId < firstId)
        {
            throw new ArgumentOutOfRangeException(StringTable.GetString(873956810), StringTable.GetString(873970225) + string.Format(StringTable.GetString(873970275), firstId, lastId, localId));
        }

        this.firstId = firstId;
        this.lastId = lastId;
        this.localId = localId;
    }

    #endregion

    #region Methods

    public override string ToString()
    {
        return string.Format(StringTable.GetString(873970245), localId, firstId, lastId);
    }

    public bool Contains(int id)
    {
        return firstId <= id && id <= lastId;
    }

    public bool TryMap(int id, out int local)
    {
        local = 0;
        if (this.Contains(id))
        {
            // The offset from firstId is added to localId. Group 100..109 with localId 5 maps 103
            // to 8.
            local = localId + (id - firstId);
            return true;
        }

        return false;
    }

    #endregion

    #region Fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int firstId;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int lastId;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int localId;

    #endregion
}
