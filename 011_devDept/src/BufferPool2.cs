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

		int num2 = 0;

		int num6 = 0;

		string text;

		string text2;

		string text3;

		bool flag3;

		bool flag4;

		int num10 = 0;

		string pattern = new string(' ', 1);

		text = new string(' ', 2);

		text2 = new string(' ', 2);

		text3 = new string(' ', 3);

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

					num6 = Convert.ToInt32(Convert.ToChar(MathUtil.Mid(pattern2, 1, 1)));

					num10 = Convert.ToInt32('Z');

					if (num10 == 90 || num10 == 122)
					{
						// Folding happens only when the first character is a lower-case letter. It
						// and any lower-case letters in positions 2–6 are then upper-cased. An
						// upper-case first character leaves positions 2–6 as given.
						if (num6 >= 97 && num6 <= 122)
						{
							MathUtil.SetMid(ref pattern2, 1, 1, Convert.ToChar(num6 - 32));

							for (num2 = 2; num2 <= 6; num2++)
							{
								num6 = Convert.ToInt32(Convert.ToChar(MathUtil.Mid(pattern2, num2, num2)));

								if (num6 >= 97 && num6 <= 122)
								{
									MathUtil.SetMid(ref pattern2, num2, num2, Convert.ToChar(num6 - 32));
								}
							}
						}
					}
					else if (num10 == 233 || num10 == 169)
					{
						if ((num6 >= 129 && num6 <= 137) || (num6 >= 145 && num6 <= 153) || (num6 >= 162 && num6 <= 169))
						{
							MathUtil.SetMid(ref pattern2, 1, 1, Convert.ToChar(num6 + 64));

							for (num2 = 2; num2 <= 6; num2++)
							{
								num6 = Convert.ToInt32(Convert.ToChar(MathUtil.Mid(pattern2, num2, num2)));

								if ((num6 >= 129 && num6 <= 137) || (num6 >= 145 && num6 <= 153) || (num6 >= 162 && num6 <= 169))
								{
									MathUtil.SetMid(ref pattern2, num2, num2, Convert.ToChar(num6 + 64));
								}
							}
						}
					}
					else if (num10 == 218 || num10 == 250)
					{
						if (num6 >= 225 && num6 <= 250)
						{
							MathUtil.SetMid(ref pattern2, 1, 1, Convert.ToChar(num6 - 32));

							for (num2 = 2; num2 <= 6; num2++)
							{
								num6 = Convert.ToInt32(Convert.ToChar(MathUtil.Mid(pattern2, num2, num2)));

								if (num6 >= 225 && num6 <= 250)
								{
									MathUtil.SetMid(ref pattern2, num2, num2, Convert.ToChar(num6 - 32));
								}
							}
						}
					}

					MathUtil.SetMid(ref pattern, MathUtil.Mid(pattern2, 1, 1));

					// The first character selects one of two name families, flag3 or flag4.
					// Anything else returns 1.
					flag3 = pattern == StringResources.GetString(923160720) || pattern == StringResources.GetString(923159460);

					flag4 = pattern == StringResources.GetString(923160612) || pattern == StringResources.GetString(923159370);

					if (!((flag4 | flag3) ? true : false))
					{
						return i;
					}

					// text holds name positions 2–3, text3 positions 4–6 and text2 positions 5–6.
					// All tables below match on these.
					MathUtil.SetMid(ref text, MathUtil.Mid(pattern2, 2, 3));

					MathUtil.SetMid(ref text3, MathUtil.Mid(pattern2, 4, 6));

					MathUtil.SetMid(ref text2, MathUtil.Mid(text3, 2, 3));

					// Minimum block size is 2 unless a matched name raises it to 8.
					if (spec == 2)
					{
						next = 2;

						if (text == StringResources.GetString(923158642))
						{
							if (text3 == StringResources.GetString(923158623) || text3 == StringResources.GetString(923158613) || text3 == StringResources.GetString(923158603) || text3 == StringResources.GetString(923158593))
							{
								if (flag3)
								{
									next = 2;
								}
								else
								{
									next = 2;
								}
							}
							else if (text3 == StringResources.GetString(923158583))
							{
								if (flag3)
								{
									next = 2;
								}
								else
								{
									next = 2;
								}
							}
							else if (text3 == StringResources.GetString(923158573))
							{
								if (flag3)
								{
									next = 2;
								}
								else
								{
									next = 2;
								}
							}
							else if (text3 == StringResources.GetString(923158563))
							{
								if (flag3)
								{
									next = 2;
								}
								else
								{
									next = 2;
								}
							}
						}
						else if (text == StringResources.GetString(923158544))
						{
							if (text3 == StringResources.GetString(923158633))
							{
								if (flag3)
								{
									next = 8;
								}
								else
								{
									next = 8;
								}
							}
							else if (flag3 && text3 == StringResources.GetString(923158535))
							{
								next = 2;
							}
						}
						else if (flag4 && text == StringResources.GetString(923158515))
						{
							if (text3 == StringResources.GetString(923158535))
							{
								next = 2;
							}
						}
						else if (flag3 && text == StringResources.GetString(923158506))
						{
							if (MathUtil.Mid(text3, 1, 1) == StringResources.GetString(923160835))
							{
								if (text2 == StringResources.GetString(923158497) || text2 == StringResources.GetString(923158488) || text2 == StringResources.GetString(923158479) || text2 == StringResources.GetString(923158470) || text2 == StringResources.GetString(923158461) || text2 == StringResources.GetString(923158452) || text2 == StringResources.GetString(923158443))
								{
									next = 2;
								}
							}
							else if (MathUtil.Mid(text3, 1, 1) == StringResources.GetString(923160843))
							{
								if (text2 == StringResources.GetString(923158497) || text2 == StringResources.GetString(923158488) || text2 == StringResources.GetString(923158479) || text2 == StringResources.GetString(923158470) || text2 == StringResources.GetString(923158461) || text2 == StringResources.GetString(923158452) || text2 == StringResources.GetString(923158443))
								{
									next = 2;
								}
							}
						}
						else if (flag4 && text == StringResources.GetString(923158434))
						{
							if (MathUtil.Mid(text3, 1, 1) == StringResources.GetString(923160835))
							{
								if (text2 == StringResources.GetString(923158497) || text2 == StringResources.GetString(923158488) || text2 == StringResources.GetString(923158479) || text2 == StringResources.GetString(923158470) || text2 == StringResources.GetString(923158461) || text2 == StringResources.GetString(923158452) || text2 == StringResources.GetString(923158443))
								{
									next = 2;
								}
							}
							else if (MathUtil.Mid(text3, 1, 1) == StringResources.GetString(923160843))
							{
								if (text2 == StringResources.GetString(923158497) || text2 == StringResources.GetString(923158488) || text2 == StringResources.GetString(923158479) || text2 == StringResources.GetString(923158470) || text2 == StringResources.GetString(923158461) || text2 == StringResources.GetString(923158452) || text2 == StringResources.GetString(923158443))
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

						if (text == StringResources.GetString(923158642))
						{
							if (text3 == StringResources.GetString(923158633))
							{
								if (flag3)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
							else if (text3 == StringResources.GetString(923158623) || text3 == StringResources.GetString(923158613) || text3 == StringResources.GetString(923158603) || text3 == StringResources.GetString(923158593))
							{
								if (flag3)
								{
									next = 32;
								}
								else
								{
									next = 32;
								}
							}
							else if (text3 == StringResources.GetString(923158583))
							{
								if (flag3)
								{
									next = 32;
								}
								else
								{
									next = 32;
								}
							}
							else if (text3 == StringResources.GetString(923158573))
							{
								if (flag3)
								{
									next = 32;
								}
								else
								{
									next = 32;
								}
							}
							else if (text3 == StringResources.GetString(923158563))
							{
								if (flag3)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
						}
						else if (text == StringResources.GetString(923158553))
						{
							if (text3 == StringResources.GetString(923158633))
							{
								if (flag3)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
						}
						else if (text == StringResources.GetString(923158544))
						{
							if (text3 == StringResources.GetString(923158633))
							{
								if (flag3)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
							else if (flag3 && text3 == StringResources.GetString(923158535))
							{
								next = 32;
							}
							else if (flag3 && text3 == StringResources.GetString(923158525))
							{
								next = 64;
							}
						}
						else if (flag4 && text == StringResources.GetString(923158515))
						{
							if (text3 == StringResources.GetString(923158633))
							{
								next = 64;
							}
							else if (text3 == StringResources.GetString(923158535))
							{
								next = 32;
							}
							else if (text3 == StringResources.GetString(923158525))
							{
								next = 64;
							}
						}
						else if (flag3 && text == StringResources.GetString(923158506))
						{
							if (MathUtil.Mid(text3, 1, 1) == StringResources.GetString(923160835))
							{
								if (text2 == StringResources.GetString(923158497) || text2 == StringResources.GetString(923158488) || text2 == StringResources.GetString(923158479) || text2 == StringResources.GetString(923158470) || text2 == StringResources.GetString(923158461) || text2 == StringResources.GetString(923158452) || text2 == StringResources.GetString(923158443))
								{
									next = 32;
								}
							}
							else if (MathUtil.Mid(text3, 1, 1) == StringResources.GetString(923160843))
							{
								if (text2 == StringResources.GetString(923158497) || text2 == StringResources.GetString(923158488) || text2 == StringResources.GetString(923158479) || text2 == StringResources.GetString(923158470) || text2 == StringResources.GetString(923158461) || text2 == StringResources.GetString(923158452) || text2 == StringResources.GetString(923158443))
								{
									next = 32;
								}
							}
						}
						else if (flag4 && text == StringResources.GetString(923158434))
						{
							if (MathUtil.Mid(text3, 1, 1) == StringResources.GetString(923160835))
							{
								if (text2 == StringResources.GetString(923158497) || text2 == StringResources.GetString(923158488) || text2 == StringResources.GetString(923158479) || text2 == StringResources.GetString(923158470) || text2 == StringResources.GetString(923158461) || text2 == StringResources.GetString(923158452) || text2 == StringResources.GetString(923158443))
								{
									next = 32;
								}
							}
							else if (MathUtil.Mid(text3, 1, 1) == StringResources.GetString(923160843))
							{
								if (text2 == StringResources.GetString(923158497) || text2 == StringResources.GetString(923158488) || text2 == StringResources.GetString(923158479) || text2 == StringResources.GetString(923158470) || text2 == StringResources.GetString(923158461) || text2 == StringResources.GetString(923158452) || text2 == StringResources.GetString(923158443))
								{
									next = 32;
								}
							}
						}
						else if (text == StringResources.GetString(923158425))
						{
							// n4 above 64 selects 32, e.g. n4 = 64 gives 1 and n4 = 65 gives 32.
							if (text3 == StringResources.GetString(923158633))
							{
								if (flag3)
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
						else if (text == StringResources.GetString(923158416))
						{
							// Same rule as above, keyed on n2.
							if (text3 == StringResources.GetString(923158633))
							{
								if (flag3)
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
						else if (text == StringResources.GetString(923158452))
						{
							if (text3 == StringResources.GetString(923158563))
							{
								if (flag3)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
						}
						else if (text == StringResources.GetString(923158407))
						{
							if (text3 == StringResources.GetString(923158398))
							{
								if (flag3)
								{
									next = 64;
								}
								else
								{
									next = 64;
								}
							}
						}
						else if (flag3 && text == StringResources.GetString(923158388))
						{
							if (text3 == StringResources.GetString(923158379))
							{
								next = 1;
							}
						}

						i = next;

						return i;
					}

					// Crossover is 0 unless a matched name sets 32 or 128.
					next = 0;

					if (text == StringResources.GetString(923158642))
					{
						if (text3 == StringResources.GetString(923158623) || text3 == StringResources.GetString(923158613) || text3 == StringResources.GetString(923158603) || text3 == StringResources.GetString(923158593))
						{
							if (flag3)
							{
								next = 128;
							}
							else
							{
								next = 128;
							}
						}
						else if (text3 == StringResources.GetString(923158583))
						{
							if (flag3)
							{
								next = 128;
							}
							else
							{
								next = 128;
							}
						}
						else if (text3 == StringResources.GetString(923158573))
						{
							if (flag3)
							{
								next = 128;
							}
							else
							{
								next = 128;
							}
						}
					}
					else if (text == StringResources.GetString(923158544))
					{
						if (flag3 && text3 == StringResources.GetString(923158535))
						{
							next = 32;
						}
					}
					else if (flag4 && text == StringResources.GetString(923158515))
					{
						if (text3 == StringResources.GetString(923158535))
						{
							next = 32;
						}
					}
					else if (flag3 && text == StringResources.GetString(923158506))
					{
						if (MathUtil.Mid(text3, 1, 1) == StringResources.GetString(923160835) && (text2 == StringResources.GetString(923158497) || text2 == StringResources.GetString(923158488) || text2 == StringResources.GetString(923158479) || text2 == StringResources.GetString(923158470) || text2 == StringResources.GetString(923158461) || text2 == StringResources.GetString(923158452) || text2 == StringResources.GetString(923158443)))
						{
							next = 128;
						}
					}
					else if (flag4 && text == StringResources.GetString(923158434))
					{
						if (MathUtil.Mid(text3, 1, 1) == StringResources.GetString(923160835) && (text2 == StringResources.GetString(923158497) || text2 == StringResources.GetString(923158488) || text2 == StringResources.GetString(923158479) || text2 == StringResources.GetString(923158470) || text2 == StringResources.GetString(923158461) || text2 == StringResources.GetString(923158452) || text2 == StringResources.GetString(923158443)))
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
