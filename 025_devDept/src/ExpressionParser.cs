/*
 * Builds an Exp tree from an infix text formula by recursive descent over a character cursor.
 * Parse calls ParseExpression, which reads an optional sign, then a bracketed group or an operand
 * (number, function call, constant or parameter), then one binary operator and the whole rest of
 * the text as its right side. It then rotates that right side so operators of higher or equal
 * level bind to the left. All calls share text, position, Parameters and enclosedNodes, and Parse
 * turns any error into null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using devDept.Geometry.ConstraintSolver;
using Op = devDept.Geometry.ConstraintSolver.Exp.Op;

internal sealed class ExpressionParser
{
	// fields
	private string text;

	private int position;

	/// <summary>
	/// Keys come from StringLookup; GetFunction returns Op.Undefined for any other name, which
	/// ParseOperand then tries as a constant or parameter.
	/// </summary>
	private Dictionary<string, Op> functions = new Dictionary<string, Op>
	{
		{
			StringLookup.GetString(1159920426),
			Op.Sin
		},
		{
			StringLookup.GetString(1159920444),
			Op.Cos
		},
		{
			StringLookup.GetString(1159920438),
			Op.Atan2
		},
		{
			StringLookup.GetString(1159920458),
			Op.Sqr
		},
		{
			StringLookup.GetString(1159920476),
			Op.Sqrt
		},
		{
			StringLookup.GetString(1159920471),
			Op.Abs
		},
		{
			StringLookup.GetString(1159920489),
			Op.Sign
		},
		{
			StringLookup.GetString(1159920508),
			Op.ACos
		},
		{
			StringLookup.GetString(1159920503),
			Op.Cos
		},
		{
			StringLookup.GetString(1159920522),
			Op.Exp
		},
		{
			StringLookup.GetString(1159920540),
			Op.Sinh
		},
		{
			StringLookup.GetString(1159920535),
			Op.Cosh
		},
		{
			StringLookup.GetString(1159920554),
			Op.SFres
		},
		{
			StringLookup.GetString(1159920574),
			Op.CFres
		}
	};

	private Dictionary<char, Op> operators = new Dictionary<char, Op>
	{
		{
			'+',
			Op.Add
		},
		{
			'-',
			Op.Sub
		},
		{
			'*',
			Op.Mul
		},
		{
			'/',
			Op.Div
		}
	};

	/// <summary>
	/// Holds the values of pi and e; ParseOperand checks this table before Parameters, so a
	/// matching name becomes a numeric node, never a Param.
	/// </summary>
	private Dictionary<string, double> constants = new Dictionary<string, double>
	{
		{
			StringLookup.GetString(1159920562),
			3.141592653589793
		},
		{
			StringLookup.GetString(1159920587),
			2.718281828459045
		}
	};

	/// <summary>
	/// Names match exactly with ==; the first occurrence creates a Param marked variable and later
	/// ones reuse it, so in x*x both nodes share one Param.
	/// </summary>
	public List<Param> Parameters = new List<Param>();

	/// <summary>
	/// Roots of bracketed groups, compared by reference in CanRegroup so a rotation never pulls an
	/// operand into or out of a bracket.
	/// </summary>
	private List<Exp> enclosedNodes = new List<Exp>();

	// constructors
	public ExpressionParser(string expression)
	{
		text = expression;
	}

	// methods
	public static void EvaluateSamples()
	{
		// Parses each sample, then evaluates each keyed formula with amyw(); the result and the
		// paired number are both discarded, so nothing is compared.
		List<string>.Enumerator sampleEnumerator = new List<string>
		{
			StringLookup.GetString(1159920579),
			StringLookup.GetString(1159920599),
			StringLookup.GetString(1159920615),
			StringLookup.GetString(1159920624),
			StringLookup.GetString(1159920131),
			StringLookup.GetString(1159920174),
			StringLookup.GetString(1159920184),
			StringLookup.GetString(1159920212),
			StringLookup.GetString(1159920268)
		}.GetEnumerator();
		try
		{
			while (sampleEnumerator.MoveNext())
			{
				ExpressionParser parser = new ExpressionParser(sampleEnumerator.Current);
				parser.Parse();
			}
		}
		finally
		{
			sampleEnumerator.Dispose();
		}
		Dictionary<string, double>.Enumerator valueEnumerator = new Dictionary<string, double>
		{
			{
				StringLookup.GetString(1159920313),
				6.0
			},
			{
				StringLookup.GetString(1159920333),
				3.0
			},
			{
				StringLookup.GetString(1159920321),
				0.0
			},
			{
				StringLookup.GetString(1159920342),
				4.0
			},
			{
				StringLookup.GetString(1159920356),
				4.0
			},
			{
				StringLookup.GetString(1159920378),
				2.0
			},
			{
				StringLookup.GetString(1159919880),
				20.0
			},
			{
				StringLookup.GetString(1159919896),
				20.0
			},
			{
				StringLookup.GetString(1159919914),
				30.0
			},
			{
				StringLookup.GetString(1159919924),
				30.0
			},
			{
				StringLookup.GetString(1159919938),
				1.0
			},
			{
				StringLookup.GetString(1159919959),
				1.0
			},
			{
				StringLookup.GetString(1159920562),
				3.141592653589793
			},
			{
				StringLookup.GetString(1159920587),
				2.718281828459045
			}
		}.GetEnumerator();
		try
		{
			while (valueEnumerator.MoveNext())
			{
				KeyValuePair<string, double> keyValuePair = valueEnumerator.Current;
				ExpressionParser parser = new ExpressionParser(keyValuePair.Key);
				_ = parser.Parse().amyw();
				_ = keyValuePair.Value;
			}
		}
		finally
		{
			valueEnumerator.Dispose();
		}
	}

	public void Reset(string expression)
	{
		// The cursor rewinds but Parameters and enclosedNodes are kept, so names in the new text
		// bind to Param objects from earlier text.
		text = expression;
		position = 0;
	}

	private char CurrentChar()
	{
		// No bounds check: at the end of text this throws, which Parse turns into null.
		return text[position];
	}

	private bool IsWhiteSpace(char c)
	{
		return char.IsWhiteSpace(c);
	}

	private bool IsDigit(char c)
	{
		return char.IsDigit(c);
	}

	private bool IsDecimalPoint(char c)
	{
		return c == '.';
	}

	private bool IsLetter(char c)
	{
		return char.IsLetter(c);
	}

	private void SkipWhiteSpace()
	{
		// Readers call this first so blanks between tokens are ignored; it stops at the first
		// non-blank character or at the end.
		if (HasMore() && IsWhiteSpace(CurrentChar()))
		{
			do
			{
				position++;
			}
			while (HasMore() && IsWhiteSpace(CurrentChar()));
		}
	}

	private Param FindParameter(string name)
	{
		return Parameters.Find((Param Par) => Par.name == name);
	}

	private void Expect(char expected)
	{
		// Throws when text has ended or the next non-blank character differs; TryConsume is the
		// same test without the throw.
		SkipWhiteSpace();
		if (!HasMore() || CurrentChar() != expected)
		{
			ThrowError(StringLookup.GetString(1159788891) + expected.ToString() + StringLookup.GetString(1159919991));
		}
		position++;
	}

	private bool TryConsume(char expected)
	{
		SkipWhiteSpace();
		if (!HasMore() || CurrentChar() != expected)
		{
			return false;
		}
		position++;
		return true;
	}

	private bool TryReadNumber(ref double value)
	{
		// Running out of text is an error here, so an operand is required after any sign, bracket
		// or operator.
		SkipWhiteSpace();
		if (!HasMore())
		{
			ThrowError(StringLookup.GetString(1159920001));
		}
		// A number must start with a digit, so .5 is not read as one; a leading minus is handled
		// as a unary operator.
		if (!IsDigit(CurrentChar()))
		{
			return false;
		}
		int start = position;
		// Digits and dots form one run, e.g. 12.5 gives 12.5; there is no exponent form, so 1e3
		// reads 1 and then fails when e is tried as an operator.
		while (HasMore() && (IsDigit(CurrentChar()) || IsDecimalPoint(CurrentChar())))
		{
			position++;
		}
		string input = text.Substring(start, position - start);
		value = InvariantNumberExtensions.ParseDouble(input);
		return true;
	}

	private bool TryReadIdentifier(ref string identifier)
	{
		SkipWhiteSpace();
		if (!HasMore())
		{
			ThrowError(StringLookup.GetString(1159920001));
		}
		if (!IsLetter(CurrentChar()))
		{
			return false;
		}
		int start = position;
		// Digits are allowed after the first letter, so x2 is one name, while 2x reads 2 and then
		// fails for want of an operator.
		while (HasMore() && (IsLetter(CurrentChar()) || IsDigit(CurrentChar())))
		{
			position++;
		}
		identifier = text.Substring(start, position - start);
		return true;
	}

	private Op GetFunction(string name)
	{
		if (functions.ContainsKey(name))
		{
			return functions[name];
		}
		return Op.Undefined;
	}

	private Exp GetConstant(string name)
	{
		if (constants.ContainsKey(name))
		{
			return (Exp)constants[name];
		}
		return null;
	}

	private void ThrowError(string message)
	{
		// Inserts a StringLookup marker at the cursor so the message shows where reading stopped;
		// at the end of text the text appears unmarked.
		string marked = text;
		if (position < marked.Length)
		{
			marked = marked.Insert(position, StringLookup.GetString(1159901226));
		}
		throw new System.Exception(message + StringLookup.GetString(1159920047) + marked + StringLookup.GetString(1159920058));
	}

	private Exp ParseOperand()
	{
		string name;
		devDept.Geometry.ConstraintSolver.Exp.Op function;
		double number = 0.0;
		// Tried in order: number, function name, constant, then parameter; an unknown name is
		// never an error but becomes a new Param.
		if (TryReadNumber(ref number))
		{
			return new Exp(number);
		}
        Param par;
        Exp exp;
        bool flag = false;
		name = string.Empty;
		if (TryReadIdentifier(ref name))
		{
			function = GetFunction(name);
			if (function != Op.Undefined)
			{
				if (TryConsume('('))
				{
					// Arguments are full expressions ending at ',' or ')'; only Atan2 demands a
					// second one, and other functions pass an optional second argument into the
					// node.
					Exp argument = ParseExpression(ref flag);
					Exp secondArgument = null;
					if (TryConsume(','))
					{
						secondArgument = ParseExpression(ref flag);
					}
					Expect(')');
					if (function == Op.Atan2 && secondArgument == null)
					{
						ThrowError(StringLookup.GetString(1159920051));
					}
					return new Exp(function, argument, secondArgument);
				}
				// A function name not followed by '(' is an error, not a parameter.
				ThrowError(StringLookup.GetString(1159920107));
			}
			exp = GetConstant(name);
			if (exp != null)
			{
				return exp;
			}
			par = FindParameter(name);
			if (par == null)
			{
				par = new Param(name, variabile: true);
				Parameters.Add(par);
			}
			return new Exp(par);
		}
		ThrowError(StringLookup.GetString(1159919621));
		return null;
	}

	private int GetPrecedence(Op op)
	{
		// Level 0 covers everything else, such as Neg or function nodes, which CanRegroup then
		// refuses to rotate through.
		switch (op)
		{
		case Op.Add:
		case Op.Sub:
			return 1;
		case Op.Mul:
		case Op.Div:
			return 2;
		default:
			return 0;
		}
	}

	private bool CanRegroup(Exp node, Op op)
	{
		// Needs node.amzq(), a node level above 0 not exceeding op's, and no bracket root; for op
		// * over a + node 2 >= 1 holds, but op + over a * node fails, so 2+3*4 stays 2+(3*4).
		return node.amzq() && GetPrecedence(node.op) > 0 && GetPrecedence(op) >= GetPrecedence(node.op)
			&& !enclosedNodes.Exists(n => object.ReferenceEquals(n, node));
	}

	private Op ReadBinaryOperator()
	{
		SkipWhiteSpace();
		// An unknown character is left unconsumed and Op.Undefined returned, which ParseExpression
		// reports as an error.
		if (operators.ContainsKey(CurrentChar()))
		{
			Op result = operators[CurrentChar()];
			position++;
			return result;
		}
		return Op.Undefined;
	}

	private bool HasMore()
	{
		return position < text.Length;
	}

	private Op ReadUnaryOperator()
	{
		SkipWhiteSpace();
		// At most one sign is read; '+' is consumed and dropped, '-' later wraps only the operand,
		// so -2*3 becomes (Neg 2)*3.
		if (CurrentChar() == '+')
		{
			position++;
			return Op.Pos;
		}
		if (CurrentChar() == '-')
		{
			position++;
			return Op.Neg;
		}
		return Op.Undefined;
	}

	private Exp ParseExpression(ref bool parenthesized)
	{
		Exp left, right;
		devDept.Geometry.ConstraintSolver.Exp.Op op;
		// The parenthesized flag tells the caller whether the returned value is a bracket root
		// standing alone; only the early return below sets it.
		Op unary = ReadUnaryOperator();
		left = null;
		bool inParentheses = false;
		bool rightParenthesized;
		if (TryConsume('('))
		{
			bool innerParenthesized = false;
			left = ParseExpression(ref innerParenthesized);
			Expect(')');
			// Recorded so a rotation at any outer level treats this group as one operand.
			enclosedNodes.Add(left);
			inParentheses = true;
		}
		else
		{
			left = ParseOperand();
		}
		if (unary != Op.Undefined && unary != Op.Pos)
		{
			left = new Exp(unary, left, null);
		}
		SkipWhiteSpace();
		// A closer or comma stays unconsumed for the caller's Expect or TryConsume.
		if (!HasMore() || CurrentChar() == ')' || CurrentChar() == ',')
		{
			parenthesized = inParentheses;
			return left;
		}
		op = ReadBinaryOperator();
		if (op == Op.Undefined)
		{
			ThrowError(StringLookup.GetString(1159919658));
		}
		rightParenthesized = false;
		right = ParseExpression(ref rightParenthesized);
		// Example: for 2*3+4 the right side parses as 3+4. Because * outranks +, 2 is folded into
		// its leftmost operand, giving (2*3)+4; an operator of equal level is folded too, so 5-3-1
		// gives (5-3)-1. Bracketed right sides are never rotated, so 2*(3+4) keeps its shape.
		if (!rightParenthesized && CanRegroup(right, op))
		{
			Exp node = right;
			// Walks down the left edge to the deepest node that may still take the left operand.
			while (CanRegroup(node.a, op))
				node = node.a;
			// left and the old leftmost operand keep their text order; right stays the root.
			node.a = new Exp(op, left, node.a);
			return right;
		}
		return new Exp(op, left, right);
	}

    public Exp Parse()
    {
        try
        {
            // Any exception, including ThrowError messages, yields null, so callers learn only
            // that parsing failed.
            var flag = false;
            return this.ParseExpression(ref flag);
        }
        catch
        {
            return null;
        }
    }
}
