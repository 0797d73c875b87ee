/*
 * Represents a parsed node that carries an id, raw text, an optional extended-data prefix split
 * from its body, and optional three-component coordinates with a tag. Construction registers the
 * node in a caller-supplied Hashtable keyed by id. An id of -1 is replaced by a fresh negative id
 * drawn from a per-thread counter. That counter lives in a static dictionary keyed by managed
 * thread id and guarded by one lock, so each thread numbers independently, and ClearThreadCounter
 * restarts numbering for the calling thread. FindById later looks nodes up in the same kind of
 * table.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;

internal class CachedNode
{
    public string Name;
    internal ParseState2 Kind;
    public int Id;
    protected string Text;
    public string Prefix;
    protected string Body;
    protected bool IsActive;
    protected Hashtable Registry;
    private NodeListReference _context;
    public Entity2 Target;
    public double[] Coordinates;
    internal bool IsInitialized;
    internal string Tag = string.Empty;

    #region Constructors

    internal CachedNode()
    {
    }

    internal CachedNode(int id, string text, string s, Hashtable entities)
    {
        Kind = default(ParseState2);

        // test for extended data
        Id = id;
        Text = text;
        // The trimmed copy is used only when an extended-data group code starts it; otherwise Body
        // keeps s untrimmed. Prefix receives the code that ReadNamedToken writes, and Body
        // receives whatever st holds after that call.
        string st = s.Trim();
        if (st.IndexOf(Constants.groupCodeString + "1001") == 0 || st.IndexOf(Constants.groupCodeString + "1000") == 0)
        {
            string code = string.Empty;
            ArgumentText.ReadNamedToken(ref st, ref code);
            Prefix = code;
            Body = st;
        }
        else
        {
            Body = s;
            Prefix = string.Empty;
        }
        IsActive = false;
        Registry = null;

        // The counter is 0 for a thread with no entry, so the first auto-numbered node gets -1,
        // the next -2, and so on. The decremented value is stored back as the thread's counter.
        if (Id == -1)
        {
            Id = GetThreadCounter();

            Id--;
            SetThreadCounter(Id);
        }

        // A node whose id is already in the table is not added, so the first node with that id
        // stays registered, yet Registry still refers to the shared table.
        if (!entities.Contains(Id))
        {
            entities.Add(Id, this);
        }

        Registry = entities;
    }
    #endregion

    #region Support

    /// <summary>
    /// Last assigned id per managed thread.
    /// </summary>
    private static Dictionary<int, int> _currentIndexes = new Dictionary<int, int>();

    private static readonly object _currentIndexesLock = new object();

    /// <summary>
    ///     Returns the id when one has been assigned
    /// </summary>
    public bool TryGetId(ref int id)
    {
        if (Id != -1)
        {
            id = Id;
            return true;
        }

        return false;
    }
    #endregion

    #region Reader region
    internal virtual void Resolve()
    {
        IsActive = false;
    }

    /// <summary>
    /// A negative code returns null without a lookup; a missing key, or a value that is not a
    /// CachedNode, also gives null.
    /// </summary>
    protected internal CachedNode FindById(int code, Hashtable objList)
    {
        CachedNode type = null;
        if (code >= 0)
        {
            type = objList[code] as CachedNode;
        }
        return type;
    }
    #endregion
    internal void Bind(CallNode node)
    {
    }

    internal virtual void OnLinked(CachedNode node)
    {
    }

    internal virtual void SetContext(NodeListReference context)
    {
        _context = context;
    }

    internal virtual void SetTarget(Entity2 target)
    {
        Target = target;
    }

    internal static void SetThreadCounter(int id)
    {
        int currenthreadid = Thread.CurrentThread.ManagedThreadId;

        lock (_currentIndexesLock)
        {
            if (_currentIndexes.ContainsKey(currenthreadid))
                _currentIndexes[currenthreadid] = id;
            else
                _currentIndexes.Add(currenthreadid, id);
        }
    }

    internal static int GetThreadCounter()
    {
        int id;
        int currenthreadid = Thread.CurrentThread.ManagedThreadId;
        bool b;
        lock (_currentIndexesLock)
        {
            b = _currentIndexes.TryGetValue(currenthreadid, out id);
        }
        return b ? id : 0;
    }

    internal static void ClearThreadCounter()
    {
        int currenthreadid = Thread.CurrentThread.ManagedThreadId;
        lock (_currentIndexesLock)
        {
            if (_currentIndexes.ContainsKey(currenthreadid)) _currentIndexes.Remove(currenthreadid);
        }
    }

    /// <summary>
    /// Copies only the first three entries of n into a new array, so n needs at least three
    /// elements; IsInitialized records that coordinates exist.
    /// </summary>
    internal virtual void SetCoordinates(double[] n, string tag)
    {
        IsInitialized = true;
        Coordinates = new double[3];
        Coordinates[0] = n[0];
        Coordinates[1] = n[1];
        Coordinates[2] = n[2];
        Tag = tag;
    }

    /// <summary>
    /// Fills the caller's array rather than returning a new one, so values needs at least three
    /// elements and SetCoordinates must have run first, because Coordinates is allocated only
    /// there.
    /// </summary>
    public void GetCoordinates(ref double[] values, ref string tag)
    {
        values[0] = Coordinates[0];
        values[1] = Coordinates[1];
        values[2] = Coordinates[2];
        tag = Tag;
    }

    /// <summary>
    /// Run-length encodes lstDouble into (value, run length) pairs appended to lstSegment,
    /// comparing the last element with the first. For example, [1,1,2] gives (1,2) then (2,1),
    /// because 2 differs from the first value. When the last value equals the first, as in [1,2,1],
    /// the trailing run is counted but never added, giving (1,1),(2,1). An empty or all-equal list
    /// adds nothing.
    /// </summary>
    internal void BuildRuns(List<double> lstDouble, ref List<RatioIndexPair> lstSegment)
    {
        // runs of equal consecutive values
        int len = lstDouble.Count;
        int countFiden = 0;
        for (int i = 0; i < len; i++)
        {
            double crrent = lstDouble[i];
            double next;
            if (i == len - 1)
            {
                next = lstDouble[0];
            }
            else next = lstDouble[i + 1];
            if (crrent == next)
            {
                countFiden++;
            }
            else
            {
                countFiden++;
                RatioIndexPair seg = new RatioIndexPair();
                seg.Ratio = crrent;
                seg.Index = countFiden;
                lstSegment.Add(seg);
                countFiden = 0;
            }
        }
    }
}
