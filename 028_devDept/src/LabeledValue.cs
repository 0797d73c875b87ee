/*
 * Pairs a Binding target with a decimal amount. Load applies the amount as the target's opacity
 * through an editor. Save writes the target name, a space and the number, and ToString formats the
 * same pair using the invariant culture.
 */
using System;
using System.Globalization;
using System.IO;

internal sealed class LabeledValue : IDocumentStore
{
	public const string Symbol = "Tf";

	private readonly Binding target;
	private readonly decimal amount;

	public LabeledValue(Binding target, decimal amount)
	{
		// A null target is rejected here, so Target is never null afterwards.
		this.target = target ?? throw new ArgumentNullException(StringResolver.GetString(-436625958));
		this.amount = amount;
	}

	public string GetName()
	{
		return StringResolver.GetString(-436625977);
	}

	[Bindable]
	public Binding Target
	{
		get
		{
			return target;
		}
	}

	public decimal GetAmount()
	{
		return amount;
	}

	public void Load(IEntityEditor editor)
	{
		// The decimal is converted to double, which can lose precision for amounts with many
		// digits.
		editor.SetOpacity(Target, (double)GetAmount());
	}

	public void Save(Stream stream)
	{
		Serializer.WriteName(stream, Target.ToString(), false);
		Serializer.WriteSpace(stream);
		Serializer.WriteNumber(stream, GetAmount(), StringResolver.GetString(-436625977));
	}

	public override string ToString()
	{
		return string.Format(StringResolver.GetString(-436535681), Target, GetAmount().ToString(StringResolver.GetString(-436589927), CultureInfo.InvariantCulture), StringResolver.GetString(-436625977));
	}
}
