// Stand-in for the JSONObject package (asset-store JSON library, not here): a JSON value that parses text (with
// System.Text.Json) and prints compact JSON. Strings hold their decoded text and are re-escaped when printed;
// integers land in `i`; object fields keep their insertion order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    internal Type type;
    // Array elements; for an object, the field values (their names are in keys, same order).
    public List<JSONObject> list = new List<JSONObject>();
    internal readonly List<string> keys = new List<string>();
    public string str;
    public long i;
    internal double n;
    internal bool isInteger, b;

    public JSONObject() { }

    public JSONObject(Type t) { type = t; }

    // A blank or unreadable text gives a null value, and the latter is reported.
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        // The maxDepth, storeExcessLevels and strict arguments are ignored, and nesting is limited
        // only by the parser's 512 levels. The package uses these arguments to stop parsing at a
        // depth and to check the text's format.
        if (string.IsNullOrWhiteSpace(str)) return;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(str, new JsonDocumentOptions { MaxDepth = 512 }))
                Load(doc.RootElement);
        }
        catch (Exception e)
        {
            type = Type.NULL; list.Clear(); keys.Clear();
            Debug.LogWarning("JSONObject: cannot parse " + (str.Length > 80 ? str.Substring(0, 80) + "..." : str) + " (" + e.Message + ")");
        }
    }

    void Load(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(From(p.Value)); }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray()) list.Add(From(item));
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                isInteger = e.TryGetInt64(out i);
                if (isInteger) n = i;
                else { n = e.GetDouble(); i = (long)n; }
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = e.ValueKind == JsonValueKind.True;
                break;
        }
    }

    static JSONObject From(JsonElement e)
    {
        var o = new JSONObject();
        o.Load(e);
        return o;
    }

    static JSONObject Number(long v) { return new JSONObject(Type.NUMBER) { i = v, n = v, isInteger = true }; }

    public bool IsNull { get { return type == Type.NULL; } }

    // As in the package, a value tests true when the reference is not null (a JSON null too).
    public static implicit operator bool(JSONObject o) { return !ReferenceEquals(o, null); }

    public JSONObject GetField(string name)
    {
        int k = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        return k >= 0 ? list[k] : null;
    }

    public bool HasField(string name) { return GetField(name) != null; }

    public void Add(JSONObject obj)
    {
        if (type != Type.ARRAY) { type = Type.ARRAY; keys.Clear(); }
        // A null argument is added here as a JSON null, while the package adds nothing for a null.
        list.Add(obj ?? new JSONObject());
    }

    // A value that is not yet an object (a null one, as `new JSONObject()` is) becomes one.
    public void AddField(string name, JSONObject obj)
    {
        if (type != Type.OBJECT)
        {
            type = Type.OBJECT;
            keys.Clear();
            for (int k = 0; k < list.Count; k++) keys.Add(k.ToString(CultureInfo.InvariantCulture));
        }
        keys.Add(name);
        // A null value is stored here as a JSON null field, while the package adds no field for a
        // null.
        list.Add(obj ?? new JSONObject());
    }

    public void AddField(string name, string val) { AddField(name, val == null ? null : new JSONObject(Type.STRING) { str = val }); }

    public void AddField(string name, int val) { AddField(name, Number(val)); }

    public void AddField(string name, long val) { AddField(name, Number(val)); }

    public void AddField(string name, bool val) { AddField(name, new JSONObject(Type.BOOL) { b = val }); }

    public void SetField(string name, string val)
    {
        int k = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        // An existing field is replaced where it stands, while the package removes it and adds it
        // again at the end.
        if (k < 0) AddField(name, val);
        else list[k] = val == null ? new JSONObject() : new JSONObject(Type.STRING) { str = val };
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    void Print(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING: Quote(sb, str ?? ""); break;
            case Type.NUMBER: sb.Append(isInteger ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture)); break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.ARRAY:
            case Type.OBJECT:
                bool obj = type == Type.OBJECT;
                sb.Append(obj ? '{' : '[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    if (obj) { Quote(sb, keys[k]); sb.Append(':'); }
                    list[k].Print(sb);
                }
                sb.Append(obj ? '}' : ']');
                break;
            default: sb.Append("null"); break;
        }
    }

    static void Quote(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
