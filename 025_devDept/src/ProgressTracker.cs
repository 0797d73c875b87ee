/*
 * Tracks a position against a UsageLimit, starting from the limit's cumulative count and, in
 * cumulative mode, writing each change back. MoveNext advances until MaxBuildNumber is reached and
 * then raises limitReached instead; MovePrevious steps back only for perpetual limits. Handlers
 * are added and removed with a compare-and-swap loop, so concurrent subscribers do not overwrite
 * each other's changes.
 */
using System;
using System.Threading;

internal sealed class ProgressTracker
{
	private UsageLimit limit;

	private int position;

	private EventHandler limitReached;

	internal ProgressTracker(UsageLimit limit)
	{
		this.limit = limit;
		position = limit.GetCumulativeCount();
	}

	public void AddProgressHandler(EventHandler handler)
	{
		EventHandler eventHandler = limitReached;
		EventHandler eventHandler2;
		// Retries until no other thread replaced limitReached between the read and the swap.
		do
		{
			eventHandler2 = eventHandler;
			EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref limitReached, value, eventHandler2);
		}
		while (eventHandler != eventHandler2);
	}

	public void RemoveProgressHandler(EventHandler handler)
	{
		EventHandler eventHandler = limitReached;
		EventHandler eventHandler2;
		// Same retry loop as AddProgressHandler, removing instead of combining.
		do
		{
			eventHandler2 = eventHandler;
			EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref limitReached, value, eventHandler2);
		}
		while (eventHandler != eventHandler2);
	}

	private void OnLimitReached(EventArgs e)
	{
		if (limitReached != null)
		{
			limitReached(this, e);
		}
	}

	public UsageLimit GetOwner()
	{
		return limit;
	}

	public int GetPosition()
	{
		return position;
	}

	public int GetRemaining()
	{
		// Measured against GetCount rather than MaxBuildNumber and never below zero; position 12
		// with count 10 gives 0.
		return Math.Max(0, limit.GetCount() - position);
	}

	public bool MoveNext()
	{
		// At the cap the position does not advance; subscribers are notified and false is returned
		// on every further call.
		if (position >= ((CountHolder)limit).MaxBuildNumber)
		{
			OnLimitReached(EventArgs.Empty);
			return false;
		}
		position++;
		if (limit.GetCountMode() == CounterMode.Cumulative)
		{
			limit.SetCumulativeCount(position);
		}
		return true;
	}

	public void MovePrevious()
	{
		if (!limit.GetIsPerpetual())
		{
			throw new LicensingException(StringLookup.GetString(1159728520));
		}
		// Never drops below 0; in cumulative mode the new value is written back, as in MoveNext.
		position--;
		if (position < 0)
		{
			position = 0;
		}
		if (limit.GetCountMode() == CounterMode.Cumulative)
		{
			limit.SetCumulativeCount(position);
		}
	}

	public bool IsAtPosition(int target)
	{
		// A target of -1 stands for the cap MaxBuildNumber.
		return position >= ((target != -1) ? target : ((CountHolder)limit).MaxBuildNumber);
	}

	internal void SetOwner(UsageLimit limit)
	{
		this.limit = limit;
		// Changing the owner also resets position to the new limit's cumulative count.
		position = limit.GetCumulativeCount();
	}

	public ActivationLicense GetProperty(object instance, Type type, ActivationState2 state)
	{
		return LicenseCache.RequestComponentLicense(limit, StringLookup.GetString(1159785591), instance, type, state, null);
	}
}
