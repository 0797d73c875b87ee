/*
 * Holds one configuration's label, id, description, six double arrays, priority, and linear and
 * angular unit settings, each with getters and setters. A static dictionary keyed by managed
 * thread id gives each thread its own integer counter, and every access locks that dictionary.
 * IncrementThreadValue reads and then writes the current thread's value, so a thread with no entry
 * starts from zero and gets 1.
 */
using System;
using System.Collections.Generic;
using System.Threading;

sealed class PartConfiguration
{
	public string Label;
	internal int Id;

	public PartConfiguration()
	{
        this.Label = string.Empty;
        // -1 marks an unset id, and TryGetId reports false for it.
        this.Id = -1;
        this.SetDescription(string.Empty);
    }

	public PartConfiguration(int a)
	{
        this.Label = string.Empty;
        this.Id = a;
        this.SetDescription(string.Empty);
    }

	/// <summary>
	/// Holds one entry per thread id, which stays until that thread calls ClearThreadValue.
	/// </summary>
	static Dictionary<int, int> threadValues = new Dictionary<int, int>();
	internal static void SetThreadValue(int a)
	{
		int b = System.Threading.Thread.CurrentThread.ManagedThreadId;
		lock (threadValues)
		{
			if (threadValues.ContainsKey(b))
				threadValues[b] = a;

			else
				threadValues.Add(b, a);
		}
	}

	internal static int GetThreadValue()
	{
		int val;

		lock (threadValues)
		{
			if (threadValues.TryGetValue(Thread.CurrentThread.ManagedThreadId, out val))
				return val;
		}

        // A thread with no stored entry reads as zero.
        return 0;
    }

	internal static void ClearThreadValue()
	{
		int managedThreadId = Thread.CurrentThread.ManagedThreadId;
		lock (threadValues)
		{
			if (threadValues.ContainsKey(managedThreadId))
			{
				threadValues.Remove(managedThreadId);
			}
		}
	}

	public void SetLabel(string a)
	{
        this.Label = a;
    }

	/// <summary>
	/// Returns false only when Label has been set to null, because a new instance starts with an
	/// empty string and so succeeds.
	/// </summary>
	public bool TryGetLabel(ref string a)
	{
		if (this.Label != null)
		{
			a = this.Label;
			return true;
		}
		return false;
	}

    public bool TryGetId(ref int a)
	{
		if (this.Id != -1)
		{
			a = this.Id;
			return true;
		}
		return false;
	}

    public bool SetArrays(double[] a, double[] b, double[] c, double[] d, double[] e, double[] f)
	{
        this.array1 = a;
        this.array2 = b;
        this.array3 = c;
        this.array4 = d;
        this.array5 = e;
        this.array6 = f;
        return true;
    }

    /// <summary>
    /// Always returns true and hands back the stored array references, which are null if SetArrays
    /// was never called.
    /// </summary>
    public bool TryGetArrays(ref string a, ref double[] b, ref double[] c, ref double[] d, ref double[] e, ref double[] f, ref double[] g)
	{
        b = this.array1;
        c = this.array2;
        d = this.array3;
        e = this.array4;
        f = this.array5;
        g = this.array6;
        a = this.Label;
		
        return true;
	}

    public string GetLabel()
	{
        return this.Label;
    }

	public string GetDescription()
	{
        return this.description;
    }

    public void SetDescription(string a)
	{
        this.description = a;
    }

	internal static int IncrementThreadValue()
	{
		// For example, a stored value of 4 becomes 5, which is stored and returned, and a thread
		// with no entry gets 1.
		int num = PartConfiguration.GetThreadValue() + 1;
		PartConfiguration.SetThreadValue(num);
		return num;
	}

	/// <summary>
	/// Returns a <see cref="T:System.String" /> that represents the current <see cref="T:PartConfiguration" />.
	/// </summary>
	/// <returns>
	/// A <see cref="T:System.String" /> that represents the current <see cref="T:PartConfiguration" />.
	/// </returns>
	public override string ToString()
	{
		if (this.Label != null)
			return this.Label;
        return string.Empty;
	}

	string description;
	public int Priority;
	double[] array1;
	double[] array2;
	double[] array3;
	double[] array4;
	double[] array5;
	double[] array6;
    public devDept.Geometry.linearUnitsType LinearUnits = devDept.Geometry.linearUnitsType.Feet;
    public devDept.Geometry.angularUnitsType AngularUnits = devDept.Geometry.angularUnitsType.Degrees;
}
