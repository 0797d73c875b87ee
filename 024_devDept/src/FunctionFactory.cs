/*
 * Turns a named call and its parsed argument expressions into an IBlobSerializer object. The
 * constructor scans the assembly once and records which type to build for the value of each
 * implementing type's FunctionName field. RenderAnnotations first tries a fixed switch of
 * one-character names. It then tries a chain of comparisons against names read from StringTable.
 * Only when nothing matches does it build an instance by reflection from the recorded type. The
 * private helpers turn argument expressions into numbers and share a static pool of lists for
 * gathering variable-length numeric arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class FunctionFactory : IAnnotationRenderer
{
	/// <summary>
	/// Maps a FunctionName value to the type that declares it; filled once in the constructor and
	/// afterwards only read by the reflection fallback at the end of RenderAnnotations.
	/// </summary>
	readonly IReadOnlyDictionary<string, Type> constructors;

	public FunctionFactory()
	{
		var allTypes = typeof(FunctionFactory).Assembly.GetTypes();

		var d = new Dictionary<string, Type>();

		foreach (var type in allTypes)
		{
			// Interfaces are skipped; abstract classes are not, so an abstract implementer also
			// needs a FunctionName field.
			if (type.IsInterface)
				continue;

			if (typeof(IBlobSerializer).IsAssignableFrom(type))
			{
				// GetField with only a name finds public fields, and the null target passed to
				// GetValue below requires the field to be static.
				var fi = type.GetField("FunctionName");
				// A single implementing type without this field stops construction of the whole
				// factory.
				if (fi == null)
					throw new InvalidOperationException($"no function name for {type.FullName}");
				var fn = fi.GetValue(null).ToString();
				// Indexer assignment rather than Add: if two types share a FunctionName, the one
				// enumerated later replaces the earlier one instead of throwing.
				d[fn] = type;

			}
		}

		this.constructors = d;
	}

	#region [class] Helper methods

	/// <summary>
	/// Static, so every caller of ReadParameterList shares it; each call borrows one list and hands
	/// it back before returning.
	/// </summary>
	static readonly ObjectPool<decimal> argumentListPool = new ObjectPool<decimal>(10);

	/// <summary>
	/// Gathers numeric values from the arguments in order and stops at the first expression that is
	/// not a NumericObject, returning what it collected so far. With lastIsIndex true the final
	/// argument is left out so the caller can read it separately. For example, arguments 3, 5, 2
	/// give [3, 5], and the 2 is then read as an integer by the "d" case.
	/// </summary>
	static decimal[] ReadParameterList(IReadOnlyList<Expression2> expressions, bool lastIsIndex)
	{
		var args = argumentListPool.Get();

		for (int i = 0; i < expressions.Count - (lastIsIndex ? 1 : 0); i++)
		{
			var expression = expressions[i];

			// Elements of a command list are appended one by one, and a non-numeric element ends
			// the read early.
			if (expression is ReadOnlyCommandList list)
			{
				for (int j = 0; j < list.Count(); j++)
				{
					if (list[j] is not NumericObject numericExpr)
					{
						// The array is copied before the list goes back to the pool, so the result
						// does not change when the pooled list is reused.
						var copy = args.ToArray();
						argumentListPool.Return(args);
						return copy;
					}
					args.Add(numericExpr.Value());
				}
			}

			if (expression is not NumericObject numErr)
			{
				var copy = args.ToArray();
				argumentListPool.Return(args);
				return copy;
			}
			args.Add(numErr.Value());

			continue;
		}

		var o = args.ToArray();
		argumentListPool.Return(args);
		return o;
	}

	/// <summary>
	/// Throws rather than converting when the expression is not numeric; the conversion to int is
	/// left to ValueAsInt.
	/// </summary>
	static int ReadIntegerValue(Expression2 expression)
	{
		if (expression is not NumericObject scalar)
			throw new InvalidOperationException($"expected number, got {expression}");

		return scalar.ValueAsInt();
	}

	/// <summary>
	/// Same check as ReadIntegerValue, returning the full decimal value instead.
	/// </summary>
	static decimal ReadDecimalValue(Expression2 expression)
	{
		if (expression is not NumericObject scalar)
			throw new InvalidOperationException($"expected number, got {expression}");

		return scalar.Value();
	}

	#endregion

	#region [class] IAnnotationRenderer implementation

	/// <summary>
	/// Names are compared by exact, case-sensitive equality, so "B" and "b" build different
	/// objects. Most cases index their arguments without checking the count and assume the expected
	/// number is present. The cases c, v, y and one StringTable-named case instead return null on
	/// an empty argument list. A name that nothing matches, including the reflection table, yields
	/// null.
	/// </summary>
	public IBlobSerializer RenderAnnotations(EndMarker call, IReadOnlyList<Expression2> arguments)
	{
		var name = call.Value();

		switch (name)
		{
			case "'":
			{
				// Exactly one operand is accepted. Text and bound bytes are both wrapped; anything
				// else, including null, is reported by its type name.
				if (arguments.Count != 1)
					throw new InvalidOperationException(string.Format(StringTable.Get(873882014), arguments.Count));
				if (arguments[0] is EncodedText encodedString)
					return new PdfStringObject(encodedString.Value());
				if (arguments[0] is Bound boundString)
					return new PdfStringObject(boundString.GetBytes().ToArray());
				throw new InvalidOperationException(StringTable.Get(873883191) + (arguments[0]?.GetType().Name ?? StringTable.Get(873883241)));
			}
			case "B":
				// Operators without operands return a shared singleton instance instead of a new
				// object.
				return SymbolWriter.Instance;
			case "F":
				return FillOperator.Instance;
			case "G":
				// Fixed-position cases like this read each operand with ReadDecimalValue or
				// ReadIntegerValue, which throw on a non-numeric operand.
				return new DecimalAmount(ReadDecimalValue(arguments[0]));
			case "J":
				return new LevelCode(ReadIntegerValue(arguments[0]));
			case "K":
				return new DecimalQuad(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]), ReadDecimalValue(arguments[2]), ReadDecimalValue(arguments[3]));
			case "M":
				return new OffsetYOperation(ReadDecimalValue(arguments[0]));
			case "Q":
				return RestoreStateOperator.Instance;
			case "S":
				return StrokeOperator.Instance;
			case "W":
				return TerminatorValue.Instance;
			case "b":
				return CloseFillStrokeOperator.Instance;
			case "c":
				// An empty operand list yields null rather than an error; otherwise all six
				// operands must be numeric.
				if (arguments.Count == 0)
					return null;
				return new AffineTransform(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]), ReadDecimalValue(arguments[2]), ReadDecimalValue(arguments[3]), ReadDecimalValue(arguments[4]), ReadDecimalValue(arguments[5]));
			case "d":
				// All operands but the last form the numeric array, and the last is read as an
				// integer. For example, 3 4 0 gives [3, 4] and 0.
				return new DecimalArrayObject(ReadParameterList(arguments, true), ReadIntegerValue(arguments[arguments.Count - 1]));
			case "f":
				return FloatMarker.Instance;
			case "g":
				return new GrayLevel(ReadDecimalValue(arguments[0]));
			case "h":
				return ClosePathOperator.Instance;
			case "i":
				return new NumericOperand(ReadDecimalValue(arguments[0]));
			case "j":
				return new LineJoin(ReadIntegerValue(arguments[0]));
			case "k":
				return new CmykValues(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]), ReadDecimalValue(arguments[2]), ReadDecimalValue(arguments[3]));
			case "l":
				return new DecimalRange(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]));
			case "m":
				return new MoveTo(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]));
			case "n":
				return EndPathOperator.Instance;
			case "q":
				return SaveStateOperator.Instance;
			case "s":
				return CloseStrokeOperator.Instance;
			case "v":
				if (arguments.Count == 0)
					return null;
				return new DecimalQuad2(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]), ReadDecimalValue(arguments[2]), ReadDecimalValue(arguments[3]));
			case "w":
				return new LineWidth(ReadDecimalValue(arguments[0]));
			case "y":
				if (arguments.Count == 0)
					return null;
				return new EndPointCurveOperation(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]), ReadDecimalValue(arguments[2]), ReadDecimalValue(arguments[3]));
		}

		// Names the switch does not handle are compared one at a time against StringTable entries
		// in this fixed order, and the first equal one wins.
		if (name == StringTable.Get(873885653))
			return FillStrokeEvenOddOperator.Instance;
		if (name == StringTable.Get(873885174))
			return FlagValue.Instance;
		if (name == StringTable.Get(873885183))
			return ClipEvenOddOperator.Instance;
		if (name == StringTable.Get(873885156))
			return EvenOddFillStroke.Instance;
		if (name == StringTable.Get(873882405))
			return TextTerminator.Instance;
		if (name == StringTable.Get(873885634))
			return BxSymbol.Instance;
		if (name == StringTable.Get(873885643))
			return ExtendedTag.Instance;
		// The direct cast throws InvalidCastException when the operand is not an InternedString;
		// the same holds for every cast of this form below.
		if (name == StringTable.Get(873884735))
			return new ResourceReference((InternedString)arguments[0]);
		if (name == StringTable.Get(873885065))
		{
			if (arguments.Count == 0)
				return null;
			return new RectangleData(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]), ReadDecimalValue(arguments[2]), ReadDecimalValue(arguments[3]));
		}
		if (name == StringTable.Get(873882262))
			return new DecimalVector(ReadParameterList(arguments, false));
		if (name == StringTable.Get(873882459))
			return new AffineMatrix(ReadParameterList(arguments, false));
		if (name == StringTable.Get(873902963))
			return new ExtGStateResource((InternedString)arguments[0]);
		if (name == StringTable.Get(873881725))
			return new TextRiseOperator(ReadDecimalValue(arguments[0]));
		if (name == StringTable.Get(873902958))
			return new ColorSpaceName((InternedString)arguments[0]);
		if (name == StringTable.Get(873882423))
			return TextOperator.Instance;
		if (name == StringTable.Get(873882428))
			return LabelValue.Instance;
		if (name == StringTable.Get(873881637))
			return new SpacingValue(ReadDecimalValue(arguments[0]));
		if (name == StringTable.Get(873885165))
			return new DecimalSequence(ReadParameterList(arguments, false));
		if (name == StringTable.Get(873881625))
			return new FontSelection((InternedString)arguments[0], ReadDecimalValue(arguments[1]));
		if (name == StringTable.Get(873881606))
			return new ScaleValue(ReadDecimalValue(arguments[0]));
		if (name == StringTable.Get(873881615))
			return new LiraAmount(ReadDecimalValue(arguments[0]));
		if (name == StringTable.Get(873881716))
			return new RenderMode(ReadIntegerValue(arguments[0]));
		if (name == StringTable.Get(873881706))
			return new WordSpacing(ReadDecimalValue(arguments[0]));
		if (name == StringTable.Get(873884881))
			return InlineImageBegin.Instance;
		if (name == StringTable.Get(873885045))
			return new StreamItem((InternedString)arguments[0]);
		if (name == StringTable.Get(873885026))
		{
			var pointTag = (InternedString)arguments[0];
			// The second operand may be an inline PropertyMap or a name. Any other shape throws a
			// ParseException that lists all operands joined together.
			if (arguments[1] is PropertyMap pointProperties)
				return new MarkedContentPoint(pointTag, pointProperties);
			if (arguments[1] is InternedString pointPropertiesName)
				return new MarkedContentPoint(pointTag, pointPropertiesName);
			var joined = string.Join(StringTable.Get(873895944), arguments.Select(item => item.ToString()));
			throw new ParseException(StringTable.Get(873881937) + joined + StringTable.Get(873884855));
		}
		if (name == StringTable.Get(873884952))
			return new XObjectInvocation((InternedString)arguments[0]);
		if (name == StringTable.Get(873882386))
			return new TextLineMoveOperator(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]));
		if (name == StringTable.Get(873882395))
			return new Measure(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]));
		if (name == StringTable.Get(873884996))
			return new ShadingFill((InternedString)arguments[0]);
		if (name == StringTable.Get(873882165))
			return new RgbFillColorOperator(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]), ReadDecimalValue(arguments[2]));
		if (name == StringTable.Get(873882153))
			return new ColorComponents(ReadParameterList(arguments, false));
		if (name == StringTable.Get(873882225))
			return new StrokeRgb(ReadDecimalValue(arguments[0]), ReadDecimalValue(arguments[1]), ReadDecimalValue(arguments[2]));
		if (name == StringTable.Get(873882213))
			return new StrokeColorSpace((InternedString)arguments[0]);
		if (name == StringTable.Get(873882559))
		{
			if (arguments.Count != 1)
				throw new InvalidOperationException(string.Format(StringTable.Get(873883440), arguments.Count));
			if (arguments[0] is EncodedText encodedPayload)
				return new StringPayload(encodedPayload.Value());
			if (arguments[0] is Bound boundPayload)
				return new StringPayload(boundPayload.GetBytes().ToArray());
			throw new InvalidOperationException(StringTable.Get(873883511) + (arguments[0]?.GetType().Name ?? StringTable.Get(873883241)));
		}
		if (name == StringTable.Get(873881660))
		{
			if (arguments.Count == 0)
				throw new InvalidOperationException(StringTable.Get(873883575));
			// A single command-list operand is unwrapped into its elements; otherwise every
			// operand, whatever its kind, goes into the array as given.
			if (arguments.Count == 1 && arguments[0] is ReadOnlyCommandList items)
				return new TextArray(items.Value());
			return new TextArray(arguments.ToArray());
		}
		if (name == StringTable.Get(873884929))
			return new BeginMarkedContent((InternedString)arguments[0]);
		if (name == StringTable.Get(873884943))
		{
			var blockTag = (InternedString)arguments[0];
			// Same two accepted shapes for the second operand as the point variant above, building
			// a block instead.
			if (arguments[1] is PropertyMap blockProperties)
				return new MarkedContentBlock(blockTag, blockProperties);
			if (arguments[1] is InternedString blockPropertiesName)
				return new MarkedContentBlock(blockTag, blockPropertiesName);
			var joined = string.Join(StringTable.Get(873895944), arguments.Select(item => item.ToString()));
			throw new ParseException(StringTable.Get(873881893) + joined + StringTable.Get(873884855));
		}
		if (name == StringTable.Get(873885035))
			return EmcMarker.Instance;
		if (name == StringTable.Get(873885120))
		{
			// The last operand decides the form. If it is a name, the operands before it are taken
			// as numbers with a direct cast, so a non-numeric one there throws
			// InvalidCastException. An empty operand list fails on the index of the last item.
			if (arguments[arguments.Count - 1] is InternedString fillPattern)
				return new ColorValues(arguments.Take(arguments.Count - 1).Select(item => ((NumericObject)item).Value()).ToList(), fillPattern);
			if (arguments.All(item => item is NumericObject))
				return new ColorValues(arguments.Select(item => ((NumericObject)item).Value()).ToList());
			var joined = string.Join(StringTable.Get(873895944), arguments.Select(item => item.ToString()));
			throw new ParseException(StringTable.Get(873883220) + joined + StringTable.Get(873884855));
		}
		if (name == StringTable.Get(873882140))
		{
			// Same rules as the fill variant above, building stroke color values instead.
			if (arguments[arguments.Count - 1] is InternedString strokePattern)
				return new StrokeColorValues(arguments.Take(arguments.Count - 1).Select(item => ((NumericObject)item).Value()).ToList(), strokePattern);
			if (arguments.All(item => item is NumericObject))
				return new StrokeColorValues(arguments.Select(item => ((NumericObject)item).Value()).ToList());
			var joined = string.Join(StringTable.Get(873895944), arguments.Select(item => item.ToString()));
			throw new ParseException(StringTable.Get(873883268) + joined + StringTable.Get(873884855));
		}

		// Fallback for every name not handled above, looked up among the FunctionName values
		// collected at construction.
		if (!constructors.TryGetValue(call.Value(), out var ctor))
			return null;

		var ctordesc = ctor.GetConstructors(System.Reflection.BindingFlags.Instance |
		                                    System.Reflection.BindingFlags.Public |
		                                    System.Reflection.BindingFlags.NonPublic);
		if (ctordesc.Length == 0)
			throw new InvalidOperationException($"no constructor for {ctor.FullName}");

		// Only the first constructor that reflection returns is considered.
		var first = ctordesc[0];
		// A private first constructor marks a singleton, so the static Instance field is returned
		// instead of constructing.
		if (first.IsPrivate)
			return (IBlobSerializer) ctor.GetField("Instance").GetValue(null);

		// Constructor parameters are filled left to right, each consuming one or more operands
		// starting at idx, and surplus operands are ignored. For example, a constructor taking
		// (InternedString, decimal[]) with operands name A, 1, 2, 3 receives A and [1, 2, 3].
		var parms = first.GetParameters();

		var idx = 0;
		var args = new List<object>();

		foreach (var p in parms)
		{
			// Running out of operands before the last parameter is an error, even for a decimal[]
			// parameter that could otherwise receive an empty array.
			if (idx >= arguments.Count)
				throw new InvalidOperationException(
					$"error reading .json document, got ({arguments.Count} parameters, trying to parse argument #{idx + 1} for {call.Value()})");

			if (p.ParameterType == typeof(decimal))
			{
				if (arguments[idx] is not NumericObject numericExpressionScalar)
					throw new InvalidOperationException(
						$"error reading .json document, expecting decimal-based class for {ctor.FullName}, got {arguments[idx]}");
				else
					args.Add(numericExpressionScalar.Value());

				++idx;
			}
			else if (p.ParameterType == typeof(int))
			{
				// Int parameters accept any numeric operand and convert it with ValueAsInt.
				if (arguments[idx] is not NumericObject numErr)
					throw new InvalidOperationException(
						$"error reading .json document, expecting decimal-based class for {ctor.FullName}, got {arguments[idx]}");
				else
					args.Add(numErr.ValueAsInt());

				++idx;
			}
			else if (p.ParameterType == typeof(decimal[]))
			{
				//handle the list format, if exists
				if (arguments[idx] is ReadOnlyCommandList el)
				{
					// Non-numeric elements of the list are dropped silently by OfType rather than
					// raising an error.
					args.Add(el.Value().OfType<NumericObject>().Select(number => number.Value()).ToArray());
					++idx;
				}
				else //handle a long list of comma separated items.
				{
					var list = new List<decimal>();

					// Greedily takes consecutive numeric operands; the first non-numeric one stops
					// the run and is left for the next parameter.
					while (idx < arguments.Count)
					{
						if (arguments[idx] is not NumericObject numErr)
							break;
						list.Add(numErr.Value());
						++idx;
					}

					args.Add(list.ToArray());
				}
			}
			else if (p.ParameterType == typeof(InternedString))
			{
				if (arguments[idx] is InternedString interned)
				{
					args.Add(interned);
				}
				else if (arguments[idx] is EncodedText encodedName)
				{
					// Text operands are accepted for name parameters and interned before use.
					args.Add(InternedString.Intern(encodedName.Value()));
				}
				else
				{
					throw new InvalidOperationException(
						$"error reading .json document, invalid parameter, expecting {p.ParameterType.FullName} argument for {ctor.FullName}, got {arguments[idx]}");
				}

				++idx;
			}
			else if (p.ParameterType == typeof(string))
			{
				if (arguments[idx] is EncodedText id)
				{
					args.Add(id.Value());
				}
				else if (arguments[idx] is Bound text)
				{
					args.Add(text.Value());
				}
				else
				{
					throw new InvalidOperationException(
						$"error reading .json document, invalid parameter, expecting {p.ParameterType.FullName} argument for {ctor.FullName}, got {arguments[idx]}");
				}

				++idx;
			}
			else
				throw new NotImplementedException(
					$"error reading .json document, don't know what to do with {p.ParameterType.FullName} for {ctor.FullName}");
		}

		// Invoke wraps any exception thrown by the constructor in a TargetInvocationException.
		return (IBlobSerializer) first.Invoke(args.ToArray());
	}

	#endregion
}
