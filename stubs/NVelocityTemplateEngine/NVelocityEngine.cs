// Stand-in for NVelocityTemplateEngine (not served by any registry): renders templates held as
// embedded resources with the part of the Velocity language that the project's templates use:
// references ($name, $!name, ${name}, $a.Property, $a.Method($b, "text")), #if/#elseif/#else/#end
// on a reference's truth, #foreach($x in $list) with $velocityCount, #set($x = value), and ## and
// #* *# comments. A line holding only a directive is left out of the output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using NVelocityTemplateEngine.Interfaces;

namespace NVelocityTemplateEngine.Interfaces
{
    public interface INVelocityEngine
    {
        string Process(IDictionary context, string templateName);
    }
}

namespace NVelocityTemplateEngine
{
    public static class NVelocityEngineFactory
    {
        public static INVelocityEngine CreateNVelocityAssemblyEngine(string assemblyName, bool cacheTemplate)
        {
            return CreateNVelocityAssemblyEngine(assemblyName, assemblyName, cacheTemplate);
        }

        /// <summary>Templates are the resources templateDirectoryRoot + "." + name of the assembly.</summary>
        public static INVelocityEngine CreateNVelocityAssemblyEngine(string assemblyName, string templateDirectoryRoot, bool cacheTemplate)
        {
            return new NVelocityAssemblyEngine(assemblyName, templateDirectoryRoot, cacheTemplate);
        }
    }

    internal class NVelocityAssemblyEngine : INVelocityEngine
    {
        private readonly string _assemblyName;
        private readonly string _root;
        private readonly bool _cache;
        private readonly Dictionary<string, List<Node>> _templates = new Dictionary<string, List<Node>>();

        internal NVelocityAssemblyEngine(string assemblyName, string templateDirectoryRoot, bool cacheTemplate)
        {
            _assemblyName = assemblyName;
            _root = templateDirectoryRoot;
            _cache = cacheTemplate;
        }

        public string Process(IDictionary context, string templateName)
        {
            List<Node> template;
            if (!_cache || !_templates.TryGetValue(templateName, out template))
            {
                template = new Parser(Load(templateName)).ParseBlock(null);
                if (_cache) _templates[templateName] = template;
            }
            StringBuilder output = new StringBuilder();
            Node.RenderAll(template, new Hashtable(context), output);
            return output.ToString();
        }

        private string Load(string templateName)
        {
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == _assemblyName)
                ?? Assembly.Load(_assemblyName);
            string resource = _root + "." + templateName;
            Stream stream = assembly.GetManifestResourceStream(resource);
            if (stream == null) throw new FileNotFoundException("Template resource " + resource + " not found in " + _assemblyName);
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }

    internal abstract class Node
    {
        internal abstract void Render(IDictionary context, StringBuilder output);

        internal static void RenderAll(List<Node> nodes, IDictionary context, StringBuilder output)
        {
            foreach (Node node in nodes) node.Render(context, output);
        }
    }

    internal class TextNode : Node
    {
        internal string Text;

        internal override void Render(IDictionary context, StringBuilder output)
        {
            output.Append(Text);
        }
    }

    /// <summary>A reference: a name and a chain of properties and method calls.</summary>
    internal class ReferenceNode : Node
    {
        internal string Source;
        internal bool Quiet;
        internal string Name;
        internal List<KeyValuePair<string, List<object>>> Members = new List<KeyValuePair<string, List<object>>>();

        internal object Evaluate(IDictionary context)
        {
            if (!context.Contains(Name)) return null;
            object value = context[Name];
            foreach (KeyValuePair<string, List<object>> member in Members)
            {
                if (value == null) return null;
                object[] arguments = member.Value == null ? null
                    : member.Value.Select(a => a is ReferenceNode ? ((ReferenceNode)a).Evaluate(context) : a).ToArray();
                value = Invoke(value, member.Key, arguments);
            }
            return value;
        }

        private static object Invoke(object target, string member, object[] arguments)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            if (arguments == null)
            {
                IDictionary dictionary = target as IDictionary;
                if (dictionary != null && dictionary.Contains(member)) return dictionary[member];
                PropertyInfo property = target.GetType().GetProperty(member, flags);
                return property == null ? null : property.GetValue(target, null);
            }
            // Picks the first public method with that name and parameter count, whatever the
            // argument types; real Velocity chooses among overloads by the types of the arguments.
            MethodInfo method = target.GetType().GetMethods(flags)
                .FirstOrDefault(m => string.Equals(m.Name, member, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == arguments.Length);
            return method == null ? null : method.Invoke(target, arguments);
        }

        internal override void Render(IDictionary context, StringBuilder output)
        {
            object value = Evaluate(context);
            output.Append(value != null ? value.ToString() : Quiet ? "" : Source);
        }
    }

    internal class IfNode : Node
    {
        internal List<KeyValuePair<Condition, List<Node>>> Branches = new List<KeyValuePair<Condition, List<Node>>>();

        internal override void Render(IDictionary context, StringBuilder output)
        {
            foreach (KeyValuePair<Condition, List<Node>> branch in Branches)
            {
                if (branch.Key == null || branch.Key.Holds(context))
                {
                    RenderAll(branch.Value, context, output);
                    return;
                }
            }
        }
    }

    internal class Condition
    {
        internal bool Negated;
        internal ReferenceNode Reference;

        internal bool Holds(IDictionary context)
        {
            object value = Reference.Evaluate(context);
            bool truth = value != null && !(value is bool && !(bool)value);
            return truth != Negated;
        }
    }

    internal class ForeachNode : Node
    {
        internal string Variable;
        internal ReferenceNode List;
        internal List<Node> Body;

        internal override void Render(IDictionary context, StringBuilder output)
        {
            IEnumerable items = List.Evaluate(context) as IEnumerable;
            if (items == null) return;
            int count = 0;
            foreach (object item in items)
            {
                context[Variable] = item;
                context["velocityCount"] = ++count;
                RenderAll(Body, context, output);
            }
        }
    }

    internal class SetNode : Node
    {
        internal string Variable;
        internal object Value;

        internal override void Render(IDictionary context, StringBuilder output)
        {
            context[Variable] = Value is ReferenceNode ? ((ReferenceNode)Value).Evaluate(context) : Value;
        }
    }

    internal class Parser
    {
        /// <summary>
        /// Only these six directives are recognised; #macro, #parse, #include and #stop, which real
        /// Velocity runs, are left in the output as plain text.
        /// </summary>
        private static readonly Regex Directive = new Regex(@"\G#\{?(if|elseif|else|end|foreach|set)\}?");
        private static readonly Regex Identifier = new Regex(@"\G[A-Za-z_][A-Za-z0-9_-]*");
        private readonly string _text;
        private int _pos;
        // Where the #elseif, #else or #end that closed the last block stood on its line.
        private bool _lineStart;
        private int _spaces;

        internal Parser(string text)
        {
            _text = text;
        }

        /// <summary>Parses nodes up to the end, or up to #elseif, #else or #end inside a directive.</summary>
        internal List<Node> ParseBlock(List<string> stoppedBy)
        {
            List<Node> nodes = new List<Node>();
            StringBuilder text = new StringBuilder();
            while (_pos < _text.Length)
            {
                char c = _text[_pos];
                if (c == '#' && At("##"))
                {
                    int end = _text.IndexOf('\n', _pos);
                    _pos = end < 0 ? _text.Length : end + 1;
                    continue;
                }
                if (c == '#' && At("#*"))
                {
                    int end = _text.IndexOf("*#", _pos + 2);
                    _pos = end < 0 ? _text.Length : end + 2;
                    continue;
                }
                Match directive = c == '#' ? Directive.Match(_text, _pos) : Match.Empty;
                if (directive.Success)
                {
                    string name = directive.Groups[1].Value;
                    int spaces = text.Length - text.ToString().TrimEnd(' ', '\t').Length;
                    int before = _pos - spaces - 1;
                    bool lineStart = before < 0 || _text[before] == '\n';
                    _pos += directive.Length;
                    Flush(nodes, text);
                    if (name == "elseif" || name == "else" || name == "end")
                    {
                        if (stoppedBy == null) throw new FormatException("#" + name + " without #if or #foreach");
                        stoppedBy.Add(name);
                        if (name != "elseif") DropLine(nodes, lineStart, spaces);
                        _lineStart = lineStart;
                        _spaces = spaces;
                        return nodes;
                    }
                    nodes.Add(ParseDirective(name, nodes, lineStart, spaces));
                    continue;
                }
                if (c == '$' && Identifier.IsMatch(_text, NameStart()))
                {
                    Flush(nodes, text);
                    nodes.Add(ParseReference());
                    continue;
                }
                // A backslash is copied like any other character, so in \$name the reference is
                // still rendered after the backslash; real Velocity uses the backslash to escape a
                // reference or directive.
                text.Append(c);
                _pos++;
            }
            Flush(nodes, text);
            return nodes;
        }

        private Node ParseDirective(string name, List<Node> before, bool lineStart, int spaces)
        {
            if (name == "set")
            {
                Expect('(');
                SetNode set = new SetNode { Variable = ParseReference().Name };
                Expect('=');
                set.Value = ParseValue();
                Expect(')');
                DropLine(before, lineStart, spaces);
                return set;
            }
            if (name == "foreach")
            {
                Expect('(');
                ForeachNode loop = new ForeachNode { Variable = ParseReference().Name };
                SkipSpaces();
                if (!At("in")) throw new FormatException("#foreach needs 'in' at " + _pos);
                _pos += 2;
                SkipSpaces();
                loop.List = ParseReference();
                Expect(')');
                DropLine(before, lineStart, spaces);
                List<string> stop = new List<string>();
                loop.Body = ParseBlock(stop);
                if (stop.Count == 0 || stop[0] != "end") throw new FormatException("#foreach without #end");
                return loop;
            }
            if (name != "if") throw new FormatException("#" + name + " without #if");
            IfNode node = new IfNode();
            Condition condition = ParseCondition();
            DropLine(before, lineStart, spaces);
            while (true)
            {
                List<string> stop = new List<string>();
                node.Branches.Add(new KeyValuePair<Condition, List<Node>>(condition, ParseBlock(stop)));
                if (stop.Count == 0) throw new FormatException("#if without #end");
                if (stop[0] == "end") return node;
                if (stop[0] == "else")
                {
                    condition = null;
                    continue;
                }
                condition = ParseCondition();
                DropLine(node.Branches[node.Branches.Count - 1].Value, _lineStart, _spaces);
            }
        }

        /// <summary>
        /// A condition is one reference, possibly negated with !; comparisons, &amp;&amp; and ||
        /// and literals, which real Velocity evaluates in #if and #elseif, make Expect(')') throw a
        /// FormatException here.
        /// </summary>
        private Condition ParseCondition()
        {
            Expect('(');
            SkipSpaces();
            Condition condition = new Condition();
            if (At("!"))
            {
                condition.Negated = true;
                _pos++;
            }
            condition.Reference = ParseReference();
            Expect(')');
            return condition;
        }

        private object ParseValue()
        {
            SkipSpaces();
            char c = _text[_pos];
            // A quoted value is taken as it stands, up to the next matching quote, with no
            // escapes; real Velocity interpolates references inside double-quoted strings.
            if (c == '"' || c == '\'')
            {
                int end = _text.IndexOf(c, _pos + 1);
                string value = _text.Substring(_pos + 1, end - _pos - 1);
                _pos = end + 1;
                return value;
            }
            if (c == '$') return ParseReference();
            // Beyond strings and references only whole numbers and true or false are accepted;
            // real Velocity also allows lists, ranges and arithmetic in #set.
            Match number = new Regex(@"\G-?\d+").Match(_text, _pos);
            if (number.Success)
            {
                _pos += number.Length;
                return int.Parse(number.Value);
            }
            if (At("true") || At("false"))
            {
                bool value = At("true");
                _pos += value ? 4 : 5;
                return value;
            }
            throw new FormatException("Unexpected value at " + _pos);
        }

        private int NameStart()
        {
            int start = _pos + 1;
            if (start < _text.Length && _text[start] == '!') start++;
            if (start < _text.Length && _text[start] == '{') start++;
            return start;
        }

        private ReferenceNode ParseReference()
        {
            SkipSpaces();
            int begin = _pos;
            if (_text[_pos] != '$') throw new FormatException("Reference expected at " + _pos);
            ReferenceNode reference = new ReferenceNode();
            _pos++;
            if (At("!"))
            {
                reference.Quiet = true;
                _pos++;
            }
            bool braced = At("{");
            if (braced) _pos++;
            reference.Name = ReadIdentifier();
            while (At(".") && Identifier.IsMatch(_text, _pos + 1))
            {
                _pos++;
                string member = ReadIdentifier();
                List<object> arguments = null;
                if (At("("))
                {
                    _pos++;
                    arguments = new List<object>();
                    SkipSpaces();
                    while (!At(")"))
                    {
                        arguments.Add(ParseValue());
                        SkipSpaces();
                        if (At(",")) _pos++;
                    }
                    _pos++;
                }
                reference.Members.Add(new KeyValuePair<string, List<object>>(member, arguments));
            }
            if (braced) Expect('}');
            reference.Source = _text.Substring(begin, _pos - begin);
            return reference;
        }

        private string ReadIdentifier()
        {
            Match name = Identifier.Match(_text, _pos);
            _pos += name.Length;
            return name.Value;
        }

        private bool At(string s)
        {
            return string.CompareOrdinal(_text, _pos, s, 0, s.Length) == 0;
        }

        private void SkipSpaces()
        {
            while (_pos < _text.Length && (_text[_pos] == ' ' || _text[_pos] == '\t')) _pos++;
        }

        private void Expect(char c)
        {
            SkipSpaces();
            if (_pos >= _text.Length || _text[_pos] != c) throw new FormatException("'" + c + "' expected at " + _pos);
            _pos++;
        }

        /// <summary>
        /// A directive alone on its line leaves no trace: the spaces before it (the end of the
        /// last text node) and the rest of its line go.
        /// </summary>
        private void DropLine(List<Node> before, bool lineStart, int spaces)
        {
            int p = _pos;
            while (p < _text.Length && (_text[p] == ' ' || _text[p] == '\t' || _text[p] == '\r')) p++;
            if (!lineStart || (p < _text.Length && _text[p] != '\n')) return;
            _pos = p < _text.Length ? p + 1 : p;
            TextNode last = before.Count > 0 ? before[before.Count - 1] as TextNode : null;
            if (last != null && spaces > 0) last.Text = last.Text.Substring(0, last.Text.Length - spaces);
        }

        private static void Flush(List<Node> nodes, StringBuilder text)
        {
            if (text.Length > 0) nodes.Add(new TextNode { Text = text.ToString() });
            text.Length = 0;
        }
    }
}
