// Stand-in for the game's ConfigNode: its cfg text format (NAME, {, key = value, }, // comments)
// read and written for real, and its non-public value helpers for strings, enums, primitives
// and Vector3.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class ConfigNode
{
    public class Value
    {
        public string name;
        public string value;

        public Value(string name, string value) { this.name = name; this.value = value; }
    }

    public string name;
    public List<Value> values = new List<Value>();
    public List<ConfigNode> nodes = new List<ConfigNode>();

    public ConfigNode() : this("") { }

    public ConfigNode(string name) { this.name = name; }

    /// <summary>An unnamed node holding the file's top-level values and nodes.</summary>
    public static ConfigNode Load(string path)
    {
        ConfigNode root = new ConfigNode();
        Stack<ConfigNode> open = new Stack<ConfigNode>();
        open.Push(root);
        string pendingName = "";
        foreach (string raw in File.ReadAllLines(path))
        {
            int comment = raw.IndexOf("//", StringComparison.Ordinal);
            string line = (comment >= 0 ? raw.Substring(0, comment) : raw).Trim();
            int equals = line.IndexOf('=');
            if (line.Length == 0) continue;
            if (equals >= 0)
            {
                open.Peek().values.Add(new Value(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim()));
            }
            else if (line.EndsWith("{", StringComparison.Ordinal))
            {
                // "NAME {" on one line, or "{" after a line holding the name.
                string inline = line.Substring(0, line.Length - 1).Trim();
                open.Push(open.Peek().AddNode(inline.Length > 0 ? inline : pendingName));
                pendingName = "";
            }
            else if (line == "}")
            {
                if (open.Count > 1) open.Pop();
            }
            else
            {
                pendingName = line;
            }
        }
        return root;
    }

    /// <summary>Writes "// header", then this node's values and child nodes.</summary>
    public bool Save(string path, string header)
    {
        StringBuilder text = new StringBuilder();
        text.Append("// ").Append(header).Append('\n');
        WriteContents(text, "");
        File.WriteAllText(path, text.ToString());
        return true;
    }

    private void WriteContents(StringBuilder text, string indent)
    {
        foreach (Value value in values) text.Append(indent).Append(value.name).Append(" = ").Append(value.value).Append('\n');
        foreach (ConfigNode node in nodes)
        {
            text.Append(indent).Append(node.name).Append('\n').Append(indent).Append("{\n");
            node.WriteContents(text, indent + "\t");
            text.Append(indent).Append("}\n");
        }
    }

    public ConfigNode GetNode(string name)
    {
        return nodes.Find(node => node.name == name);
    }

    public ConfigNode AddNode(string name)
    {
        return AddNode(new ConfigNode(name));
    }

    public ConfigNode AddNode(ConfigNode node)
    {
        nodes.Add(node);
        return node;
    }

    public string GetValue(string name)
    {
        return values.Find(value => value.name == name)?.value;
    }

    public bool SetValue(string name, string value, bool createIfNotFound = false)
    {
        Value found = values.Find(v => v.name == name);
        if (found != null) found.value = value;
        else if (createIfNotFound) values.Add(new Value(name, value));
        return found != null || createIfNotFound;
    }

    // -- value helpers: strings, enums, primitives (invariant culture) and Vector3 as "x,y,z" --

    private static bool IsValue(Type type)
    {
        return type == typeof(string) || type.IsEnum || type.IsPrimitive || type == typeof(Vector3);
    }

    /// <summary>Throws on text that does not parse as the type.</summary>
    private static object ReadValue(Type type, string value)
    {
        if (type == typeof(string)) return value;
        if (type.IsEnum) return Enum.Parse(type, value);
        if (type.IsPrimitive) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        if (type != typeof(Vector3)) return null;
        string[] parts = value.Split(',');
        if (parts.Length != 3) throw new FormatException("'" + value + "' is not x,y,z");
        return new Vector3(ParseFloat(parts[0]), ParseFloat(parts[1]), ParseFloat(parts[2]));
    }

    private static void WriteValue(string name, Type type, object value, ConfigNode node)
    {
        if (!IsValue(type)) return;
        string text = value is Vector3 v
            ? FormatFloat(v.x) + "," + FormatFloat(v.y) + "," + FormatFloat(v.z)
            : Convert.ToString(value, CultureInfo.InvariantCulture);
        node.values.Add(new Value(name, text));
    }

    private static float ParseFloat(string text) { return float.Parse(text.Trim(), CultureInfo.InvariantCulture); }
    private static string FormatFloat(float value) { return value.ToString(CultureInfo.InvariantCulture); }
}
