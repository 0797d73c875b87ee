/// <summary>
/// Expression parser
/// </summary>
internal sealed class FormulaParser
{
    /// <summary>
    /// Expression text and the read cursor into it; every reader advances position past what it
    /// consumes.
    /// </summary>
    private string text;
    private int position;

    /// <summary>
    /// Checked first after a name is read; a name found here must be followed by a parenthesized
    /// argument list.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, Scalar.Operator> functions = new System.Collections.Generic.Dictionary<string, Scalar.Operator>() {
        { "sin", Scalar.Operator.Sin },
        { "cos", Scalar.Operator.Cos },
        { "atan2", Scalar.Operator.Atan2 },
        { "sqr", Scalar.Operator.Sqr },
        { "sqrt", Scalar.Operator.Sqrt },
        { "abs", Scalar.Operator.Abs },
        { "sign", Scalar.Operator.Sign },
        { "acos", Scalar.Operator.ACos },
        { "exp", Scalar.Operator.Exp },
        { "sinh", Scalar.Operator.Sinh },
        { "cosh", Scalar.Operator.Cosh },
        { "sfres", Scalar.Operator.SFres },
        { "cfres", Scalar.Operator.CFres }
    };

    /// <summary>
    /// Binary operators by character; any other character makes ReadBinaryOperator return
    /// Undefined, which ParseExpression reports as an error.
    /// </summary>
    private System.Collections.Generic.Dictionary<char, Scalar.Operator> operators = new System.Collections.Generic.Dictionary<char, Scalar.Operator>() {
        { '+', Scalar.Operator.Add },
        { '-', Scalar.Operator.Sub },
        { '*', Scalar.Operator.Mul },
        { '/', Scalar.Operator.Div }
    };

    /// <summary>
    /// Looked up after functions and before parameters, so pi or e never becomes a parameter;
    /// lookups are case-sensitive, so PI does.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, double> constants = new System.Collections.Generic.Dictionary<string, double>() {
        { "pi", System.Math.PI },
        { "e", System.Math.E }
    };

    /// <summary>
    /// Each unknown name met while parsing gets one Param here, reused on later occurrences of the
    /// same name.
    /// </summary>
    public System.Collections.Generic.List<devDept.Geometry.ConstraintSolver.Param> Parameters = new System.Collections.Generic.List<devDept.Geometry.ConstraintSolver.Param>();

    /// <summary>
    /// Nodes that came from parentheses; CanRegroup refuses to restructure them, which is how
    /// brackets keep their grouping.
    /// </summary>
    private System.Collections.Generic.List<Scalar> enclosedNodes = new System.Collections.Generic.List<Scalar>();

    public FormulaParser(string expression) {
        text = expression;
    }

    /// <summary>
    /// Runs Parse on simple shapes (brackets, a sign, a function call, a decimal) and Parse
    /// followed by Evaluate on arithmetic and constant expressions.
    /// </summary>
    public static void SelfTest() {
        System.Collections.Generic.List<string> expressions = new System.Collections.Generic.List<string>();
        expressions.Add("x");
        expressions.Add("(x)");
        expressions.Add("(-x)");
        expressions.Add("((x))");
        expressions.Add("sin(x)");
        expressions.Add("x+1");
        expressions.Add("x-1");
        expressions.Add("(x+1)");
        expressions.Add("(x+1.0)");

        foreach (string expression in expressions) {
            FormulaParser parser = new FormulaParser(expression);
            Scalar result = parser.Parse();
        }

        System.Collections.Generic.Dictionary<string, double> expected = new System.Collections.Generic.Dictionary<string, double>();
        expected.Add("(x+2.0+sin(x+x)+5*cos(8*x)-5+3.14159+10*atan2(x+4,2*cos(y))+10+100.0+100+x+(x)+y)", 6);
        expected.Add("(x+2.0*sin(x+x)+5*cos(8*x)-5+10*3.14159+10*atan2(x+4,2*cos(y))+10+100.0+100+x+(x)+y)", 3);
        expected.Add("(1 + 2 - 3 - 4)", 0);
        expected.Add("((2+2)*3*4-(1+2)*3-4+(2-5)-4+2)", 4);
        expected.Add("((2+2)*3*4-(1+2)*3-4+(2-5)-4+3-1)", 4);
        expected.Add("((2+2)*3*4-(1+2)*3-4+(2-6)-4+3)", 2);
        expected.Add("10+10", 20);
        expected.Add("10*(1+1)", 20);
        expected.Add("10*(2+1)", 30);
        expected.Add("(10*(2+1))", 30);
        expected.Add("((10)/(5))", 1);
        expected.Add("(10/(5))", 1);
        expected.Add("pi", System.Math.PI);
        expected.Add("e", System.Math.E);

        foreach (System.Collections.Generic.KeyValuePair<string, double> pair in expected) {
            FormulaParser parser = new FormulaParser(pair.Key);
            double value = parser.Parse().Evaluate();
        }
    }

    /// <summary>
    /// Rewinds to the start of a new expression but keeps Parameters and enclosedNodes, so
    /// parameters found earlier are shared with later expressions.
    /// </summary>
    public void Reset(string expression) {
        text = expression;
        position = 0;
    }

    /// <summary>
    /// Has no bounds check; an out-of-range read throws, which Parse turns into a null result, as
    /// happens for an empty expression.
    /// </summary>
    private char Current() {
        return text[position];
    }

    private bool IsWhiteSpace(char ch) {
        return char.IsWhiteSpace(ch);
    }

    private bool IsDigit(char ch) {
        return char.IsDigit(ch);
    }

    private bool IsDecimalPoint(char ch) {
        return ch == '.';
    }

    private bool IsLetter(char ch) {
        return char.IsLetter(ch);
    }

    private void SkipWhiteSpace() {
        while (HasMore() && IsWhiteSpace(Current()))
            position++;
    }

    /// <summary>
    /// Matches by exact, case-sensitive name and returns null when none exists.
    /// </summary>
    private devDept.Geometry.ConstraintSolver.Param FindParam(string name) {
        return Parameters.Find(p => p.name == name);
    }

    /// <summary>
    /// Unlike TryConsume, a missing character is an error that ends the whole parse.
    /// </summary>
    private void Expect(char expected) {
        SkipWhiteSpace();

        if (!HasMore() || Current() != expected) {
            Error("'" + expected + "' expected");
        }

        position++;
    }

    private bool TryConsume(char expected) {
        SkipWhiteSpace();

        if (!HasMore() || Current() != expected)
            return false;

        position++;
        return true;
    }

    /// <summary>
    /// Reads a run of digits and dots that starts with a digit, so ".5" is not a number and a sign
    /// is never part of one; signs are read by ParseExpression.
    /// </summary>
    private bool TryReadNumber(ref double value) {
        SkipWhiteSpace();

        if (!HasMore())
            Error("Incomplete string");

        if (!IsDigit(Current()))
            return false;

        int start = position;

        while (HasMore() && (IsDigit(Current()) || IsDecimalPoint(Current())))
            position++;

        string number = text.Substring(start, position - start);
        value = NumberParser.ParseDouble(number);
        return true;
    }

    /// <summary>
    /// A name starts with a letter and may continue with letters or digits, so "x2" is a single
    /// name.
    /// </summary>
    private bool TryReadName(ref string name) {
        SkipWhiteSpace();

        if (!HasMore())
            Error("Incomplete string");

        if (!IsLetter(Current()))
            return false;

        int start = position;

        while (HasMore() && (IsLetter(Current()) || IsDigit(Current())))
            position++;

        name = text.Substring(start, position - start);
        return true;
    }

    /// <summary>
    /// Undefined means not a function, letting ParseOperand fall through to constants and
    /// parameters.
    /// </summary>
    private Scalar.Operator GetFunction(string name) {
        if (functions.ContainsKey(name))
            return functions[name];

        return Scalar.Operator.Undefined;
    }

    private Scalar GetConstant(string name) {
        if (constants.ContainsKey(name))
            return (Scalar)constants[name];

        return null;
    }

    /// <summary>
    /// Always throws. The caret marks the cursor: for "x$1" the parser stops at '$' and reports
    /// "'+', '-', '*' or '/' expected:x^$1"; at the end of the text no caret is added.
    /// </summary>
    private void Error(string message) {
        string marked = text;

        if (position < marked.Length)
            marked = marked.Insert(position, "^"); // pointer

        throw new System.Exception(message + ":" + marked);
    }

    /// <summary>
    /// Tries, in order, a number, a function call, a constant and finally a parameter, creating the
    /// parameter on first use.
    /// </summary>
    private Scalar ParseOperand() {
        double number = 0;

        if (TryReadNumber(ref number))
            return new Scalar(number);

        Scalar expr;
        bool enclosed = false;
        string name = string.Empty;

        if (TryReadName(ref name)) // func or param
        {
            Scalar.Operator function = GetFunction(name);

            if (function != Scalar.Operator.Undefined) //  func
            {
                if (!TryConsume('(')) {
                    Error("Too few operands");
                }

                expr = ParseExpression(ref enclosed);
                Scalar second = null;

                // Any function accepts an optional second argument after a comma; only atan2
                // requires one.
                if (TryConsume(','))
                    second = ParseExpression(ref enclosed);

                Expect(')');

                if (function == Scalar.Operator.Atan2 && second == null) {
                    Error("Too few arguments");
                }

                return new Scalar(function, expr, second);
            }

            // check for constant

            Scalar constant = GetConstant(name);

            if (constant != null)
                return constant;

            // Param

            devDept.Geometry.ConstraintSolver.Param param = FindParam(name);

            if (param == null) {
                param = new devDept.Geometry.ConstraintSolver.Param(name, true);
                Parameters.Add(param);
            }

            return new Scalar(param);
        }

        Error("'!', '(''' or number expected");
        return null;
    }

    /// <summary>
    /// Add and Sub rank 1, Mul and Div 2; every other operator ranks 0, so function, unary and leaf
    /// nodes are never regrouped.
    /// </summary>
    private int GetPrecedence(Scalar.Operator op) {
        switch (op) {
            case Scalar.Operator.Add:
            case Scalar.Operator.Sub: {
                    return 1;
                }
            case Scalar.Operator.Mul:
            case Scalar.Operator.Div: {
                    return 2;
                }
            default: {
                    return 0;
                }
        }
    }

    /// <summary>
    /// True when node is an unbracketed binary operation whose rank is not above op's, e.g. op '*'
    /// against node 3+4 or '-' against b-c, but not '+' against 3*4.
    /// </summary>
    private bool CanRegroup(Scalar node, Scalar.Operator op) {
        return node.IsOperation() && GetPrecedence(node.Op) > 0 && GetPrecedence(op) >= GetPrecedence(node.Op)
            && !enclosedNodes.Exists(n => object.ReferenceEquals(n, node));
    }

    private Scalar.Operator ReadBinaryOperator() {
        SkipWhiteSpace();

        if (operators.ContainsKey(Current())) {
            Scalar.Operator op = operators[Current()];
            position++;
            return op;
        }

        return Scalar.Operator.Undefined;
    }

    private bool HasMore() {
        return (position < text.Length);
    }

    /// <summary>
    /// Reads at most one sign, so "--x" fails: after the first '-', ParseOperand finds neither a
    /// digit nor a letter.
    /// </summary>
    private Scalar.Operator ReadUnaryOperator() {
        SkipWhiteSpace();

        if (Current() == '+') {
            position++;
            return Scalar.Operator.Pos;
        }

        if (Current() == '-') {
            position++;
            return Scalar.Operator.Neg;
        }

        return Scalar.Operator.Undefined;
    }

    /// <summary>
    /// Parses right-recursively, so "a-b-c" first becomes a-(b-c); the regrouping below then moves
    /// the left operand down to restore left-to-right order.
    /// </summary>
    private Scalar ParseExpression(ref bool enclosed) {
        Scalar left, right;

        // A leading sign wraps only the first operand or bracketed group, so "-x+1" becomes
        // Neg(x)+1; Pos is simply dropped.
        Scalar.Operator unaryOp = ReadUnaryOperator();
        left = null;
        bool parenthesized = false;

        if (TryConsume('(')) {
            bool innerEnclosed = false;
            left = ParseExpression(ref innerEnclosed);
            Expect(')');
            // The bracketed subtree is recorded before any sign wraps it, so later regrouping
            // treats it as one operand.
            enclosedNodes.Add(left);
            parenthesized = true;
        }
        else
            left = ParseOperand();

        switch (unaryOp) {
            case Scalar.Operator.Undefined:
            case Scalar.Operator.Pos: {
                    break;
                }
            default: {
                    left = new Scalar(unaryOp, left, null);
                    break;
                }
        } // switch (unaryOp)

        SkipWhiteSpace();

        // End of text, ')' and ',' end this subexpression without being consumed; the enclosing
        // bracket or function call consumes them with Expect or TryConsume.
        if (!HasMore() || Current() == ')' || Current() == ',') {
            enclosed = parenthesized;
            return left;
        }

        Scalar.Operator binaryOp = ReadBinaryOperator();

        if (binaryOp == Scalar.Operator.Undefined)
            Error("'+', '-', '*' or '/' expected");

        bool rightEnclosed = false;
        // The whole right side is parsed first, which builds the right-nested tree that the
        // regrouping below corrects.
        right = ParseExpression(ref rightEnclosed); // another expression

        // When the right side is an unbracketed operation of lower or equal precedence, the left operand is
        // pushed down its left side: "2*3+4" becomes (2*3)+4, not 2*(3+4).
        if (!rightEnclosed && CanRegroup(right, binaryOp)) // needed for handling multiplication order 

        {
            Scalar node = right;
            // Walks down the left spine to the deepest node that can still take the operand: for
            // "a-b-c-d" the right side is (b-c)-d, the walk stops at b-c, and the result is
            // ((a-b)-c)-d.
            while (CanRegroup(node.Left, binaryOp))
                node = node.Left;
            node.Left = new Scalar(binaryOp, left, node.Left);
            // The right tree was changed in place, and its root now holds the whole expression.
            return right;
        }

        // No regrouping: "2+3*4" arrives here because '+' ranks below the '*' of 3*4, giving
        // 2+(3*4).
        return new Scalar(binaryOp, left, right);
    }

    /// <summary>
    /// Parsing continues from the current position, so a second Parse on the same instance needs
    /// Reset first; any exception, including those from Error, yields null.
    /// </summary>
    public Scalar Parse() {
        try {
            bool enclosed = false;
            return ParseExpression(ref enclosed);
        }
        catch (System.Exception) {
            return null;
        }
    }
}
