// Stand-in for the xBIM Xbim.IO namespace: reads and writes STEP physical files (ISO 10303-21) as plain entity records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xbim.Common;
using Xbim.Common.Exceptions;
using Xbim.Common.Step21;

namespace Xbim.IO
{
    /// <summary>A reference #n as read, before the entity it names is known.</summary>
    public class StepReference
    {
        public StepReference(int label)
        {
            Label = label;
        }

        public int Label { get; }
    }

    public class StepRecord
    {
        public int Label;
        public string Name;
        public object[] Values;
    }

    public class StepFile
    {
        public string Header;
        public XbimSchemaVersion SchemaVersion;
        public List<StepRecord> Records = new List<StepRecord>();

        public static StepFile Read(string path)
        {
            var text = File.ReadAllText(path);
            var header = Regex.Match(text, @"HEADER;(.*?)ENDSEC;", RegexOptions.Singleline);
            var data = Regex.Match(text, @"DATA;(.*?)ENDSEC;", RegexOptions.Singleline);
            if (!text.TrimStart().StartsWith("ISO-10303-21;") || !header.Success || !data.Success)
            {
                throw new XbimException("'" + path + "' is not a STEP physical file");
            }
            var file = new StepFile { Header = header.Groups[1].Value };
            var schema = Regex.Match(file.Header, @"FILE_SCHEMA\s*\(\s*\(\s*'([^']*)'");
            var schemaName = schema.Groups[1].Value.ToUpperInvariant();
            file.SchemaVersion = schemaName == "IFC2X3" ? XbimSchemaVersion.Ifc2X3
                : schemaName.StartsWith("IFC4") ? XbimSchemaVersion.Ifc4 : XbimSchemaVersion.Unsupported;
            if (file.SchemaVersion == XbimSchemaVersion.Unsupported)
            {
                throw new XbimException("Unsupported schema '" + schemaName + "' in '" + path + "'");
            }
            var parser = new Parser(Regex.Replace(data.Groups[1].Value, @"/\*.*?\*/", "", RegexOptions.Singleline));
            StepRecord record;
            while ((record = parser.NextRecord()) != null)
            {
                file.Records.Add(record);
            }
            return file;
        }

        public static void Write(string path, string header, IEnumerable<PersistEntity> entities)
        {
            var text = new StringBuilder();
            text.Append("ISO-10303-21;\nHEADER;").Append(header).Append("ENDSEC;\nDATA;\n");
            foreach (var entity in entities)
            {
                text.Append('#').Append(entity.EntityLabel).Append('=');
                if (entity.ExpressName == null)
                {
                    text.Append(((StepRawValue)entity.Values[0]).Text);
                }
                else
                {
                    text.Append(entity.ExpressName);
                    WriteList(text, entity.Values);
                }
                text.Append(";\n");
            }
            text.Append("ENDSEC;\nEND-ISO-10303-21;\n");
            File.WriteAllText(path, text.ToString());
        }

        private static void WriteList(StringBuilder text, IEnumerable values)
        {
            text.Append('(');
            var first = true;
            foreach (var value in values)
            {
                if (!first)
                {
                    text.Append(',');
                }
                first = false;
                WriteValue(text, value);
            }
            text.Append(')');
        }

        private static void WriteValue(StringBuilder text, object value)
        {
            switch (value)
            {
                case null: text.Append('$'); break;
                case IPersistEntity entity: text.Append('#').Append(entity.EntityLabel); break;
                case string s: text.Append('\'').Append(s.Replace("'", "''")).Append('\''); break;
                case double d: text.Append(FormatReal(d)); break;
                case long l: text.Append(l.ToString(CultureInfo.InvariantCulture)); break;
                case StepEnum e: text.Append('.').Append(e.Name).Append('.'); break;
                case StepTypedValue t: text.Append(t.TypeName).Append('('); WriteValue(text, t.Value); text.Append(')'); break;
                case StepRawValue r: text.Append(r.Text); break;
                case StepList list: WriteList(text, list.Items); break;
                default: throw new XbimException("Cannot write value of type " + value.GetType().Name);
            }
        }

        private static string FormatReal(double d)
        {
            var s = d.ToString("R", CultureInfo.InvariantCulture);
            if (s.IndexOf('.') >= 0)
            {
                return s;
            }
            var exponent = s.IndexOf('E');
            return exponent < 0 ? s + "." : s.Insert(exponent, ".");
        }

        private class Parser
        {
            private readonly string text;
            private int position;

            public Parser(string text)
            {
                this.text = text;
            }

            public StepRecord NextRecord()
            {
                SkipSpace();
                if (position >= text.Length)
                {
                    return null;
                }
                Expect('#');
                var record = new StepRecord { Label = (int)ReadInteger() };
                SkipSpace();
                Expect('=');
                SkipSpace();
                if (Peek() == '(')
                {
                    // A complex instance of several types is kept as written.
                    var start = position;
                    ReadValue();
                    record.Values = new object[] { new StepRawValue(text.Substring(start, position - start)) };
                }
                else
                {
                    record.Name = ReadKeyword();
                    SkipSpace();
                    record.Values = ((List<object>)ReadValue()).ToArray();
                }
                SkipSpace();
                Expect(';');
                return record;
            }

            private object ReadValue()
            {
                SkipSpace();
                var c = Peek();
                switch (c)
                {
                    case '$':
                        position++;
                        return null;
                    case '*':
                        position++;
                        return new StepRawValue("*");
                    case '#':
                        position++;
                        return new StepReference((int)ReadInteger());
                    case '\'':
                        return ReadString();
                    case '"':
                        var end = text.IndexOf('"', position + 1);
                        var binary = text.Substring(position, end + 1 - position);
                        position = end + 1;
                        return new StepRawValue(binary);
                    case '.':
                        var close = text.IndexOf('.', position + 1);
                        var name = text.Substring(position + 1, close - position - 1);
                        position = close + 1;
                        return new StepEnum(name);
                    case '(':
                        position++;
                        var values = new List<object>();
                        SkipSpace();
                        while (Peek() != ')')
                        {
                            values.Add(ReadValue());
                            SkipSpace();
                            if (Peek() == ',')
                            {
                                position++;
                            }
                            SkipSpace();
                        }
                        position++;
                        return values;
                }
                if (char.IsLetter(c))
                {
                    var typeName = ReadKeyword();
                    SkipSpace();
                    Expect('(');
                    var value = ReadValue();
                    SkipSpace();
                    Expect(')');
                    return new StepTypedValue(typeName, value);
                }
                return ReadNumber();
            }

            private string ReadString()
            {
                var value = new StringBuilder();
                position++;
                while (true)
                {
                    var c = Peek();
                    position++;
                    if (c == '\'')
                    {
                        if (Peek() != '\'')
                        {
                            return value.ToString();
                        }
                        position++;
                    }
                    value.Append(c);
                }
            }

            private object ReadNumber()
            {
                var start = position;
                while (position < text.Length && "+-0123456789.Ee".IndexOf(text[position]) >= 0)
                {
                    position++;
                }
                var number = text.Substring(start, position - start);
                if (number.Length == 0)
                {
                    throw new XbimException("Unexpected '" + Peek() + "' at offset " + start + " of the DATA section");
                }
                if (number.IndexOfAny(new[] { '.', 'E', 'e' }) >= 0)
                {
                    return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                return long.Parse(number, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }

            private long ReadInteger()
            {
                var start = position;
                while (position < text.Length && char.IsDigit(text[position]))
                {
                    position++;
                }
                if (start == position)
                {
                    throw new XbimException("Number expected at offset " + start + " of the DATA section");
                }
                return long.Parse(text.Substring(start, position - start), CultureInfo.InvariantCulture);
            }

            private string ReadKeyword()
            {
                var start = position;
                while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
                {
                    position++;
                }
                return text.Substring(start, position - start).ToUpperInvariant();
            }

            private char Peek()
            {
                if (position >= text.Length)
                {
                    throw new XbimException("Unexpected end of the DATA section");
                }
                return text[position];
            }

            private void Expect(char c)
            {
                if (Peek() != c)
                {
                    throw new XbimException("'" + c + "' expected at offset " + position + " of the DATA section, found '" + Peek() + "'");
                }
                position++;
            }

            private void SkipSpace()
            {
                while (position < text.Length && char.IsWhiteSpace(text[position]))
                {
                    position++;
                }
            }
        }
    }
}
