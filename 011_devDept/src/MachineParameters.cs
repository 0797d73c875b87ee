/// <summary>
/// Measures the arithmetic reached through context.Add: its radix, its number of radix digits,
/// whether addition rounds, and whether halfway cases round to even as in IEEE. The measurement
/// runs only on the first Compute call, and later calls return the stored results. With plain
/// double addition, the first loop stops at power 2^53 and the gap to the next value is 2, so radix
/// is 2 and digits is 53.
/// </summary>
internal sealed class MachineParameters
{
	private Context context;
	private bool firstCall;
	private bool ieee;
	private bool rounds;
	private int radix;
	private int digits;

	public MachineParameters(Context context)
	{
		this.context = context;
		firstCall = true;
	}

	public MachineParameters()
	{
		Context created = new Context();
		context = created;
		firstCall = true;
	}

	public void Compute(ref int radixResult, ref int digitsResult, ref bool roundsResult, ref bool ieeeResult)
	{
		if (firstCall)
		{
			double one = 1d;
			double power = 1d;
			double sum = 1d;

			while (sum == one)
			{
				power *= 2d;
				sum = context.Add(power, one);
				sum = context.Add(sum, -power);
			}

			double increment = 1d;
			sum = context.Add(power, increment);
			while (sum == power)
			{
				increment *= 2d;
				sum = context.Add(power, increment);
			}

			double quarter = one / 4d;
			double savedSum = sum;
			sum = context.Add(sum, -power);
			// Adding a quarter before truncation keeps a sum slightly below the integer radix from
			// dropping to the integer below.
			radix = (int)(sum + quarter);
			increment = radix;

			double probe = context.Add(increment / 2d, -increment / 100d);
			sum = context.Add(probe, power);
			rounds = sum == power;

			probe = context.Add(increment / 2d, increment / 100d);
			sum = context.Add(probe, power);
			if (rounds && sum == power)
			{
				rounds = false;
			}

			double halfAddedToPower = context.Add(increment / 2d, power);
			double halfAddedToSum = context.Add(increment / 2d, savedSum);
			ieee = halfAddedToPower == power && halfAddedToSum > savedSum && rounds;

			digits = 0;
			power = 1d;
			sum = 1d;
			while (sum == one)
			{
				digits++;
				power *= radix;
				sum = context.Add(power, one);
				sum = context.Add(sum, -power);
			}
		}

		radixResult = radix;
		digitsResult = digits;
		roundsResult = rounds;
		ieeeResult = ieee;
		firstCall = false;
	}
}
