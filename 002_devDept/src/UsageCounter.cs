/*
 * Counts uses of a LicenseCountedItem, starting from the total the item has stored. TryConsume
 * adds one use while the count is below the item's usage count. Otherwise it raises the exhausted
 * event and refuses. Restore gives one use back, but only for a fallback item. In Cumulative mode
 * each change is written back to the item, so the stored total follows the counter.
 */
using System;

internal sealed class UsageCounter
{
	private System.EventHandler exhausted;

	private LicenseCountedItem source;

	private int consumed;

	internal UsageCounter(LicenseCountedItem item)
	{
		source = item;
		consumed = item.ReadCumulativeTotal();
	}

	public void AddExhausted(System.EventHandler handler)
	{
		// Compare-and-swap loop: if another thread changed the handler between the read and the
		// swap, the combine is retried on the new value, so no subscription is lost.
		System.EventHandler eventHandler = exhausted;
		while (true)
		{
			System.EventHandler previous = eventHandler;
			System.EventHandler value = (System.EventHandler)System.Delegate.Combine(previous, handler);
			eventHandler = System.Threading.Interlocked.CompareExchange(ref exhausted, value, previous);
			if ((object)eventHandler == previous)
			{
				break;
			}
		}
	}

	public void RemoveExhausted(System.EventHandler handler)
	{
		System.EventHandler eventHandler = exhausted;
		while (true)
		{
			System.EventHandler previous = eventHandler;
			System.EventHandler value = (System.EventHandler)System.Delegate.Remove(previous, handler);
			eventHandler = System.Threading.Interlocked.CompareExchange(ref exhausted, value, previous);
			if ((object)eventHandler == previous)
			{
				break;
			}
		}
	}

	private void OnExhausted(System.EventArgs e)
	{
		if (exhausted != null)
		{
			exhausted(this, e);
		}
	}

	public LicenseCountedItem GetSource()
	{
		return source;
	}

	public int GetConsumed()
	{
		return consumed;
	}

	public int GetRemaining()
	{
		// Floored at 0: a Count() of 5 with 7 consumed gives 0, not -2.
		return System.Math.Max(0, source.Count() - consumed);
	}

	public bool TryConsume()
	{
		if (consumed >= ((ILicenseInfo)source).GetUsageCount())
		{
			OnExhausted(System.EventArgs.Empty);
			return false;
		}
		consumed++;
		if (source.Mode() == UsageCountMode.Cumulative)
		{
			source.WriteCumulativeTotal(consumed);
		}
		return true;
	}

	public void Restore()
	{
		if (!source.IsFallback())
		{
			throw new LicensingException(StringTable.plg(-908979629));
		}
		consumed--;
		// Keeps the count at 0 when nothing had been consumed.
		if (consumed < 0)
		{
			consumed = 0;
		}
		if (source.Mode() == UsageCountMode.Cumulative)
		{
			source.WriteCumulativeTotal(consumed);
		}
	}

	public bool IsExhausted(int limit)
	{
		// A limit of -1 means the item's usage count is used instead. With a limit of 3 and 3
		// consumed, the counter is exhausted.
		return consumed >= ((limit != -1) ? limit : ((ILicenseInfo)source).GetUsageCount());
	}

	internal void SetSource(LicenseCountedItem item)
	{
		source = item;
		// Switching items reloads the count from the new item's stored total.
		consumed = item.ReadCumulativeTotal();
	}

	public ProductLicense Resolve(object instance, System.Type type, ElementSettings settings)
	{
		return CachingLicenseProvider.RequestLicenseFromProvider(source, StringTable.plg(-908950592), instance, type, settings, null);
	}
}
