/*
 * Builds, reads and writes JSON trees. JSON.Parse is a recursive-descent parser over one string
 * and one shared position index. ParseValue picks a branch from the next character, and the helper
 * methods either advance the index or throw FormatException, which Parse turns into a null result.
 * Objects, strings, arrays and literals are JSONNode subclasses. Each one writes itself through
 * Write, which ToString uses to produce compact text with no whitespace. A missing member reads as
 * a None node rather than null, so lookups can be chained.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Norbevia.Comm {
	public enum JSONNodeType : int {
        Array       = 1,
        Object      = 2,
        String      = 3,
        Number      = 4,
        NullValue   = 5,
        Boolean     = 6,
        None        = 7,
        Custom      = 0xFF,
    }

    public enum JSONTextMode : int {
        Compact,
        Indent
    }

    /// <summary>
    /// A parsed or built JSON value. A member that an object lacks reads as a None node: never
    /// null, AsObject null, Value "".
    /// </summary>
    public abstract class JSONNode {
        // The text of a string, number or boolean; "" for the others.
        public virtual string Value {
            get { return ""; }
        }

        /// <summary>
        /// The base indexer answers every key with a new None node, so a lookup on a string,
        /// number, array or missing member never yields null; for example node["a"]["b"] on {} is a
        /// None node.
        /// </summary>
        public virtual JSONNode this[string key] {
            get { return new JSONLiteral(JSONNodeType.None, "null"); }
        }

        public JSONObject AsObject {
            get { return this as JSONObject; }
        }

        /// <summary>
        /// A Value that does not parse leaves number at 0, so strings like "abc", null and None all
        /// give 0; fractions are truncated toward zero, so "3.9" gives 3 and "-2.5" gives -2.
        /// </summary>
        public int AsInt {
            get {
                double number;
                double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                return (int)number;
            }
        }

        /// <summary>
        /// Gives null only for a null reference; a null or None node gives "".
        /// </summary>
        public static implicit operator string(JSONNode node) {
            return node == null ? null : node.Value;
        }

        public static explicit operator int(JSONNode node) {
            return node.AsInt;
        }

        internal abstract void Write(StringBuilder text);

        // Compact JSON text.
        public override string ToString() {
            StringBuilder text = new StringBuilder();
            Write(text);
            return text.ToString();
        }
    }

    /// <summary>
    /// Members are kept and written in the order added; adding a key again replaces its value.
    /// </summary>
    public class JSONObject : JSONNode {
        /// <summary>
        /// keys holds the order of first insertion for Write, and members holds the values; only
        /// Add changes either one, which keeps them in step.
        /// </summary>
        List<string> keys = new List<string>();
        Dictionary<string, JSONNode> members = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key] {
            get {
                JSONNode node;
                return members.TryGetValue(key, out node) ? node : base[key];
            }
        }

        /// <summary>
        /// A repeated key keeps its first position but takes the new value: adding a=1, b=2 and
        /// then a=3 writes {"a":3,"b":2}.
        /// </summary>
        public void Add(string key, JSONNode node) {
            if (!members.ContainsKey(key)) {
                keys.Add(key);
            }
            members[key] = node;
        }

        internal override void Write(StringBuilder text) {
            text.Append('{');
            for (int i = 0; i < keys.Count; i++) {
                if (i > 0) {
                    text.Append(',');
                }
                JSONString.WriteQuoted(text, keys[i]);
                text.Append(':');
                members[keys[i]].Write(text);
            }
            text.Append('}');
        }
    }

    public class JSONString : JSONNode {
        string text;

        public JSONString(string text) {
            // A null argument is stored as "", so Value is never null.
            this.text = text ?? "";
        }

        public override string Value {
            get { return text; }
        }

        internal override void Write(StringBuilder output) {
            WriteQuoted(output, text);
        }

        internal static void WriteQuoted(StringBuilder output, string value) {
            output.Append('"');
            foreach (char c in value) {
                switch (c) {
                case '"': output.Append("\\\""); break;
                case '\\': output.Append("\\\\"); break;
                case '\n': output.Append("\\n"); break;
                case '\r': output.Append("\\r"); break;
                case '\t': output.Append("\\t"); break;
                case '\b': output.Append("\\b"); break;
                case '\f': output.Append("\\f"); break;
                default:
                    if (c < ' ') {
                        output.Append("\\u").Append(((int)c).ToString("x4"));
                    } else {
                        output.Append(c);
                    }
                    break;
                }
            }
            output.Append('"');
        }
    }

    class JSONArray : JSONNode {
        internal List<JSONNode> items = new List<JSONNode>();

        internal override void Write(StringBuilder text) {
            text.Append('[');
            for (int i = 0; i < items.Count; i++) {
                if (i > 0) {
                    text.Append(',');
                }
                items[i].Write(text);
            }
            text.Append(']');
        }
    }

    /// <summary>
    /// A number, true, false or null, kept as its own text; also the None node of a missing member.
    /// </summary>
    class JSONLiteral : JSONNode {
        /// <summary>
        /// tag decides whether Value exposes raw, but Write always emits raw, so a None node writes
        /// null.
        /// </summary>
        JSONNodeType tag;
        string raw;

        public JSONLiteral(JSONNodeType tag, string raw) {
            this.tag = tag;
            this.raw = raw;
        }

        public override string Value {
            // A null literal and a None node both read as "".
            get { return tag == JSONNodeType.Number || tag == JSONNodeType.Boolean ? raw : ""; }
        }

        internal override void Write(StringBuilder text) {
            text.Append(raw);
        }
    }

    public static class JSON {
        /// <summary>
        /// The tree of a JSON text; null for an empty or malformed one.
        /// </summary>
        public static JSONNode Parse(string text) {
            if (string.IsNullOrEmpty(text)) {
                return null;
            }
            try {
                int pos = 0;
                JSONNode node = ParseValue(text, ref pos);
                SkipSpace(text, ref pos);
                // Text left after the first value makes the whole parse fail: for "{} x" the
                // position stops at 3 of 4 and the result is null.
                return pos == text.Length ? node : null;
            } catch (FormatException) {
                return null;
            }
        }

        static JSONNode ParseValue(string text, ref int pos) {
            SkipSpace(text, ref pos);
            char c = Peek(text, pos);
            if (c == '{') {
                JSONObject obj = new JSONObject();
                pos++;
                SkipSpace(text, ref pos);
                // The empty object is handled here because the loop below requires a key before
                // each '}'.
                if (Peek(text, pos) == '}') {
                    pos++;
                    return obj;
                }
                while (true) {
                    SkipSpace(text, ref pos);
                    string key = ParseString(text, ref pos);
                    SkipSpace(text, ref pos);
                    Expect(text, ref pos, ':');
                    obj.Add(key, ParseValue(text, ref pos));
                    SkipSpace(text, ref pos);
                    if (Peek(text, pos) == '}') {
                        pos++;
                        return obj;
                    }
                    // After a comma the loop requires another key, so a trailing comma as in
                    // {"a":1,} fails in ParseString.
                    Expect(text, ref pos, ',');
                }
            }
            if (c == '[') {
                JSONArray array = new JSONArray();
                pos++;
                SkipSpace(text, ref pos);
                // Same shape as objects; [1,] fails because ParseValue on ']' finds no number.
                if (Peek(text, pos) == ']') {
                    pos++;
                    return array;
                }
                while (true) {
                    array.items.Add(ParseValue(text, ref pos));
                    SkipSpace(text, ref pos);
                    if (Peek(text, pos) == ']') {
                        pos++;
                        return array;
                    }
                    Expect(text, ref pos, ',');
                }
            }
            if (c == '"') {
                return new JSONString(ParseString(text, ref pos));
            }
            // Words are matched as a prefix only, so "trueX" yields true here and the X is left
            // for the caller to reject.
            foreach (string word in new string[] { "true", "false", "null" }) {
                if (string.CompareOrdinal(text, pos, word, 0, word.Length) == 0) {
                    pos += word.Length;
                    return new JSONLiteral(word == "null" ? JSONNodeType.NullValue : JSONNodeType.Boolean, word);
                }
            }
            int start = pos;
            // Scans the longest run of number characters and lets double.TryParse decide. The raw
            // text is kept, so 1e5 is written back as 1e5. An empty run, as for an unknown
            // character, throws.
            while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0) {
                pos++;
            }
            string number = text.Substring(start, pos - start);
            double unused;
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out unused)) {
                throw new FormatException("JSON: no value at " + start);
            }
            return new JSONLiteral(JSONNodeType.Number, number);
        }

        static string ParseString(string text, ref int pos) {
            Expect(text, ref pos, '"');
            StringBuilder value = new StringBuilder();
            while (true) {
                // Peek throws at the end of the text, so an unterminated string fails instead of
                // looping.
                char c = Peek(text, pos++);
                if (c == '"') {
                    return value.ToString();
                }
                if (c != '\\') {
                    value.Append(c);
                    continue;
                }
                char escaped = Peek(text, pos++);
                switch (escaped) {
                case 'n': value.Append('\n'); break;
                case 'r': value.Append('\r'); break;
                case 't': value.Append('\t'); break;
                case 'b': value.Append('\b'); break;
                case 'f': value.Append('\f'); break;
                case 'u':
                    if (pos + 4 > text.Length) {
                        throw new FormatException("JSON: short \\u escape");
                    }
                    value.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber));
                    pos += 4;
                    break;
                // Any other escaped character is kept as it is, which covers \", \\ and \/.
                default: value.Append(escaped); break;
                }
            }
        }

        static void SkipSpace(string text, ref int pos) {
            // Skips any char.IsWhiteSpace character, not only the four JSON whitespace characters.
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) {
                pos++;
            }
        }

        static char Peek(string text, int pos) {
            if (pos >= text.Length) {
                throw new FormatException("JSON: unexpected end");
            }
            return text[pos];
        }

        /// <summary>
        /// Advances past c only on a match; otherwise it throws with the current position.
        /// </summary>
        static void Expect(string text, ref int pos, char c) {
            if (Peek(text, pos) != c) {
                throw new FormatException("JSON: '" + c + "' expected at " + pos);
            }
            pos++;
        }
    }
}
