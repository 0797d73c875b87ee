using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using devDept.Eyeshot;

/// <summary>
/// Self-rearming one-shot timer. It rechecks the policy at most once a day. Once the policy's
/// elapsed value exceeds its duration, it raises Expired and disposes the timer.
/// </summary>
internal sealed class ExpiryTimer : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Timer m_Timer;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventHandler m_Expired;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ExpiryPolicy m_Policy;

    internal ExpiryTimer(ExpiryPolicy config)
    {
        m_Policy = config;
        StartTimer();
        // Both handlers read m_Policy when they run, so a policy swapped in through SetPolicy is
        // the one they use.
        AppDomain.CurrentDomain.DomainUnload += delegate
        {
            if (!m_Policy.vre())
            {
                m_Policy.wpl();
            }
        };
        AppDomain.CurrentDomain.ProcessExit += delegate
        {
            if (!m_Policy.vre() && m_Policy.wox())
            {
                m_Policy.wpl();
            }
        };
    }

    public void AddExpiredHandler(EventHandler handler)
    {
        // Lock-free subscribe. The swap is retried until no other thread changed m_Expired between
        // the read and the CompareExchange, so concurrent adds are not lost.
        EventHandler eventHandler = m_Expired;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref m_Expired, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    public void RemoveExpiredHandler(EventHandler handler)
    {
        // Same retry loop as AddExpiredHandler, so concurrent removes are not lost either.
        EventHandler eventHandler = m_Expired;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref m_Expired, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    private void OnExpired(EventArgs e)
    {
        if (m_Expired != null)
        {
            m_Expired(this, e);
        }
    }

    public ExpiryPolicy GetPolicy()
    {
        return m_Policy;
    }

    public TimeSpan GetRemaining()
    {
        // In SpecificDate mode the duration value is returned unchanged, with nothing subtracted
        // for elapsed time.
        if (m_Policy.woy() == ExpirationMode.SpecificDate)
        {
            return TimeSpan.FromSeconds(m_Policy.wpd());
        }
        // Clamped at zero, so an overrun gives a zero interval and the timer fires at once.
        return TimeSpan.FromSeconds(Math.Max(0, m_Policy.wpd() - m_Policy.wpl()));
    }

    public TimeSpan GetDuration()
    {
        return TimeSpan.FromSeconds(m_Policy.wpd());
    }

    public TimeSpan GetElapsed()
    {
        return TimeSpan.FromSeconds(m_Policy.wpl());
    }

    private void StartTimer()
    {
        // A period of -1 makes the timer one-shot. Each tick re-arms it explicitly through Change.
        m_Timer = new Timer(OnTimerTick, null, GetNextInterval(), -1);
    }

    private void OnTimerTick(object state)
    {
        // The comparison is strict. When elapsed equals duration, the timer is re-armed rather
        // than expired.
        if (m_Policy.wpl() > m_Policy.wpd())
        {
            OnExpired(EventArgs.Empty);
            Dispose();
        }
        else
        {
            m_Timer.Change(GetNextInterval(), -1);
        }
    }

    private int GetNextInterval()
    {
        // Capped at 86,400,000 ms (one day) so the int cast cannot overflow. With 30 days
        // remaining, the timer still wakes after 24 h to recheck.
        return (int)Math.Min(GetRemaining().TotalMilliseconds, 86400000.0);
    }

    internal void Stop()
    {
        Dispose();
    }

    internal void SetPolicy(ExpiryPolicy config)
    {
        m_Policy = config;
    }

    public DocumentItem Resolve(object obj, Type objType, ContextOptions mode)
    {
        return ContextRegistry.fjn(m_Policy, StringResolver.Lookup(966141204), obj, objType, mode, null);
    }

    public void Dispose()
    {
        // Disposal only happens when CallerGuard accepts the caller. Otherwise the call does
        // nothing and the timer keeps running.
        if (CallerGuard.CallerInCallingAssembly())
        {
            if (m_Timer != null)
            {
                m_Timer.Dispose();
            }
            // Nulling the field makes a second Dispose skip the timer.
            m_Timer = null;
        }
    }
}

internal sealed class LookupKey : RecordBase
{
    private VersionedHeader m_Id;

    private string m_Code;

    public LookupKey(VersionedHeader id, string code)
    {
        m_Id = id;
        m_Code = code;
    }

    public int Weight()
    {
        return m_Id.GetVersion();
    }

    public string GetCode()
    {
        return m_Code;
    }

    public static LookupKey FromSource(EntitySnapshot val)
    {
        // C# evaluates arguments left to right, so the header is read before the wide string.
        return new LookupKey(VersionedHeader.ReadHeader(val), val.GetSource().ReadWideString());
    }
}

/// <summary>
/// k-d tree over Triangle2 items keyed on their Owner coordinates. One of the Use*Axes methods must
/// run before Build; with no axes, ChooseSplit fails on axes[0]. Leaves are returned whole, so
/// query results are candidates, not exact matches.
/// </summary>
internal sealed class SpatialIndex : Triangle2
{
    protected uint leafCapacity;

    protected RangeNode<Triangle2> root;

    protected List<int> axes = new List<int>();

    public SpatialIndex()
    {
    }

    public void Initialize()
    {
    }

    public void SetLeafCapacity(int value)
    {
        leafCapacity = (uint)value;
    }

    /// <summary>
    /// Even axis indices are lower bounds and odd ones are upper bounds; CollectMatches depends on
    /// this pairing.
    /// </summary>
    public void UseLowerAxes()
    {
        axes.Clear();
        axes.Add(0);
        axes.Add(1);
        axes.Add(2);
        axes.Add(3);
    }

    public void UseUpperAxes()
    {
        axes.Clear();
        axes.Add(2);
        axes.Add(3);
        axes.Add(4);
        axes.Add(5);
    }

    public void UseOuterAxes()
    {
        axes.Clear();
        axes.Add(0);
        axes.Add(1);
        axes.Add(4);
        axes.Add(5);
    }

    public void Build(LinkedList<Triangle2> points)
    {
        root = BuildNode(points, 0, null);
    }

    public LinkedList<Triangle2> Query(BoundingBox3 box)
    {
        LinkedList<Triangle2> linkedList = new LinkedList<Triangle2>();
        CollectMatches(linkedList, box, root);
        return linkedList;
    }

    public LinkedList<Triangle2> QueryAround(TriangleHitTester sphere, TrackedPoint point)
    {
        double num = sphere.GetTolerance();
        // The box spans ±tolerance around ean and eao, and runs from eap up to eap plus the
        // radius.
        BoundingBox3 box = new BoundingBox3(point.ean - num, point.ean + num, point.eao - num, point.eao + num, point.eap, point.eap + sphere.GetRadius());
        LinkedList<Triangle2> result = Query(box);
        return result;
    }

    protected RangeNode<Triangle2> BuildNode(LinkedList<Triangle2> points, int level, RangeNode<Triangle2> parent)
    {
        if (points.Count == 0)
        {
            return null;
        }
        SplitInfo split = ChooseSplit(points);
        // The split is at the midpoint of the widest axis. For example, min 2 and extent 6 give a
        // split at 5.
        double splitValue = split.fog + split.fof / 2.0;
        // A node becomes a leaf at or below capacity, or when every coordinate on the widest axis
        // is the same. In that case no split could separate the items and recursion would never
        // end.
        if (points.Count <= leafCapacity || NumericHelpers.IsNearZero(split.fof))
        {
            return new RangeNode<Triangle2>(split.foe, splitValue, parent, null, null, points, level);
        }
        LinkedList<Triangle2> linkedList = new LinkedList<Triangle2>();
        LinkedList<Triangle2> linkedList2 = new LinkedList<Triangle2>();
        foreach (Triangle2 point in points)
        {
            // Items strictly above the split go into left, so left always holds the larger values.
            if (point.Owner[(uint)split.foe] > splitValue)
            {
                linkedList2.AddLast(point);
            }
            else
            {
                linkedList.AddLast(point);
            }
        }
        RangeNode<Triangle2> node = new RangeNode<Triangle2>(split.foe, splitValue, parent, null, null, null, level);
        if (linkedList2.Count > 0)
        {
            node.left = BuildNode(linkedList2, level + 1, node);
        }
        if (linkedList.Count > 0)
        {
            node.right = BuildNode(linkedList, level + 1, node);
        }
        linkedList.Clear();
        linkedList2.Clear();
        return node;
    }

    protected SplitInfo ChooseSplit(LinkedList<Triangle2> points)
    {
        List<double> list = new List<double>();
        for (int i = 0; i < 6; i++)
        {
            list.Add(0.0);
        }
        List<double> list2 = new List<double>();
        for (int j = 0; j < 6; j++)
        {
            list2.Add(0.0);
        }
        if (points.Count == 0)
        {
            return null;
        }
        bool flag = true;
        foreach (Triangle2 point in points)
        {
            for (int k = 0; k < axes.Count; k++)
            {
                if (flag)
                {
                    list[axes[k]] = point.Owner[(uint)axes[k]];
                    list2[axes[k]] = point.Owner[(uint)axes[k]];
                    if (k == axes.Count - 1)
                    {
                        flag = false;
                    }
                    continue;
                }
                if (list[axes[k]] < point.Owner[(uint)axes[k]])
                {
                    list[axes[k]] = point.Owner[(uint)axes[k]];
                }
                if (list2[axes[k]] > point.Owner[(uint)axes[k]])
                {
                    list2[axes[k]] = point.Owner[(uint)axes[k]];
                }
            }
        }
        SplitInfo result = new SplitInfo(axes[0], list[axes[0]] - list2[axes[0]], list2[axes[0]]);
        for (int l = 1; l < axes.Count; l++)
        {
            if (list[axes[l]] - list2[axes[l]] > result.fof)
            {
                result = new SplitInfo(axes[l], list[axes[l]] - list2[axes[l]], list2[axes[l]]);
            }
        }
        return result;
    }

    protected void CollectMatches(LinkedList<Triangle2> result, BoundingBox3 box, RangeNode<Triangle2> node)
    {
        if (node.hasItems)
        {
            foreach (Triangle2 item in node.items)
            {
                result.AddLast(item);
            }
            return;
        }
        // Even key: if the split exceeds the box's upper bound on this axis, nothing in left
        // (values above the split) can match, so only right is searched.
        if ((node.key & 1) == 0)
        {
            uint num = (uint)(node.key + 1);
            if (node.weight > box[num])
            {
                CollectMatches(result, box, node.right);
                return;
            }
            if (node.left != null)
            {
                CollectMatches(result, box, node.left);
            }
            if (node.right != null)
            {
                CollectMatches(result, box, node.right);
            }
            return;
        }
        // Odd key: if the split is below the box's lower bound, items in right end before the box,
        // so only left is searched.
        uint num2 = (uint)(node.key - 1);
        if (node.weight < box[num2])
        {
            CollectMatches(result, box, node.left);
            return;
        }
        if (node.left != null)
        {
            CollectMatches(result, box, node.left);
        }
        if (node.right != null)
        {
            CollectMatches(result, box, node.right);
        }
    }
}
