// Stand-in for the SimpleJSON library, which no package registry serves: a small JSON node tree that
// parses text and writes it back, indented or compact, with only the members the launcher calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public enum JSONTextMode
    {
        Compact,
        Indent
    }

    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return JSONNull.Instance; }
        }

        public virtual JSONNode this[int index]
        {
            get { return JSONNull.Instance; }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual IEnumerable<JSONNode> Children
        {
            get { yield break; }
        }

        public virtual bool IsArray
        {
            get { return false; }
        }


        public virtual bool IsString
        {
            get { return false; }
        }




        public virtual double AsDouble
        {
            get
            {
                double result;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0.0;
            }
        }

        public virtual int AsInt
        {
            get { return (int)AsDouble; }
        }

        public virtual long AsLong
        {
            get
            {
                long result;
                return long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (long)AsDouble;
            }
        }

        public virtual bool AsBool
        {
            get
            {
                bool result;
                return bool.TryParse(Value, out result) ? result : !string.IsNullOrEmpty(Value);
            }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }


        public virtual bool HasKey(string key)
        {
            return false;
        }

        public virtual void Add(string key, JSONNode value)
        {
        }

        public virtual void Add(JSONNode value)
        {
            Add(null, value);
        }

        /// <summary>
        /// A string node holding the text, for callers that build a value from a string.
        /// </summary>
        public static JSONNode FromString(string value)
        {
            return new JSONString(value);
        }

        public abstract void WriteToStringBuilder(StringBuilder builder, int indent, int indentStep, JSONTextMode mode);

        public override string ToString()
        {
            var builder = new StringBuilder();
            WriteToStringBuilder(builder, 0, 0, JSONTextMode.Compact);
            return builder.ToString();
        }


        public static JSONNode Parse(string text)
        {
            var parser = new Parser(text);
            JSONNode node = parser.ParseValue();
            parser.SkipWhiteSpace();
            if (!parser.AtEnd)
            {
                throw parser.Error("unexpected text after the value");
            }
            return node;
        }

        internal static void WriteEscaped(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text ?? string.Empty)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }

        internal static void NewLine(StringBuilder builder, int indent, JSONTextMode mode)
        {
            if (mode == JSONTextMode.Indent)
            {
                builder.Append('\n').Append(' ', indent);
            }
        }

        private sealed class Parser
        {
            private readonly string _text;
            private int _position;

            public Parser(string text)
            {
                _text = text ?? string.Empty;
            }

            public bool AtEnd
            {
                get { return _position >= _text.Length; }
            }

            public FormatException Error(string message)
            {
                return new FormatException("JSON parse error at " + _position + ": " + message);
            }

            public void SkipWhiteSpace()
            {
                while (!AtEnd && char.IsWhiteSpace(_text[_position]))
                {
                    _position++;
                }
            }

            public JSONNode ParseValue()
            {
                SkipWhiteSpace();
                if (AtEnd)
                {
                    throw Error("value expected");
                }
                char c = _text[_position];
                if (c == '{')
                {
                    return ParseObject();
                }
                if (c == '[')
                {
                    return ParseArray();
                }
                if (c == '"')
                {
                    return new JSONString(ParseString());
                }
                if (Take("true"))
                {
                    return new JSONBool(true);
                }
                if (Take("false"))
                {
                    return new JSONBool(false);
                }
                if (Take("null"))
                {
                    return JSONNull.Instance;
                }
                return ParseNumber();
            }

            private bool Take(string word)
            {
                if (string.CompareOrdinal(_text, _position, word, 0, word.Length) == 0)
                {
                    _position += word.Length;
                    return true;
                }
                return false;
            }

            private void Expect(char c)
            {
                SkipWhiteSpace();
                if (AtEnd || _text[_position] != c)
                {
                    throw Error("'" + c + "' expected");
                }
                _position++;
            }

            private JSONObject ParseObject()
            {
                var node = new JSONObject();
                Expect('{');
                SkipWhiteSpace();
                if (!AtEnd && _text[_position] == '}')
                {
                    _position++;
                    return node;
                }
                while (true)
                {
                    SkipWhiteSpace();
                    if (AtEnd || _text[_position] != '"')
                    {
                        throw Error("key expected");
                    }
                    string key = ParseString();
                    Expect(':');
                    node.Add(key, ParseValue());
                    SkipWhiteSpace();
                    if (!AtEnd && _text[_position] == ',')
                    {
                        _position++;
                        continue;
                    }
                    Expect('}');
                    return node;
                }
            }

            private JSONArray ParseArray()
            {
                var node = new JSONArray();
                Expect('[');
                SkipWhiteSpace();
                if (!AtEnd && _text[_position] == ']')
                {
                    _position++;
                    return node;
                }
                while (true)
                {
                    node.Add(ParseValue());
                    SkipWhiteSpace();
                    if (!AtEnd && _text[_position] == ',')
                    {
                        _position++;
                        continue;
                    }
                    Expect(']');
                    return node;
                }
            }

            private string ParseString()
            {
                var builder = new StringBuilder();
                _position++;
                while (true)
                {
                    if (AtEnd)
                    {
                        throw Error("unterminated string");
                    }
                    char c = _text[_position++];
                    if (c == '"')
                    {
                        return builder.ToString();
                    }
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }
                    if (AtEnd)
                    {
                        throw Error("unterminated escape");
                    }
                    char e = _text[_position++];
                    switch (e)
                    {
                        case 'n': builder.Append('\n'); break;
                        case 'r': builder.Append('\r'); break;
                        case 't': builder.Append('\t'); break;
                        case 'b': builder.Append('\b'); break;
                        case 'f': builder.Append('\f'); break;
                        case 'u':
                            if (_position + 4 > _text.Length)
                            {
                                throw Error("bad unicode escape");
                            }
                            builder.Append((char)int.Parse(_text.Substring(_position, 4), NumberStyles.HexNumber));
                            _position += 4;
                            break;
                        default: builder.Append(e); break;
                    }
                }
            }

            private JSONNumber ParseNumber()
            {
                int start = _position;
                while (!AtEnd && "+-0123456789.eE".IndexOf(_text[_position]) >= 0)
                {
                    _position++;
                }
                string number = _text.Substring(start, _position - start);
                double value;
                if (number.Length == 0 || !double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    // An unquoted word that is not a number, such as `{"a": foo}`, throws here.
                    // SimpleJSON's parser instead reads such a token as a string node.
                    throw Error("value expected");
                }
                return new JSONNumber(number);
            }
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> _members = new List<KeyValuePair<string, JSONNode>>();


        public override int Count
        {
            get { return _members.Count; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (var member in _members)
                {
                    yield return member.Value;
                }
            }
        }

        public override JSONNode this[string key]
        {
            get
            {
                int index = IndexOf(key);
                // A missing key gives the shared JSONNull here. SimpleJSON's JSONObject instead
                // gives a lazy creator node, which adds the key to the object once a value is
                // assigned through it.
                return index >= 0 ? _members[index].Value : JSONNull.Instance;
            }
        }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _members.Count ? _members[index].Value : JSONNull.Instance; }
        }

        public override bool HasKey(string key)
        {
            return IndexOf(key) >= 0;
        }

        /// <summary>
        /// Adds the member, or replaces the value of a member with the same key.
        /// </summary>
        public override void Add(string key, JSONNode value)
        {
            value = value ?? JSONNull.Instance;
            if (key == null)
            {
                key = Guid.NewGuid().ToString();
            }
            int index = IndexOf(key);
            if (index >= 0)
            {
                _members[index] = new KeyValuePair<string, JSONNode>(key, value);
            }
            else
            {
                _members.Add(new KeyValuePair<string, JSONNode>(key, value));
            }
        }

        private int IndexOf(string key)
        {
            return _members.FindIndex(member => member.Key == key);
        }

        public override void WriteToStringBuilder(StringBuilder builder, int indent, int indentStep, JSONTextMode mode)
        {
            builder.Append('{');
            for (int i = 0; i < _members.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                NewLine(builder, indent + indentStep, mode);
                WriteEscaped(builder, _members[i].Key);
                builder.Append(mode == JSONTextMode.Indent ? " : " : ":");
                _members[i].Value.WriteToStringBuilder(builder, indent + indentStep, indentStep, mode);
            }
            if (_members.Count > 0)
            {
                NewLine(builder, indent, mode);
            }
            builder.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override bool IsArray
        {
            get { return true; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return _items; }
        }

        public override JSONNode this[int index]
        {
            // An index outside the list gives the shared JSONNull here. SimpleJSON's JSONArray
            // instead gives a lazy creator node, which appends to the array once a value is
            // assigned through it.
            get { return index >= 0 && index < _items.Count ? _items[index] : JSONNull.Instance; }
        }

        public override void Add(string key, JSONNode value)
        {
            _items.Add(value ?? JSONNull.Instance);
        }

        public override void WriteToStringBuilder(StringBuilder builder, int indent, int indentStep, JSONTextMode mode)
        {
            builder.Append('[');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                NewLine(builder, indent + indentStep, mode);
                _items[i].WriteToStringBuilder(builder, indent + indentStep, indentStep, mode);
            }
            if (_items.Count > 0)
            {
                NewLine(builder, indent, mode);
            }
            builder.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        private readonly string _value;

        public JSONString(string value)
        {
            _value = value ?? string.Empty;
        }

        public override bool IsString
        {
            get { return true; }
        }

        public override string Value
        {
            get { return _value; }
        }

        public override void WriteToStringBuilder(StringBuilder builder, int indent, int indentStep, JSONTextMode mode)
        {
            WriteEscaped(builder, _value);
        }
    }

    public class JSONNumber : JSONNode
    {
        private readonly string _value;

        public JSONNumber(double value)
        {
            _value = value.ToString("R", CultureInfo.InvariantCulture);
        }

        internal JSONNumber(string text)
        {
            _value = text;
        }


        public override string Value
        {
            // Value returns the number text exactly as it was parsed, so "1.50" reads back as
            // "1.50". SimpleJSON keeps a double and gives "1.5".
            get { return _value; }
        }

        public override void WriteToStringBuilder(StringBuilder builder, int indent, int indentStep, JSONTextMode mode)
        {
            builder.Append(_value);
        }
    }

    public class JSONBool : JSONNode
    {
        private readonly bool _value;

        public JSONBool(bool value)
        {
            _value = value;
        }


        public override string Value
        {
            get { return _value ? "true" : "false"; }
        }

        public override bool AsBool
        {
            get { return _value; }
        }

        public override void WriteToStringBuilder(StringBuilder builder, int indent, int indentStep, JSONTextMode mode)
        {
            builder.Append(Value);
        }
    }

    public class JSONNull : JSONNode
    {
        /// <summary>
        /// JSONNull inherits the base Value, so it reads as an empty string here. SimpleJSON's
        /// JSONNull gives "null".
        /// </summary>
        public static readonly JSONNull Instance = new JSONNull();


        public override void WriteToStringBuilder(StringBuilder builder, int indent, int indentStep, JSONTextMode mode)
        {
            builder.Append("null");
        }
    }
}
