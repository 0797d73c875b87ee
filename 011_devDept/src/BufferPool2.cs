using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class BufferPool2
{
	private ArrayPool arrayPool;

	private TimerSource timerSource;

	public BufferPool2(ArrayPool arrayPool, TimerSource timerSource)
	{
		this.arrayPool = arrayPool;
		this.timerSource = timerSource;
	}

	public BufferPool2()
	{
		ArrayPool pool = new ArrayPool();
		TimerSource source = new TimerSource();
		this.arrayPool = pool;
		this.timerSource = source;
	}

	/// <summary>
	/// Returns a tuning integer for a routine name. ComputeBlocks uses spec 1 as block size, spec 2
	/// as minimum block size and spec 3 as crossover. Specs 4–9 give fixed or size-based values,
	/// 10–11 come from arrayPool and 12–16 from timerSource. Any other spec gives -1.
	/// </summary>
	public int ResolveParameter(int spec, string routineName, string options, int n1, int n2, int n3, int n4)
	{
		int i = 0;

		int next = 0;

		int position = 0;

		int charCode = 0;

		string nameChars2To3;

		string nameChars5To6;

		string nameChars4To6;

		bool inFirstFamily;

		bool inSecondFamily;

		int zCode = 0;

		string pattern = new string(' ', 1);

		nameChars2To3 = new string(' ', 2);

		nameChars5To6 = new string(' ', 2);

		nameChars4To6 = new string(' ', 3);

		string pattern2 = new string(' ', 6);

		switch (spec)
		{
			default:
				{
					i = -1;

					break;
				}
			case 1:
			case 2:
			case 3:
				{
					// Starting at 1 means a name whose first character matches neither family
					// returns 1.
					i = 1;

					MathUtil.SetMid(ref pattern2, routineName);

					charCode = Convert.ToInt32(Convert.ToChar(MathUtil.Mid(pattern2, 1, 1)));

					zCode = Convert.ToInt32('Z');

					if (zCode == 90 || zCode == 122)
					{
						// Folding happens only when the first character is a lower-case letter. It
						// and any lower-case letters in positions 2–6 are then upper-cased. An
						// upper-case first character leaves positions 2–6 as given.
						if (charCode >= 97 && charCode <= 122)
						{
							MathUtil.SetMid(ref pattern2, 1, 1, Convert.ToChar(charCode - 32));

							for (position = 2; position <= 6; position++)
							{
								charCode = Convert.ToInt32(Convert.ToChar(MathUtil.Mid(pattern2, position, position)));

								if (charCode >= 97 && charCode <= 122)
								{
									MathUtil.SetMid(ref pattern2, position, position, Convert.ToChar(charCode - 32));
								}
							}
						}
					}
					else if (zCode == 233 || zCode == 169)
					{
						if ((charCode >= 129 && charCode <= 137) || (charCode >= 145 && charCode <= 153) || (charCode >= 162 && charCode <= 169))
						{
							MathUtil.SetMid(ref pattern2, 1, 1, Convert.ToChar(charCode + 64));

							for (position = 2; position <= 6; position++)
							{
								charCode = Convert.ToInt32(Convert.ToChar(MathUtil.Mid(pattern2, position, position)));

								if ((charCode >= 129 && charCode <= 137) || (charCode >= 145 && charCode <= 153) || (charCode >= 162 && charCode <= 169))
								{
									MathUtil.SetMid(ref pattern2, position, position, Convert.ToChar(charCode + 64));
								}
							}
						}
					}
					else if (zCode == 218 || zCode == 250)
					{
						if (charCode >= 225 && charCode <= 250)
						{
							MathUtil.SetMid(ref pattern2, 1, 1, Convert.ToChar(charCode - 32));

							for (position = 2; position <= 6; position++)
							{
								charCode = Convert.ToInt32(Convert.ToChar(MathUtil.Mid(pattern2, position, position)));

								if (charCode >= 225 && charCode <= 250)
								{
									MathUtil.SetMid(ref pattern2, position, position, Convert.ToChar(charCode - 32));
								}
							}
						}
					}

					MathUtil.SetMid(ref pattern, MathUtil.Mid(pattern2, 1, 1));

					// The first character selects one of two name families, inFirstFamily or inSecondFamily.
					// Anything else returns 1.
					inFirstFamily = pattern == StringResources.GetString(923160720) || pattern == StringResources.GetString(923159460);

					inSecondFamily = pattern == StringResources.GetString(923160612) || pattern == StringResources.GetString(923159370);

					if (!((inSecondFamily | inFirstFamily) ? true : false))
					{
						return i;
					}

					// nameChars2To3 holds name positions 2–3, nameChars4To6 positions 4–6 and nameChars5To6 positions 5–6.
					// All tables below match on these.
					MathUtil.SetMid(ref nameChars2To3, MathUtil.Mid(pattern2, 2, 3));

					MathUtil.SetMid(ref nameChars4To6, MathUtil.Mid(pattern2, 4, 6));

					MathUtil.SetMid(ref nameChars5To6, MathUtil.Mid(nameChars4To6, 2, 3));

					// Minimum block size is 2 unless a matched name raises it to 8.
					if (spec == 2)
					{
						next = 2;

						if (nameChars2To3 == StringResources.GetString(923158642))
						{
							if (nameChars4To6 == StringResources.GetString(923158623) || nameChars4To6 == StringResources.GetString(923158613) || nameChars4To6 == StringResources.GetString(923158603) || nameChars4To6 == StringResources.GetString(923158593))
							{
								if (inFirstFamily)
								{
									next = 2;
								}
								else
								{
									next = 2;
								}
							}
							else if (nameChars4To6 == StringResources.GetString(923158583))
							{
								if (inFirstFamily)
								{
									next = 2;
								}
								else
								{
									next = 2;
								}
							}
							else if (nameChars4To6 == StringResources.GetString(923158573))
							{
								if (inFirstFamily)
								{
									next = 2;
								}
								else
								{
									next = 2;
								}
							}
							else if (nameChars4To6 == StringResources.GetString(923158563))
							{
								if (inFirstFamily)
								{
									next = 2;
								}
								else
								{
									next = 2;
								}
							}
						}
						else if (nameChars2To3 == StringResources.GetString(923158544))
						{
							if (nameChars4To6 == StringResources.GetString(923158633))
							{
								if (inFirstFamily)
								{
									next = 8;
								}
								else
								{
									next = 8;
								}
							}
							else if (inFirstFamily && nameChars4To6 == StringResources.GetString(923158535))
							{
								next = 2;
							}
						}
						else if (inSecondFamily && nameChars2To3 == StringResources.GetString(923158515))
						{
							if (nameChars4To6 == StringResources.GetString(923158535))
							{
								next = 2;
							}
						}
						else if (inFirstFamily && nameChars2To3 == StringResources.GetString(923158506))
						{
							if (MathUtil.Mid(nameChars4To6, 1, 1) == StringResources.GetString(923160835))
							{
								if (nameChars5To6 == StringResources.GetString(923158497) || nameChars5To6 == StringResources.GetString(923158488) || nameChars5To6 == StringResources.GetString(923158479) || nameChars5To6 == StringResources.GetString(923158470) || nameChars5To6 == StringResources.GetString(923158461) || nameChars5To6 == StringResources.GetString(923158452) || nameChars5To6 == StringResources.GetString(923158443))
								{
									next = 2;
								}
							}
							else if (MathUtil.Mid(nameChars4To6, 1, 1) == StringResources.GetString(923160843))
							{
								if (nameChars5To6 == StringResources.GetString(923158497) || nameChars5To6 == StringResources.GetString(923158488) || nameChars5To6 == StringResources.GetString(923158479) || nameChars5To6 == StringResources.GetString(923158470) || nameChars5To6 == StringResources.GetString(923158461) || nameChars5To6 == StringResources.GetString(923158452) || nameChars5To6 == StringResources.GetString(923158443))
								{
									next = 2;
								}
							}
						}
						else if (inSecondFamily && nameChars2To3 == StringResources.GetString(923158434))
						{
							if (MathUtil.Mid(nameChars4To6, 1, 1) == StringResources.GetString(923160835))
							{
								if (nameChars5To6 == StringResources.GetString(923158497) || nameChars5To6 == StringResources.GetString(923158488) || nameChars5To6 == StringResources.GetString(923158479) || nameChars5To6 == StringResources.GetString(923158470) || nameChars5To6 == StringResources.GetString(923158461) || nameChars5To6 == StringResources.GetString(923158452) || nameChars5To6 == StringResources.GetString(923158443))
								{
									next = 2;
								}
							}
							else if (MathUtil.Mid(nameChars4To6, 1, 1) == StringResources.GetString(923160843))
							{
								if (nameChars5To6 == StringResources.GetString(923158497) || nameChars5To6 == StringResources.GetString(923158488) || nameChars5To6 == StringResources.GetString(923158479) || nameChars5To6 == StringResources.GetString(923158470) || nameChars5To6 == StringResources.GetString(923158461) || nameChars5To6 == StringResources.GetString(923158452) || nameChars5To6 == StringResources.GetString(923158443))
								{
									next = 2;
								}
							}
						}

						i = next;

						return i;
					}

					// Block size is 1 unless a matched name sets 32 or 64.
					if (spec == 1)
					{
						next = 1;

						if (nameChars2To3 == StringResources.GetString(923158642))
						{
							if (nameChars4To6 == StringResources.GetString(923158633))
							{
								if (inFirstFamily)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
							else if (nameChars4To6 == StringResources.GetString(923158623) || nameChars4To6 == StringResources.GetString(923158613) || nameChars4To6 == StringResources.GetString(923158603) || nameChars4To6 == StringResources.GetString(923158593))
							{
								if (inFirstFamily)
								{
									next = 32;
								}
								else
								{
									next = 32;
								}
							}
							else if (nameChars4To6 == StringResources.GetString(923158583))
							{
								if (inFirstFamily)
								{
									next = 32;
								}
								else
								{
									next = 32;
								}
							}
							else if (nameChars4To6 == StringResources.GetString(923158573))
							{
								if (inFirstFamily)
								{
									next = 32;
								}
								else
								{
									next = 32;
								}
							}
							else if (nameChars4To6 == StringResources.GetString(923158563))
							{
								if (inFirstFamily)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
						}
						else if (nameChars2To3 == StringResources.GetString(923158553))
						{
							if (nameChars4To6 == StringResources.GetString(923158633))
							{
								if (inFirstFamily)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
						}
						else if (nameChars2To3 == StringResources.GetString(923158544))
						{
							if (nameChars4To6 == StringResources.GetString(923158633))
							{
								if (inFirstFamily)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
							else if (inFirstFamily && nameChars4To6 == StringResources.GetString(923158535))
							{
								next = 32;
							}
							else if (inFirstFamily && nameChars4To6 == StringResources.GetString(923158525))
							{
								next = 64;
							}
						}
						else if (inSecondFamily && nameChars2To3 == StringResources.GetString(923158515))
						{
							if (nameChars4To6 == StringResources.GetString(923158633))
							{
								next = 64;
							}
							else if (nameChars4To6 == StringResources.GetString(923158535))
							{
								next = 32;
							}
							else if (nameChars4To6 == StringResources.GetString(923158525))
							{
								next = 64;
							}
						}
						else if (inFirstFamily && nameChars2To3 == StringResources.GetString(923158506))
						{
							if (MathUtil.Mid(nameChars4To6, 1, 1) == StringResources.GetString(923160835))
							{
								if (nameChars5To6 == StringResources.GetString(923158497) || nameChars5To6 == StringResources.GetString(923158488) || nameChars5To6 == StringResources.GetString(923158479) || nameChars5To6 == StringResources.GetString(923158470) || nameChars5To6 == StringResources.GetString(923158461) || nameChars5To6 == StringResources.GetString(923158452) || nameChars5To6 == StringResources.GetString(923158443))
								{
									next = 32;
								}
							}
							else if (MathUtil.Mid(nameChars4To6, 1, 1) == StringResources.GetString(923160843))
							{
								if (nameChars5To6 == StringResources.GetString(923158497) || nameChars5To6 == StringResources.GetString(923158488) || nameChars5To6 == StringResources.GetString(923158479) || nameChars5To6 == StringResources.GetString(923158470) || nameChars5To6 == StringResources.GetString(923158461) || nameChars5To6 == StringResources.GetString(923158452) || nameChars5To6 == StringResources.GetString(923158443))
								{
									next = 32;
								}
							}
						}
						else if (inSecondFamily && nameChars2To3 == StringResources.GetString(923158434))
						{
							if (MathUtil.Mid(nameChars4To6, 1, 1) == StringResources.GetString(923160835))
							{
								if (nameChars5To6 == StringResources.GetString(923158497) || nameChars5To6 == StringResources.GetString(923158488) || nameChars5To6 == StringResources.GetString(923158479) || nameChars5To6 == StringResources.GetString(923158470) || nameChars5To6 == StringResources.GetString(923158461) || nameChars5To6 == StringResources.GetString(923158452) || nameChars5To6 == StringResources.GetString(923158443))
								{
									next = 32;
								}
							}
							else if (MathUtil.Mid(nameChars4To6, 1, 1) == StringResources.GetString(923160843))
							{
								if (nameChars5To6 == StringResources.GetString(923158497) || nameChars5To6 == StringResources.GetString(923158488) || nameChars5To6 == StringResources.GetString(923158479) || nameChars5To6 == StringResources.GetString(923158470) || nameChars5To6 == StringResources.GetString(923158461) || nameChars5To6 == StringResources.GetString(923158452) || nameChars5To6 == StringResources.GetString(923158443))
								{
									next = 32;
								}
							}
						}
						else if (nameChars2To3 == StringResources.GetString(923158425))
						{
							// n4 above 64 selects 32, e.g. n4 = 64 gives 1 and n4 = 65 gives 32.
							if (nameChars4To6 == StringResources.GetString(923158633))
							{
								if (inFirstFamily)
								{
									if (n4 <= 64)
									{
										next = 1;
									}
									else
									{
										next = 32;
									}
								}
								else if (n4 <= 64)
								{
									next = 1;
								}
								else
								{
									next = 32;
								}
							}
						}
						else if (nameChars2To3 == StringResources.GetString(923158416))
						{
							// Same rule as above, keyed on n2.
							if (nameChars4To6 == StringResources.GetString(923158633))
							{
								if (inFirstFamily)
								{
									if (n2 <= 64)
									{
										next = 1;
									}
									else
									{
										next = 32;
									}
								}
								else if (n2 <= 64)
								{
									next = 1;
								}
								else
								{
									next = 32;
								}
							}
						}
						else if (nameChars2To3 == StringResources.GetString(923158452))
						{
							if (nameChars4To6 == StringResources.GetString(923158563))
							{
								if (inFirstFamily)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
						}
						else if (nameChars2To3 == StringResources.GetString(923158407))
						{
							if (nameChars4To6 == StringResources.GetString(923158398))
							{
								if (inFirstFamily)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
						}
						else if (inFirstFamily && nameChars2To3 == StringResources.GetString(923158388))
						{
							if (nameChars4To6 == StringResources.GetString(923158379))
							{
								next = 1;
							}
						}

						i = next;

						return i;
					}

					// Crossover is 0 unless a matched name sets 32 or 128.
					next = 0;

					if (nameChars2To3 == StringResources.GetString(923158642))
					{
						if (nameChars4To6 == StringResources.GetString(923158623) || nameChars4To6 == StringResources.GetString(923158613) || nameChars4To6 == StringResources.GetString(923158603) || nameChars4To6 == StringResources.GetString(923158593))
						{
							if (inFirstFamily)
							{
								next = 128;
							}
							else
							{
								next = 128;
							}
						}
						else if (nameChars4To6 == StringResources.GetString(923158583))
						{
							if (inFirstFamily)
							{
								next = 128;
							}
							else
							{
								next = 128;
							}
						}
						else if (nameChars4To6 == StringResources.GetString(923158573))
						{
							if (inFirstFamily)
							{
								next = 128;
							}
							else
							{
								next = 128;
							}
						}
					}
					else if (nameChars2To3 == StringResources.GetString(923158544))
					{
						if (inFirstFamily && nameChars4To6 == StringResources.GetString(923158535))
						{
							next = 32;
						}
					}
					else if (inSecondFamily && nameChars2To3 == StringResources.GetString(923158515))
					{
						if (nameChars4To6 == StringResources.GetString(923158535))
						{
							next = 32;
						}
					}
					else if (inFirstFamily && nameChars2To3 == StringResources.GetString(923158506))
					{
						if (MathUtil.Mid(nameChars4To6, 1, 1) == StringResources.GetString(923160835) && (nameChars5To6 == StringResources.GetString(923158497) || nameChars5To6 == StringResources.GetString(923158488) || nameChars5To6 == StringResources.GetString(923158479) || nameChars5To6 == StringResources.GetString(923158470) || nameChars5To6 == StringResources.GetString(923158461) || nameChars5To6 == StringResources.GetString(923158452) || nameChars5To6 == StringResources.GetString(923158443)))
						{
							next = 128;
						}
					}
					else if (inSecondFamily && nameChars2To3 == StringResources.GetString(923158434))
					{
						if (MathUtil.Mid(nameChars4To6, 1, 1) == StringResources.GetString(923160835) && (nameChars5To6 == StringResources.GetString(923158497) || nameChars5To6 == StringResources.GetString(923158488) || nameChars5To6 == StringResources.GetString(923158479) || nameChars5To6 == StringResources.GetString(923158470) || nameChars5To6 == StringResources.GetString(923158461) || nameChars5To6 == StringResources.GetString(923158452) || nameChars5To6 == StringResources.GetString(923158443)))
						{
							next = 128;
						}
					}

					i = next;

					return i;
				}
			case 4:
				{
					i = 6;

					break;
				}

			case 5:
				{
					i = 2;

					break;
				}

			case 6:
				{
					// Truncates min(n1, n2) * 1.6, e.g. n1 = 10 and n2 = 25 give 16.
					i = Convert.ToInt32(Math.Truncate(Convert.ToSingle(Math.Min(n1, n2)) * 1.6));

					break;
				}

			case 7:
				{
					i = 1;

					break;
				}

			case 8:
				{
					i = 50;

					break;
				}

			case 9:
				{
					i = 25;

					break;
				}

			case 10:
				{
					i = 1;

					if (i == 1)
					{
						i = arrayPool.ValidateParameters(0, 0.0, 1.0);
					}

					break;
				}

			case 11:
				{
					i = 1;

					if (i == 1)
					{
						i = arrayPool.ValidateParameters(1, 0.0, 1.0);
					}

					break;
				}

			case 12:
			case 13:
			case 14:
			case 15:
			case 16:
				{
					// All arguments pass through unchanged, including spec.
					i = timerSource.ComputeBinCount(spec, routineName, options, n1, n2, n3, n4);

					break;
				}
		}

		return i;
	}
}
