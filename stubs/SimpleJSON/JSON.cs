// Stand-in for SimpleJSON.JSON (SimpleJSON library): JSON text parser (RFC 8259 syntax) into JSONNode trees.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// SimpleJSON sets no nesting limit of its own, while this stub throws once values nest
        /// more than 512 levels deep.
        /// </summary>
        private const int MaxDepth = 512;

        /// <summary>
        /// Parses one JSON value (object, array, string, number, true, false or null) surrounded by
        /// optional white space. Null, empty or blank text gives null; malformed text throws a
        /// FormatException that names the position.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            // Only strict JSON is accepted here, and bad text throws a FormatException.
            // SimpleJSON's own parser is lenient: it takes single-quoted strings and bare words,
            // and it reports far fewer errors.
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            var parser = new Parser(text);
            parser.SkipWhiteSpace();
            var node = parser.ParseValue(0);
            parser.SkipWhiteSpace();
            if (!parser.AtEnd)
            {
                throw parser.Error("unexpected text after the value");
            }

            return node;
        }

        private sealed class Parser
        {
            private readonly string _text;
            private int _pos;

            public Parser(string text)
            {
                _text = text;
                // A byte order mark left at the start of a file is not part of the JSON text.
                _pos = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
            }

            public bool AtEnd
            {
                get { return _pos >= _text.Length; }
            }

            public FormatException Error(string what)
            {
                return new FormatException($"JSON parse error at position {_pos}: {what}");
            }

            public void SkipWhiteSpace()
            {
                while (_pos < _text.Length)
                {
                    var c = _text[_pos];
                    if (c != ' ' && c != '\t' && c != '\n' && c != '\r')
                    {
                        return;
                    }

                    _pos++;
                }
            }

            public JSONNode ParseValue(int depth)
            {
                if (depth > MaxDepth)
                {
                    throw Error("nested too deeply");
                }

                if (AtEnd)
                {
                    throw Error("unexpected end of text");
                }

                var c = _text[_pos];
                switch (c)
                {
                    case '{': return ParseObject(depth);
                    case '[': return ParseArray(depth);
                    case '"': return new JSONString(ParseString());
                    case 't': ExpectWord("true"); return new JSONBool(true);
                    case 'f': ExpectWord("false"); return new JSONBool(false);
                    case 'n': ExpectWord("null"); return new JSONNull();
                    default:
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            return ParseNumber();
                        }

                        throw Error($"unexpected character '{c}'");
                }
            }

            private JSONObject ParseObject(int depth)
            {
                var result = new JSONObject();
                _pos++; // {
                SkipWhiteSpace();
                if (TryTake('}'))
                {
                    return result;
                }

                while (true)
                {
                    SkipWhiteSpace();
                    if (AtEnd || _text[_pos] != '"')
                    {
                        throw Error("expected a quoted key");
                    }

                    var key = ParseString();
                    SkipWhiteSpace();
                    if (!TryTake(':'))
                    {
                        throw Error("expected ':'");
                    }

                    SkipWhiteSpace();
                    result.Add(key, ParseValue(depth + 1));
                    SkipWhiteSpace();
                    if (TryTake(','))
                    {
                        continue;
                    }

                    if (TryTake('}'))
                    {
                        return result;
                    }

                    throw Error("expected ',' or '}'");
                }
            }

            private JSONArray ParseArray(int depth)
            {
                var result = new JSONArray();
                _pos++; // [
                SkipWhiteSpace();
                if (TryTake(']'))
                {
                    return result;
                }

                while (true)
                {
                    SkipWhiteSpace();
                    result.Add(ParseValue(depth + 1));
                    SkipWhiteSpace();
                    if (TryTake(','))
                    {
                        continue;
                    }

                    if (TryTake(']'))
                    {
                        return result;
                    }

                    throw Error("expected ',' or ']'");
                }
            }

            private string ParseString()
            {
                _pos++; // opening quote
                var builder = new StringBuilder();
                while (true)
                {
                    if (AtEnd)
                    {
                        throw Error("unterminated string");
                    }

                    var c = _text[_pos++];
                    if (c == '"')
                    {
                        return builder.ToString();
                    }

                    if (c < ' ')
                    {
                        _pos--;
                        throw Error("control character in string");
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

                    var e = _text[_pos++];
                    switch (e)
                    {
                        case '"': builder.Append('"'); break;
                        case '\\': builder.Append('\\'); break;
                        case '/': builder.Append('/'); break;
                        case 'b': builder.Append('\b'); break;
                        case 'f': builder.Append('\f'); break;
                        case 'n': builder.Append('\n'); break;
                        case 'r': builder.Append('\r'); break;
                        case 't': builder.Append('\t'); break;
                        case 'u':
                            int code;
                            if (_pos + 4 > _text.Length ||
                                !int.TryParse(_text.Substring(_pos, 4), NumberStyles.AllowHexSpecifier,
                                    CultureInfo.InvariantCulture, out code))
                            {
                                throw Error("bad \\u escape");
                            }

                            builder.Append((char) code);
                            _pos += 4;
                            break;
                        default:
                            _pos--;
                            throw Error($"unknown escape '\\{e}'");
                    }
                }
            }

            private JSONNumber ParseNumber()
            {
                var start = _pos;
                TryTake('-');
                if (TryTake('0'))
                {
                    // A leading zero stands alone.
                }
                else if (!SkipDigits())
                {
                    throw Error("expected a digit");
                }

                if (TryTake('.') && !SkipDigits())
                {
                    throw Error("expected a digit after '.'");
                }

                if (TryTake('e') || TryTake('E'))
                {
                    if (!TryTake('+'))
                    {
                        TryTake('-');
                    }

                    if (!SkipDigits())
                    {
                        throw Error("expected a digit in the exponent");
                    }
                }

                return new JSONNumber(double.Parse(_text.Substring(start, _pos - start), NumberStyles.Float,
                    CultureInfo.InvariantCulture));
            }

            private bool SkipDigits()
            {
                var start = _pos;
                while (!AtEnd && _text[_pos] >= '0' && _text[_pos] <= '9')
                {
                    _pos++;
                }

                return _pos > start;
            }

            private bool TryTake(char c)
            {
                if (!AtEnd && _text[_pos] == c)
                {
                    _pos++;
                    return true;
                }

                return false;
            }

            private void ExpectWord(string word)
            {
                if (string.CompareOrdinal(_text, _pos, word, 0, word.Length) != 0)
                {
                    throw Error($"expected '{word}'");
                }

                _pos += word.Length;
            }
        }
    }
}
