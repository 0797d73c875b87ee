/*
 * Builds a SolverOptions from an encoded operation stream. Translate creates an empty
 * SolverOptions and passes it, with the stream and string list, to the inherited lnt.
 * EmitOperation then applies one decoded operation at a time to that object. The code from loi()
 * picks the setter. Code 12 also carries a second code from loj(), which selects a further group
 * of setters; several of these act on the text state returned by GetOptions(). Codes that match no
 * case leave the options unchanged.
 */
using System;
using System.Collections.Generic;

internal sealed class CommandTranslator : ajy<SolverOptions, SolverOptions>
{
	public override SolverOptions Translate(ByteStream stream, IReadOnlyList<string> strings)
	{
		SolverOptions options = new SolverOptions();
		lnt(options, stream, strings);
		return options;
	}

	protected override void EmitOperation(SolverOptions options, List<ajz> operands, aka operation, IReadOnlyList<string> strings)
	{
		// Operands are read from the front of the list. Cases that need several values remove each
		// one after reading it with RemoveAt(0), so the caller's list is changed.
		switch (operation.loi())
		{
		case 0:
			options.SetLabel(lnv(operands, strings));
			break;
		case 1:
			options.SetDescription(lnv(operands, strings));
			break;
		case 2:
			options.SetCategory(lnv(operands, strings));
			break;
		case 3:
			options.SetTag(lnv(operands, strings));
			break;
		case 4:
			options.SetSource(lnv(operands, strings));
			break;
		case 5:
			options.SetOffset(lnw(operands));
			break;
		case 12:
			{
				// Code 12 cannot be handled without its sub-code, so a missing sub-code throws
				// instead of being ignored like an unknown code.
				byte? subCode = operation.loj();
				if (subCode == null)
				{
					throw new InvalidOperationException(StringTable.plg(-908893666));
				}
				subCode = operation.loj();
				byte value = subCode.Value;
				switch (value)
				{
				case 0:
					options.SetUnit(lnv(operands, strings));
					break;
				case 1:
					// Enabled is true only when the first operand's loe() equals exactly 1. A
					// value of 0, 2 or 0.5 gives false.
					options.SetEnabled(operands[0].loe() == 1m);
					break;
				case 2:
					options.SetMinimum(operands[0].loe());
					break;
				case 3:
					options.SetLowerBound(operands[0].loe());
					break;
				case 4:
					options.SetUpperBound(operands[0].loe());
					break;
				case 5:
					options.SetStep(operands[0].loe());
					break;
				case 6:
					options.SetKind((PartKind)lny(operands, 2));
					break;
				case 7:
					{
						decimal[] array = lnx(operands);
						// Only arrays of 4 or 6 elements are accepted, and both sizes go to
						// PdfMatrix.FromArray. Any other length throws, with the array in the
						// message.
						if (array.Length == 4)
						{
							options.SetTolerance(PdfMatrix.FromArray(array));
						}
						else
						{
							if (array.Length != 6)
							{
								throw new InvalidOperationException(string.Format(StringTable.plg(-908893600), (object)array));
							}
							options.SetTolerance(PdfMatrix.FromArray(array));
						}
						break;
					}
				case 8:
					options.SetMean(operands[0].loe());
					break;
				case 20:
					options.SetCount(lny(operands, 0));
					break;
				case 21:
					options.SetFormula(lnv(operands, strings));
					break;
				case 22:
					options.SetComment(lnv(operands, strings));
					break;
				case 23:
					options.SetBounds(loa(operands));
					break;
				case 30:
					{
						// The three operands come in a fixed order: name, style, then size. After
						// the two removals, the size sits at index 0. The new font replaces the
						// one in the text state, and the options are marked fixed.
						string fontName = lnv(operands, strings);
						operands.RemoveAt(0);
						string fontStyle = lnv(operands, strings);
						operands.RemoveAt(0);
						int fontSize = lny(operands, 0);
						TextState textState = options.GetOptions();
						FontResource font = new FontResource();
						font.usb(fontName);
						font.usd(fontStyle);
						font.usf(fontSize);
						textState.SetFont(font);
						options.SetFixed(true);
						break;
					}
				case 31:
					options.GetOptions().SetHorizontalScale(lny(operands, 0));
					break;
				case 32:
					options.GetOptions().SetVerticalScale(lny(operands, 0));
					break;
				case 33:
					options.GetOptions().SetRenderMode(lny(operands, 0));
					break;
				case 34:
					options.GetOptions().SetLimit(lny(operands, 0));
					break;
				case 35:
					options.GetOptions().SetLineWidth(lny(operands, 0));
					break;
				case 36:
					options.GetOptions().SetCharSpacing(lny(operands, 0));
					break;
				case 37:
					options.GetOptions().SetWordSpacing(lny(operands, 0));
					break;
				case 38:
					options.GetOptions().SetText(lnv(operands, strings));
					break;
				// An unknown sub-code returns without changing the options.
				default:
					return;
				}
				break;
			}
		case 13:
			// An empty operand list is allowed here and gives a deviation of 0.
			options.SetDeviation((operands.Count <= 0) ? 0m : operands[0].loe());
			break;
		case 14:
			options.SetWeights(lnx(operands));
			break;
		case 15:
			options.SetFirstIndex(lny(operands, 0));
			break;
		case 16:
			options.SetSecondIndex(lny(operands, 0));
			break;
		case 17:
			options.SetThirdIndex(lny(operands, 0));
			break;
		case 18:
			{
				// The column comes first and is then removed, so the row becomes operand 0.
				// Operands (3, 7) give GridPoint(3, 7).
				int column = lny(operands, 0);
				operands.RemoveAt(0);
				int row = lny(operands, 0);
				options.SetAnchor(new SolverOptions.GridPoint(column, row));
				break;
			}
		}
	}
}
