/*
 * Immutable amount, label and limit; the constructor rejects a negative limit, and ToString puts a
 * resource string before the label.
 */
using System;

internal sealed class Allowance {
	readonly decimal amount;
	readonly string label;
	readonly long limit;

	public Allowance(decimal amount, string label, long limit) {
		this.amount = amount;
		this.label = label;

		// A limit of zero is accepted; only negative limits throw.
		if (limit < 0)
			throw new ArgumentOutOfRangeException(string.Format(ResourceStrings.GetString(984741732), limit));

		this.limit = limit;
	}

	public decimal GetAmount() => amount;
	public string GetLabel() => label;
	public long GetLimit() => limit;

	public override string ToString() => ResourceStrings.GetString(984741667) + GetLabel();
}
