// Stand-in for the JSONObject asset (global namespace): a JSON value that parses and prints real
// JSON. Objects keep their fields in order in the parallel lists keys and list, and a name may
// appear more than once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;

    /// <summary>The values of an object's fields or an array's elements (null for other types).</summary>
    public List<JSONObject> list;

    /// <summary>An object's field names, parallel to list (null for other types).</summary>
    public List<string> keys;

    /// <summary>A string's value (null for other types).</summary>
    public string str;

    /// <summary>A bool's value.</summary>
    public bool b;

    /// <summary>A number's literal as written, printed back unchanged.</summary>
    private string number;

    #region Construction
    public JSONObject(Type _type)
    {
        SetType(_type);
    }

    /// <summary>Parses JSON text. Text that ends early (a cut-off file) gives what was complete, with the open objects and arrays closed; text that is not JSON gives a NULL value.</summary>
    public JSONObject(string _json)
    {
        if (string.IsNullOrWhiteSpace(_json)) return;
        var parser = new Parser(_json);
        try
        {
            CopyFrom(parser.ParseDocument());
        }
        catch (Parser.EndOfInput)
        {
        }
        catch (FormatException e)
        {
            Debug.LogWarning("JSONObject: improper JSON (" + e.Message + ")");
        }
    }

    private JSONObject() { }

    private static JSONObject StringValue(string _value)
    {
        return _value == null ? new JSONObject() : new JSONObject { type = Type.STRING, str = _value };
    }

    private static JSONObject BoolValue(bool _value)
    {
        return new JSONObject { type = Type.BOOL, b = _value };
    }

    private void SetType(Type _type)
    {
        type = _type;
        list = _type == Type.OBJECT || _type == Type.ARRAY ? new List<JSONObject>() : null;
        keys = _type == Type.OBJECT ? new List<string>() : null;
        str = null;
        b = false;
        number = null;
    }

    private void CopyFrom(JSONObject _other)
    {
        type = _other.type;
        list = _other.list;
        keys = _other.keys;
        str = _other.str;
        b = _other.b;
        number = _other.number;
    }
    #endregion

    #region Building
    /// <summary>Appends an element; a value that is not an array becomes an empty array first (an object keeps its values as elements). A null is skipped.</summary>
    public void Add(JSONObject _value)
    {
        if (ReferenceEquals(_value, null)) return;
        if (type == Type.OBJECT)
        {
            type = Type.ARRAY;
            keys = null;
        }
        else if (type != Type.ARRAY)
        {
            SetType(Type.ARRAY);
        }
        list.Add(_value);
    }

    public void Add(string _value)
    {
        Add(StringValue(_value));
    }

    /// <summary>Appends a field (an existing field of that name stays); a value that is not an object becomes an object first (an array's elements get their indices as names). A null value is skipped.</summary>
    public void AddField(string _name, JSONObject _value)
    {
        if (ReferenceEquals(_value, null)) return;
        if (type == Type.ARRAY)
        {
            type = Type.OBJECT;
            keys = new List<string>();
            for (int i = 0; i < list.Count; i++) keys.Add(i.ToString(CultureInfo.InvariantCulture));
        }
        else if (type != Type.OBJECT)
        {
            SetType(Type.OBJECT);
        }
        keys.Add(_name);
        list.Add(_value);
    }

    public void AddField(string _name, string _value)
    {
        AddField(_name, StringValue(_value));
    }

    public void AddField(string _name, bool _value)
    {
        AddField(_name, BoolValue(_value));
    }
    #endregion

    #region Reading
    public bool IsArray { get { return type == Type.ARRAY; } }

    public bool HasField(string _name)
    {
        return keys != null && keys.Contains(_name);
    }

    /// <summary>The first field of that name, or null.</summary>
    public JSONObject GetField(string _name)
    {
        if (keys == null) return null;
        int index = keys.IndexOf(_name);
        return index < 0 ? null : list[index];
    }

    public JSONObject this[string _name]
    {
        get { return GetField(_name); }
    }

    /// <summary>The string field's value and true; _fallback and false when there is no string field of that name.</summary>
    public bool GetField(out string _field, string _name, string _fallback = "")
    {
        JSONObject value = GetField(_name);
        bool found = value != null && value.type == Type.STRING;
        _field = found ? value.str : _fallback;
        return found;
    }

    /// <summary>The bool field's value and true; _fallback and false when there is no bool field of that name.</summary>
    public bool GetField(out bool _field, string _name, bool _fallback)
    {
        JSONObject value = GetField(_name);
        bool found = value != null && value.type == Type.BOOL;
        _field = found ? value.b : _fallback;
        return found;
    }

    /// <summary>True for any JSONObject, false for null.</summary>
    public static implicit operator bool(JSONObject _object)
    {
        return !ReferenceEquals(_object, null);
    }
    #endregion

    #region Printing
    /// <summary>The value as JSON text; _pretty puts each field and element on its own line, indented by tabs.</summary>
    public string Print(bool _pretty = false)
    {
        var builder = new StringBuilder();
        Print(builder, _pretty, 0);
        return builder.ToString();
    }

    public override string ToString()
    {
        return Print();
    }

    private void Print(StringBuilder _builder, bool _pretty, int _depth)
    {
        switch (type)
        {
            case Type.STRING:
                PrintString(_builder, str);
                break;
            case Type.NUMBER:
                _builder.Append(number);
                break;
            case Type.BOOL:
                _builder.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
            case Type.ARRAY:
                bool isObject = type == Type.OBJECT;
                _builder.Append(isObject ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) _builder.Append(',');
                    if (_pretty) NewLine(_builder, _depth + 1);
                    if (isObject)
                    {
                        PrintString(_builder, keys[i]);
                        _builder.Append(':');
                    }
                    list[i].Print(_builder, _pretty, _depth + 1);
                }
                if (_pretty && list.Count > 0) NewLine(_builder, _depth);
                _builder.Append(isObject ? '}' : ']');
                break;
            default:
                _builder.Append("null");
                break;
        }
    }

    private static void NewLine(StringBuilder _builder, int _depth)
    {
        _builder.Append('\n');
        _builder.Append('\t', _depth);
    }

    private static void PrintString(StringBuilder _builder, string _value)
    {
        _builder.Append('"');
        foreach (char c in _value)
        {
            switch (c)
            {
                case '"': _builder.Append("\\\""); break;
                case '\\': _builder.Append("\\\\"); break;
                case '\n': _builder.Append("\\n"); break;
                case '\r': _builder.Append("\\r"); break;
                case '\t': _builder.Append("\\t"); break;
                case '\b': _builder.Append("\\b"); break;
                case '\f': _builder.Append("\\f"); break;
                default:
                    if (c < ' ') _builder.Append("\\u").Append(((int)c).ToString("x4"));
                    else _builder.Append(c);
                    break;
            }
        }
        _builder.Append('"');
    }
    #endregion

    #region Parsing
    private sealed class Parser
    {
        /// <summary>The text ended inside a value.</summary>
        public sealed class EndOfInput : Exception { }

        private readonly string text;
        private int pos;
        private int depth;

        public Parser(string _text)
        {
            text = _text;
        }

        public JSONObject ParseDocument()
        {
            JSONObject value = ParseValue();
            SkipWhitespace();
            if (pos < text.Length) throw new FormatException("unexpected '" + text[pos] + "' after the value at " + pos);
            return value;
        }

        private char Peek()
        {
            SkipWhitespace();
            if (pos >= text.Length) throw new EndOfInput();
            return text[pos];
        }

        private void SkipWhitespace()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
        }

        private JSONObject ParseValue()
        {
            char c = Peek();
            switch (c)
            {
                case '{': return ParseContainer(true);
                case '[': return ParseContainer(false);
                case '"': return StringValue(ParseString());
                case 't': Literal("true"); return BoolValue(true);
                case 'f': Literal("false"); return BoolValue(false);
                case 'n': Literal("null"); return new JSONObject();
            }
            if (c == '-' || (c >= '0' && c <= '9')) return ParseNumber();
            throw new FormatException("unexpected '" + c + "' at " + pos);
        }

        /// <summary>An object or array; if the text ends inside it, the members read so far and an incomplete last one dropped.</summary>
        private JSONObject ParseContainer(bool _isObject)
        {
            var result = new JSONObject(_isObject ? Type.OBJECT : Type.ARRAY);
            char close = _isObject ? '}' : ']';
            pos++;
            depth++;
            try
            {
                if (Peek() == close)
                {
                    pos++;
                    return result;
                }
                while (true)
                {
                    string key = null;
                    if (_isObject)
                    {
                        if (Peek() != '"') throw new FormatException("expected a field name at " + pos);
                        key = ParseString();
                        if (Peek() != ':') throw new FormatException("expected ':' at " + pos);
                        pos++;
                    }
                    JSONObject value = ParseValue();
                    if (_isObject) result.keys.Add(key);
                    result.list.Add(value);

                    char next = Peek();
                    pos++;
                    if (next == close) return result;
                    if (next != ',') throw new FormatException("expected ',' or '" + close + "' at " + (pos - 1));
                }
            }
            catch (EndOfInput)
            {
                pos = text.Length;
                return result;
            }
            finally
            {
                depth--;
            }
        }

        private string ParseString()
        {
            var builder = new StringBuilder();
            pos++;
            while (true)
            {
                if (pos >= text.Length) throw new EndOfInput();
                char c = text[pos++];
                if (c == '"') return builder.ToString();
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                if (pos >= text.Length) throw new EndOfInput();
                char escape = text[pos++];
                switch (escape)
                {
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > text.Length) throw new EndOfInput();
                        if (!int.TryParse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                        {
                            throw new FormatException("bad \\u escape at " + pos);
                        }
                        builder.Append((char)code);
                        pos += 4;
                        break;
                    default: builder.Append(escape); break;
                }
            }
        }

        private void Literal(string _word)
        {
            for (int i = 0; i < _word.Length; i++, pos++)
            {
                if (pos >= text.Length) throw new EndOfInput();
                if (text[pos] != _word[i]) throw new FormatException("unexpected '" + text[pos] + "' at " + pos);
            }
        }

        private JSONObject ParseNumber()
        {
            int start = pos;
            while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0) pos++;
            // Inside an object or array, a number at the very end of the text may be cut off.
            if (pos >= text.Length && depth > 0) throw new EndOfInput();
            string literal = text.Substring(start, pos - start);
            if (!double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                throw new FormatException("bad number '" + literal + "' at " + start);
            }
            return new JSONObject { type = Type.NUMBER, number = literal };
        }
    }
    #endregion
}
