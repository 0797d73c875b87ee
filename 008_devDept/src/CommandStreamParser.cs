/*
 * Splits a token stream into sj items, collecting operand expressions until an identifier or a ccg
 * token consumes them. A ccg token turns the pending operands into a key-value bmj item followed
 * by a RawDataBlock and records a stream offset in num. Other identifiers are resolved through the
 * IResolver. When resolution yields null or fails while a data block is open, the bytes from num
 * onward are appended to that block, and one identifier explicitly extends the last block up to
 * the current position.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class CommandStreamParser : IItemSource
{
	private readonly IResolver resolver;

	public CommandStreamParser(IResolver translator)
	{
		this.resolver = translator;
	}

	public IReadOnlyList<sj> GetItems(int index, ByteReader stream, ILogSink content)
	{
		List<sj> list;
		List<Expression2> list2;

		cjt jsonTokenReader = new cjt(stream, default(xu), null);
		list2 = new List<Expression2>();
		list = new List<sj>();
		long? num = default(long?);
		while (jsonTokenReader.__n3f42ecfc3a24a7eebc0100bf())
		{
			Expression2 jsonToken = jsonTokenReader.__nadfef027efcb829938d01bb6();
			ccg dataToken = jsonToken as ccg;
			if (dataToken != null)
			{
				var dictionary = new Dictionary<ComponentTypes, Expression2>();
				// Pairs each ComponentTypes operand with the one after it: [K1, 5, K2, 7] gives
				// {K1: 5, K2: 7}. A key in last place is dropped, non-key operands are skipped,
				// and a repeated key keeps its last value.
				for (int i = 0; i < list2.Count - 1; i++)
				{
					ComponentTypes z = list2[i] as ComponentTypes;
					if (z != null)
					{
						i++;
						dictionary[z] = list2[i];
					}
				}

				list.Add(new bmj(dictionary));
				list.Add(new RawDataBlock(dataToken.__n0ce858176c10591027e40dcc()));
				num = jsonTokenReader.__nb5ac5eeed4fcf89a2d222f1b() - 2;
				list2.Clear();
			}
			else
			{
				Identifier2 identifier = jsonToken as Identifier2;
				if (identifier != null)
				{
					if (identifier.GetValue() == ResourceStrings.GetString(984699165))
					{
						sj last = ((list.Count <= 0) ? null : list[list.Count - 1]);
						RawDataBlock block = null;
						if (num.HasValue && last != null)
						{
							block = last as RawDataBlock;
						}

						if (block == null)
						{
							throw new ReaderException(ResourceStrings.GetString(984661587) + string.Format(ResourceStrings.GetString(984661521), index, jsonTokenReader.__nb5ac5eeed4fcf89a2d222f1b()));
						}

						long num2 = jsonTokenReader.__nb5ac5eeed4fcf89a2d222f1b() - 3;
						content.Warning(string.Format(ResourceStrings.GetString(984661547), num2));

						// Byte count between the recorded and current offsets; with num 100 and
						// num2 160, 60 bytes are read from offset 100, then the saved stream
						// position is restored.
						int num6 = (int)(num2 - num.Value);
						long num7 = stream.GetPosition();
						stream.Seek(num.Value);
						byte[] array = new byte[num6];
						if (stream.ReadInto(array, default(int?)) != num6)
						{
							throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984661648), num6, index) + string.Format(ResourceStrings.GetString(984661847), num.Value));
						}

						list.Remove(block);
						list.Add(new RawDataBlock(block.GetData().Concat(array).ToArray()));
						num = num2;
						stream.Seek(num7);
					}
					else
					{
						sj item;
						try
						{
							item = this.resolver.Resolve(identifier, list2);
						}
						catch (Exception ex)
						{
							RawDataBlock lastBlock;
							int lastIndex;
							// A failed resolution is logged and skipped only when a data block is
							// still open at the end of the list; otherwise the exception is
							// rethrown.
							if (CommandStreamParser.TryFindLastDataBlock(list, out lastBlock, out lastIndex))
							{
								content.__n34f0d28fe476fe6d0a6f71f4(string.Format(ResourceStrings.GetString(984661784), stream.GetPosition(), index), ex);
								item = null;
							}
							else
							{
								throw;
							}
						}

						if (item != null)
						{
							list.Add(item);
						}
						else if (list.Count > 0)
						{
							RawDataBlock previousBlock;
							int blockIndex;
							if (CommandStreamParser.TryFindLastDataBlock(list, out previousBlock, out blockIndex) && num.HasValue)
							{
								content.Warning(string.Format(ResourceStrings.GetString(984661982), identifier.GetValue(), num) + ResourceStrings.GetString(984661896));
								IReadOnlyList<byte> readOnlyList = jsonTokenReader.adqe(num.Value);
								list.RemoveRange(blockIndex, list.Count - blockIndex);
								RawDataBlock mergedBlock = new RawDataBlock(previousBlock.GetData().Concat(readOnlyList).ToList());
								list.Add(mergedBlock);
								num = jsonTokenReader.__nb5ac5eeed4fcf89a2d222f1b() - 3;
							}
							else
							{
								if (identifier.GetValue() == ResourceStrings.GetString(984661933))
								{
									list2.Add(NumericObject.ofz);
									// Keeps the pending operands, because continue skips the clear
									// below, and adds NumericObject.ofz to them.
									continue;
								}

								content.Warning(ResourceStrings.GetString(984661927) + identifier.GetValue() + ResourceStrings.GetString(984658022));
							}
						}
					}

					// Every other identifier path discards the pending operands, so they do not
					// carry over to the next identifier.
					list2.Clear();
				}
				else
				{
					if (jsonToken is Identifier2)
					{
						continue;
					}

					list2.Add(jsonToken);
				}
			}
		}

		return list;
	}

	private static bool TryFindLastDataBlock(List<sj> result, out RawDataBlock pictureBuffer, out int index)
	{
		index = -1;
		pictureBuffer = null;
		if (result.Count == 0)
		{
			return false;
		}

		for (int num = result.Count - 1; num >= 0; num--)
		{
			sj sj = result[num];
			RawDataBlock block = sj as RawDataBlock;
			if (block != null)
			{
				pictureBuffer = block;
				index = num;
				return true;
			}

			if (sj is crn || sj is bmj)
			{
				break;
			}
		}

		return false;
	}
}
