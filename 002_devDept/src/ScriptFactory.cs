/*
 * Turns an operator token and its parsed operands into an IReportExporter object. The constructor
 * scans this assembly once for every non-interface type assignable to IReportExporter and indexes
 * each by the value of a static field that type must declare, so the index is fixed before any
 * call to Rasterize. Rasterize first tries a long run of built-in cases, each matched by comparing
 * the token text with a StringTable entry. A matching case either returns a static member or
 * builds a new object from operands converted by ToDecimal, ToInt, casts or ReadDecimals. Tokens
 * matching no case fall back to the index, where a constructor is bound to the operands by
 * parameter type through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// After construction no instance state changes: typesByName is set once in the constructor and
/// only read afterwards. The only other field is the static list pool used by ReadDecimals.
/// </summary>
internal sealed class ScriptFactory : IRasterizer {
    /// <summary>
    /// Maps the text read from each exporter type's static field to that type. Only the default
    /// branch of Rasterize reads it.
    /// </summary>
    private readonly System.Collections.Generic.IReadOnlyDictionary<string, System.Type> typesByName;
    public ScriptFactory() {
        // GetTypes is called on the assembly holding this class, so only exporter types compiled
        // into that same assembly can be reached by the default branch.
        System.Type[] types = System.Reflection.Assembly.GetAssembly(typeof(ScriptFactory)).GetTypes();
        var map = new System.Collections.Generic.Dictionary<string, System.Type>();
        foreach (System.Type type in types) {
            // Interfaces are skipped but abstract classes are not, so an abstract exporter type
            // still needs the field and is added to the map.
            if (!type.IsInterface && typeof(IReportExporter).IsAssignableFrom(type)) {
                // The field name comes from StringTable. A matching type without that field stops
                // construction entirely rather than being skipped.
                System.Reflection.FieldInfo field = type.GetField(StringTable.plg(-908888151));
                if (field == null) {
                    throw new System.InvalidOperationException(StringTable.plg(-909073054) + type.FullName);
                } else {
                    // GetValue(null) reads the field as a static value. If the field holds null,
                    // ToString throws a NullReferenceException here.
                    string key = field.GetValue(null).ToString();
                    // Indexer assignment rather than Add: if two types yield the same key, the one
                    // enumerated later silently replaces the earlier one.
                    map[key] = type;
                }
            }
        }
        this.typesByName = map;
    }
    /// <summary>
    /// Static, so every instance and every call shares it. ReadDecimals takes a list from it with
    /// fnb and passes the list to fnc on every return path.
    /// </summary>
    private static readonly DecimalPool<decimal> pool = new DecimalPool<decimal>(10);
    /// <summary>
    /// Collects consecutive numeric operands into an array, stopping early instead of throwing.
    /// Operands are read from index 0, and when skipLast is true the final operand is left for the
    /// caller. A list operand contributes its items one by one. Reading ends at the first operand
    /// or list item that is not an ArgumentNode, and the values gathered so far are returned.
    /// Example: operands 1, 2, a name, 4 give [1, 2]; operands 1, 2, 3 with skipLast true also give
    /// [1, 2]. No operands give an empty array.
    /// </summary>
    private static decimal[] ReadDecimals(System.Collections.Generic.IReadOnlyList<Expression2> operands, bool skipLast) {
        System.Collections.Generic.List<decimal> values = ScriptFactory.pool.fnb();
        int index = 0;
        // The bound is recomputed on each pass. With skipLast set and no operands it is -1, so the
        // body never runs.
        while (index < operands.Count - (skipLast ? 1 : 0)) {
            Expression2 operand = operands[index];
            if (operand is ExpressionList list) {
                for (int i = 0; i < list.Count(); i++) {
                    if (!(list[i] is ArgumentNode item)) {
                        // ToArray copies the values before the list is handed to fnc, so the
                        // returned array does not depend on that list afterwards.
                        decimal[] partial = values.ToArray();
                        ScriptFactory.pool.fnc(values);
                        return partial;
                    } else {
                        values.Add(item.GetItem());
                    }
                }
            }
            // A list operand that is not itself an ArgumentNode reaches this test after its items
            // were added, so reading ends there. A plain number is added and the cursor moves on;
            // index only advances in this branch.
            if (!(operand is ArgumentNode number)) {
                decimal[] partial = values.ToArray();
                ScriptFactory.pool.fnc(values);
                return partial;
            } else {
                values.Add(number.GetItem());
                index++;
            }
        }
        decimal[] result = values.ToArray();
        ScriptFactory.pool.fnc(values);
        return result;
    }
    /// <summary>
    /// Requires the operand to be an ArgumentNode and takes its integer form through GetInt.
    /// Anything else, including null, raises InvalidOperationException with the operand formatted
    /// into a StringTable message.
    /// </summary>
    private static int ToInt(Expression2 operand) {
        if (!(operand is ArgumentNode node)) {
            throw new System.InvalidOperationException(string.Format(StringTable.plg(-909073023), operand));
        } else {
            return node.GetInt();
        }
    }
    /// <summary>
    /// Same check as ToInt, but returns the decimal form from GetItem. Every fixed-arity numeric
    /// case below goes through it.
    /// </summary>
    private static decimal ToDecimal(Expression2 operand) {
        if (!(operand is ArgumentNode node)) {
            throw new System.InvalidOperationException(string.Format(StringTable.plg(-909073023), operand));
        } else {
            return node.GetItem();
        }
    }
    /// <summary>
    /// The result is chosen by the token text alone, and operands are only inspected as far as the
    /// chosen case needs. Fixed-arity cases index operands directly, so too few operands fail at
    /// the indexer and extra ones are ignored. This method returns null by itself only when the
    /// text matches neither a case nor an indexed type.
    /// </summary>
    public IReportExporter Rasterize(OperatorToken token, System.Collections.Generic.IReadOnlyList<Expression2> operands) {
        // Each case compares against a StringTable entry in a when guard. The guards use string
        // ==, an ordinal comparison, and are tried in source order until the first equal one wins.
        switch (token.GetItem()) {
        // Cases like this one return a static member and never look at the operands.
        case string op when op == StringTable.plg(-909073727): {
            return EmptyOperand.hnj;
        }
        case string op when op == StringTable.plg(-908915564): {
            return NullOperand.lzw;
        }
        case string op when op == StringTable.plg(-909074118): {
            return TrueOperand.vkx;
        }
        case string op when op == StringTable.plg(-909074125): {
            return FalseOperand.zcn;
        }
        case string op when op == StringTable.plg(-909074145): {
            // This is a cast, not a type test: a first operand that is not a PdfName throws
            // InvalidCastException, and an empty operand list fails at the indexer.
            return new AddressLiteral((PdfName) operands[0]);
        }
        case string op when op == StringTable.plg(-908980154): {
            return new LineWidthValue(ToDecimal(operands[0]));
        }
        case string op when op == StringTable.plg(-908914076): {
            return new IntLiteral(ToInt(operands[0]));
        }
        case string op when op == StringTable.plg(-908933860): {
            // The trailing operand is read as an int, and every operand before it goes through
            // ReadDecimals with skipLast set. Example: operands 3, 5, 0 give decimals [3, 5] and
            // int 0. At least one operand is needed for the last-index read.
            return new DashOperator(ScriptFactory.ReadDecimals(operands, true), ToInt(operands[operands.Count - 1]));
        }
        case string op when op == StringTable.plg(-908914412): {
            return new NegateOp(ToInt(operands[0]));
        }
        case string op when op == StringTable.plg(-908904347): {
            return new Quantity(ToDecimal(operands[0]));
        }
        case string op when op == StringTable.plg(-908958074): {
            return new DimensionValue(ToDecimal(operands[0]));
        }
        case string op when op == StringTable.plg(-908924173): {
            // Only the first six operands are converted, left to right, and ToDecimal throws at
            // the first one that is not a number.
            return new SixArgOp(ToDecimal(operands[0]), ToDecimal(operands[1]), ToDecimal(operands[2]), ToDecimal(operands[3]), ToDecimal(operands[4]), ToDecimal(operands[5]));
        }
        case string op when op == StringTable.plg(-908914340): {
            return new FourArgOp(ToDecimal(operands[0]), ToDecimal(operands[1]), ToDecimal(operands[2]), ToDecimal(operands[3]));
        }
        case string op when op == StringTable.plg(-909074187): {
            return new BoundsValue(ToDecimal(operands[0]), ToDecimal(operands[1]), ToDecimal(operands[2]), ToDecimal(operands[3]));
        }
        case string op when op == StringTable.plg(-908924197): {
            return new FourArgOpB(ToDecimal(operands[0]), ToDecimal(operands[1]), ToDecimal(operands[2]), ToDecimal(operands[3]));
        }
        case string op when op == StringTable.plg(-908904339): {
            return new DecimalPair(ToDecimal(operands[0]), ToDecimal(operands[1]));
        }
        case string op when op == StringTable.plg(-908914428): {
            return new TwoArgOpAlt(ToDecimal(operands[0]), ToDecimal(operands[1]));
        }
        case string op when op == StringTable.plg(-908914404): {
            return Marker.Instance;
        }
        case string op when op == StringTable.plg(-909072498): {
            // ReadDecimals without skipLast takes every leading numeric operand. A non-number ends
            // the list silently instead of throwing as ToDecimal would.
            return new DecimalSix(ScriptFactory.ReadDecimals(operands, false));
        }
        case string op when op == StringTable.plg(-908914100): {
            return RestoreStateOperator.Instance;
        }
        case string op when op == StringTable.plg(-908914324): {
            return ConstantTwoOp.mwp;
        }
        case string op when op == StringTable.plg(-909072849): {
            return new AddressOp((PdfName) operands[0]);
        }
        case string op when op == StringTable.plg(-909072864): {
            return BtSymbolFormat.Instance;
        }
        case string op when op == StringTable.plg(-909072871): {
            return ConstantFourOp.fml;
        }
        case string op when op == StringTable.plg(-909073090): {
            return new HeightOperator(ToDecimal(operands[0]));
        }
        case string op when op == StringTable.plg(-909073110): {
            return new AddressDecimalOp((PdfName) operands[0], ToDecimal(operands[1]));
        }
        case string op when op == StringTable.plg(-909073117): {
            return new UnaryDecimalOpB(ToDecimal(operands[0]));
        }
        case string op when op == StringTable.plg(-909073132): {
            return new UnaryDecimalOpC(ToDecimal(operands[0]));
        }
        case string op when op == StringTable.plg(-909073139): {
            return new IntUnaryOp(ToInt(operands[0]));
        }
        case string op when op == StringTable.plg(-909073146): {
            return new RealNumber(ToDecimal(operands[0]));
        }
        case string op when op == StringTable.plg(-909073025): {
            return new DecimalConstant2(ToDecimal(operands[0]));
        }
        case string op when op == StringTable.plg(-908924189): {
            return SerializableSingleton.Instance;
        }
        case string op when op == StringTable.plg(-909074194): {
            return ConstantFiveOp.ltc;
        }
        case string op when op == StringTable.plg(-908914388): {
            return ConstantSixOp.msi;
        }
        case string op when op == StringTable.plg(-909073971): {
            return ConstantSevenOp.nej;
        }
        case string op when op == StringTable.plg(-909074422): {
            return new AddressUnaryOp((PdfName) operands[0]);
        }
        case string op when op == StringTable.plg(-909074308): {
            // Needs two operands: a PdfName first, taken by cast, then either a PdfDictionary or a
            // PdfName. Each second-operand shape selects a different BeginMarkedContent
            // constructor.
            PdfName name = (PdfName) operands[0];
            if (operands[1] is PdfDictionary dictionary) {
                return new BeginMarkedContent(name, dictionary);
            }
            if (operands[1] is PdfName other) {
                return new BeginMarkedContent(name, other);
            }
            // Any other second operand leads to an ItemException. Its text lists all operands
            // joined by a StringTable separator, placed between two fixed StringTable pieces.
            string text = string.Join(StringTable.plg(-908939506), System.Linq.Enumerable.Select<Expression2,string>(operands, (item) => item.ToString()));
            throw new ItemException(StringTable.plg(-909073346) + text + StringTable.plg(-909074001));
        }
        case string op when op == StringTable.plg(-909074314): {
            return new AddressRefOp((PdfName) operands[0]);
        }
        case string op when op == StringTable.plg(-909074321): {
            // Same two-shape check as the case above, feeding AddressRefPairOp and using its own
            // message prefix.
            PdfName name = (PdfName) operands[0];
            if (operands[1] is PdfDictionary dictionary) {
                return new AddressRefPairOp(name, dictionary);
            }
            if (operands[1] is PdfName other) {
                return new AddressRefPairOp(name, other);
            }
            string text = string.Join(StringTable.plg(-908939506), System.Linq.Enumerable.Select<Expression2,string>(operands, (item) => item.ToString()));
            throw new ItemException(StringTable.plg(-909073294) + text + StringTable.plg(-909074001));
        }
        case string op when op == StringTable.plg(-909074336): {
            return EmcSentinel.Instance;
        }
        case string op when op == StringTable.plg(-908914308): {
            return NilOp.kix;
        }
        case string op when op == StringTable.plg(-909074201): {
            return ListOp.mrw;
        }
        case string op when op == StringTable.plg(-909074216): {
            return ReturnOp.rhs;
        }
        case string op when op == StringTable.plg(-908923125): {
            return FalseObject.Instance;
        }
        case string op when op == StringTable.plg(-908915465): {
            return BinaryMarker.Instance;
        }
        case string op when op == StringTable.plg(-908978041): {
            return FlagSymbol.Instance;
        }
        case string op when op == StringTable.plg(-909074415): {
            return new AddressUnaryOpB((PdfName) operands[0]);
        }
        case string op when op == StringTable.plg(-909072878): {
            return EndOp.Instance;
        }
        case string op when op == StringTable.plg(-908941060): {
            // Exactly one operand is accepted; any other count is reported in the message.
            if (operands.Count != 1) {
                throw new System.InvalidOperationException(string.Format(StringTable.plg(-909073237), operands.Count));
            }
            // Text operands are tested before byte strings. A byte string is passed on as a new
            // array made by ToArray.
            if (operands[0] is ITextArgument text) {
                return new Literal(text.GetItem());
            }
            if (operands[0] is ByteStringValue bytes) {
                return new Literal(bytes.GetBytes().ToArray());
            }
            // A null operand has no type name, so a StringTable fallback string is used in the
            // message instead.
            throw new System.InvalidOperationException(StringTable.plg(-909073204) + (operands[0]?.GetType().Name ?? StringTable.plg(-909067398)));
        }
        case string op when op == StringTable.plg(-909072885): {
            return new DecimalPairOp(ToDecimal(operands[0]), ToDecimal(operands[1]));
        }
        case string op when op == StringTable.plg(-909072772): {
            return new DecimalPairOpB(ToDecimal(operands[0]), ToDecimal(operands[1]));
        }
        case string op when op == StringTable.plg(-909074363): {
            return new AddressOperandOp((PdfName) operands[0]);
        }
        case string op when op == StringTable.plg(-909074223): {
            return new DecimalListOpB(ScriptFactory.ReadDecimals(operands, false));
        }
        case string op when op == StringTable.plg(-909072580): {
            // When the last operand is a PdfName, the ones before it are cast to ArgumentNode, so
            // a non-number among them throws InvalidCastException rather than the ItemException
            // below. Example: 0.2, 0.4, a name give values [0.2, 0.4] and that name. An empty
            // operand list fails at the last-index read.
            if (operands[operands.Count - 1] is PdfName name) {
                return new DecimalVectorOp(System.Linq.Enumerable.Take<Expression2>(operands, operands.Count - 1).Select((item) => ((ArgumentNode) item).GetItem()).ToList(), name);
            }
            else if (System.Linq.Enumerable.All<Expression2>(operands, (item) => item is ArgumentNode)) {
                // Without a trailing name, every operand must be a number. The All check runs
                // before conversion, so ToDecimal cannot throw here.
                return new DecimalVectorOp(System.Linq.Enumerable.Select<Expression2,decimal>(operands, ToDecimal).ToList());
            }
            // Mixed operands without a trailing name end here.
            string text = string.Join(StringTable.plg(-908939506), System.Linq.Enumerable.Select<Expression2,string>(operands, (item) => item.ToString()));
            throw new ItemException(StringTable.plg(-909067411) + text + StringTable.plg(-909074001));
        }
        case string op when op == StringTable.plg(-908914420): {
            return new DecimalQuadOpB(ToDecimal(operands[0]), ToDecimal(operands[1]), ToDecimal(operands[2]), ToDecimal(operands[3]));
        }
        case string op when op == StringTable.plg(-908942919): {
            return new GramOperator(ToDecimal(operands[0]));
        }
        case string op when op == StringTable.plg(-909072599): {
            return new SetFillRgbColor(ToDecimal(operands[0]), ToDecimal(operands[1]), ToDecimal(operands[2]));
        }
        case string op when op == StringTable.plg(-909072619): {
            return new AddressUnaryOpC((PdfName) operands[0]);
        }
        case string op when op == StringTable.plg(-909072626): {
            return new SetStrokeColor(ScriptFactory.ReadDecimals(operands, false));
        }
        case string op when op == StringTable.plg(-909072519): {
            // Same accepted shapes as the earlier vector case, building DecimalVectorOpB instead.
            if (operands[operands.Count - 1] is PdfName name) {
                return new DecimalVectorOpB(System.Linq.Enumerable.Take<Expression2>(operands, operands.Count - 1).Select((item) => ((ArgumentNode) item).GetItem()).ToList(), name);
            }
            else if (System.Linq.Enumerable.All<Expression2>(operands, (item) => item is ArgumentNode)) {
                return new DecimalVectorOpB(System.Linq.Enumerable.Select<Expression2,decimal>(operands, ToDecimal).ToList());
            }
            string text = string.Join(StringTable.plg(-908939506), System.Linq.Enumerable.Select<Expression2,string>(operands, (item) => item.ToString()));
            throw new ItemException(StringTable.plg(-909067363) + text + StringTable.plg(-909074001));
        }
        case string op when op == StringTable.plg(-908914084): {
            return new DecimalQuadOp(ToDecimal(operands[0]), ToDecimal(operands[1]), ToDecimal(operands[2]), ToDecimal(operands[3]));
        }
        case string op when op == StringTable.plg(-908914060): {
            return new DecimalUnaryOpB(ToDecimal(operands[0]));
        }
        case string op when op == StringTable.plg(-909072538): {
            return new DecimalTripleOpB(ToDecimal(operands[0]), ToDecimal(operands[1]), ToDecimal(operands[2]));
        }
        case string op when op == StringTable.plg(-908930250): {
            return new AddressUnaryOpD((PdfName) operands[0]);
        }
        case string op when op == StringTable.plg(-909072708): {
            return new TextMatrix(ScriptFactory.ReadDecimals(operands, false));
        }
        case string op when op == StringTable.plg(-908913988): {
            return VoidOp.roz;
        }
        case string op when op == StringTable.plg(-909072736): {
            // Same single-operand rule and text-before-bytes order as the Literal case, with its
            // own messages, building ByteArrayOpB.
            if (operands.Count != 1) {
                throw new System.InvalidOperationException(string.Format(StringTable.plg(-909067311), operands.Count));
            }
            if (operands[0] is ITextArgument text) {
                return new ByteArrayOpB(text.GetItem());
            }
            if (operands[0] is ByteStringValue bytes) {
                return new ByteArrayOpB(bytes.GetBytes().ToArray());
            }
            throw new System.InvalidOperationException(StringTable.plg(-909067764) + (operands[0]?.GetType().Name ?? StringTable.plg(-909067398)));
        }
        case string op when op == StringTable.plg(-909072699): {
            // Zero operands are refused outright.
            if (operands.Count == 0) {
                throw new System.InvalidOperationException(StringTable.plg(-909067700));
            }
            else if (operands.Count == 1 && operands[0] is ExpressionList list) {
                // A lone ExpressionList is unwrapped, so ArrayOp receives the list's items rather
                // than a one-element array holding the list.
                return new ArrayOp(list.GetItem());
            }
            // Any other operands, including several lists, are passed as they stand in a new
            // array.
            return new ArrayOp(operands.ToArray());
        }
        default: {
            // Tokens without a built-in case are looked up in the map filled by the constructor.
            // An unknown token returns null rather than throwing.
            if (!typesByName.TryGetValue(token.GetItem(), out System.Type type)) {
                return null;
            }
            else {
                // Both public and non-public instance constructors are fetched, so a type whose
                // only constructor is private is still handled below.
                System.Reflection.ConstructorInfo[] constructors = type.GetConstructors(
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic);
                // A type with no instance constructor cannot be built, so this raises
                // InvalidOperationException naming the type.
                if (constructors.Length == 0) {
                    throw new System.InvalidOperationException(StringTable.plg(-909067618) + type.FullName);
                }
                else {
                    // Only the first constructor in the returned array is considered; the others
                    // are never tried.
                    System.Reflection.ConstructorInfo constructor = constructors[0];
                    // When that constructor is private, nothing is constructed. The value of a
                    // static field whose name comes from StringTable is returned, and the operands
                    // are ignored.
                    if (constructor.IsPrivate) {
                        return (IReportExporter) type.GetField(StringTable.plg(-908922184)).GetValue(null);
                    }
                    else {
                        // Parameters are filled in declaration order from a single cursor, index,
                        // into operands. Each parameter type decides how many operands it
                        // consumes: one for decimal, int, PdfName and string, and zero or more for
                        // decimal[]. Operands left after the last parameter are ignored.
                        System.Reflection.ParameterInfo[] parameters = constructor.GetParameters();
                        int index = 0;
                        var args = new System.Collections.Generic.List<object>();
                        foreach (System.Reflection.ParameterInfo parameter in parameters) {
                            // This check runs before every parameter, decimal[] included, so each
                            // parameter needs at least one unread operand. The message reports the
                            // operand count, the one-based parameter position and the token.
                            // Example: a constructor taking decimal[] then int, given operands 1,
                            // 2, 3: the array takes all three, then the int parameter sees index 3
                            // and throws.
                            if (index >= operands.Count) {
                                throw new System.InvalidOperationException(string.Format(StringTable.plg(-909067554), operands.Count, (index + 1), token.GetItem()));
                            }
                            if (parameter.ParameterType == typeof(decimal)) {
                                // Unlike ReadDecimals, a non-number for a scalar parameter throws,
                                // naming the type and the offending operand.
                                if (operands[index] is ArgumentNode decimalArg) {
                                    args.Add(decimalArg.GetItem());
                                }
                                else {
                                    throw new System.InvalidOperationException(string.Format(StringTable.plg(-909068012), type.FullName, operands[index]));
                                }
                                index++;
                            }
                            else if (parameter.ParameterType == typeof(int)) {
                                if (operands[index] is ArgumentNode intArg) {
                                    args.Add(intArg.GetInt());
                                }
                                else {
                                    throw new System.InvalidOperationException(string.Format(StringTable.plg(-909067960), type.FullName, operands[index]));
                                }
                                index++;
                            }
                            else if (parameter.ParameterType == typeof(decimal[])) {
                                // A list operand fills the whole array by itself. Its items that
                                // are not ArgumentNode are dropped by OfType rather than rejected.
                                if (operands[index] is ExpressionList list) {
                                    args.Add(list.GetItem().OfType<ArgumentNode>().Select((node) => node.GetItem()).ToArray());
                                    index++;
                                }
                                else {
                                    // Otherwise a run of consecutive numbers is taken, stopping at
                                    // the first non-number without consuming it, so the next
                                    // parameter starts at that operand. If the current operand is
                                    // not a number, the array is empty and index does not move.
                                    var numbers = new System.Collections.Generic.List<decimal>();
                                    while (index < operands.Count) {
                                        if (!(operands[index] is ArgumentNode number)) {
                                            break;
                                        }
                                        else {
                                            numbers.Add(number.GetItem());
                                            index++;
                                        }
                                    }
                                    args.Add(numbers.ToArray());
                                }
                            }
                            else if (parameter.ParameterType == typeof(PdfName)) {
                                // A PdfName is passed through unchanged; a text operand is
                                // converted with PdfName.Create.
                                if (operands[index] is PdfName name) {
                                    args.Add(name);
                                }
                                else if (operands[index] is ITextArgument text) {
                                    args.Add(PdfName.Create(text.GetItem()));
                                }
                                else {
                                    throw new System.InvalidOperationException(string.Format(StringTable.plg(-909067779), type.FullName, operands[index]));
                                }
                                index++;
                            }
                            else if (parameter.ParameterType == typeof(string)) {
                                // Text is taken as it is, while a ByteStringValue contributes its
                                // GetItem value.
                                if (operands[index] is ITextArgument text) {
                                    args.Add(text.GetItem());
                                }
                                else if (operands[index] is ByteStringValue bytes) {
                                    args.Add(bytes.GetItem());
                                }
                                else {
                                    throw new System.InvalidOperationException(string.Format(StringTable.plg(-909068241), type.FullName, operands[index]));
                                }
                                index++;
                            }
                            else {
                                // Any other parameter type stops with NotImplementedException,
                                // naming both the parameter type and the exporter type.
                                throw new System.NotImplementedException(StringTable.plg(-909068190) + parameter.ParameterType.FullName + StringTable.plg(-909068100) + type.FullName + StringTable.plg(-908939513));
                            }
                        }
                        // Invoke receives the arguments in parameter order. The cast to
                        // IReportExporter holds for any non-null result, since the constructor
                        // scan admitted only types assignable to it.
                        return (IReportExporter) constructor.Invoke(args.ToArray());
                    }
                }
            }
        }
        }
    }
}
