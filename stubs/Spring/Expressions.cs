// Replaces part of Spring.NET (Spring.Expressions): the expressions of validator definitions and
// object wrappers, evaluated against an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Spring.Core;
using Spring.Util;

namespace Spring.Expressions
{
    /// <summary>
    /// An expression evaluated against a context object and optional variables.
    /// </summary>
    public interface IExpression
    {
        object GetValue(object context);

        object GetValue(object context, IDictionary variables);
    }

    /// <summary>
    /// Parses and evaluates: property paths (a.b.c, in any letter case, also dictionary keys), indexers
    /// ([0], ['key']), method calls (a.Trim(), a.Contains('x')), variables (#name, also dotted names such as
    /// #Current.ItemViewBase; #this is the context), literals ('text', 12, 1.5, true, false, null),
    /// comparisons (== != &lt; &gt; &lt;= &gt;=), and/&amp;&amp;, or/||, not/!, unary minus and parentheses.
    /// A path through null gives null. An enum compares with text by name, numbers compare by value.
    /// </summary>
    public class Expression : IExpression
    {
        private delegate object Node(object context, IDictionary variables);

        private readonly string text;
        private readonly Node root;
        private List<string> tokens;
        private int pos;

        private Expression(string text)
        {
            this.text = text;
            tokens = Tokenize(text);
            root = ParseOr();
            if (pos < tokens.Count) throw Error("unexpected '" + tokens[pos] + "'");
            tokens = null;
        }

        public static IExpression Parse(string expression)
        {
            return new Expression(expression);
        }

        public object GetValue(object context)
        {
            return GetValue(context, null);
        }

        public object GetValue(object context, IDictionary variables)
        {
            return root(context, variables);
        }

        public override string ToString()
        {
            return text;
        }

        #region Parser

        private string Peek { get { return pos < tokens.Count ? tokens[pos] : null; } }

        private bool Accept(params string[] options)
        {
            if (Peek != null && options.Any(o => string.Equals(o, Peek, StringComparison.OrdinalIgnoreCase)))
            {
                pos++;
                return true;
            }
            return false;
        }

        private void Expect(string token)
        {
            if (!Accept(token)) throw Error("expected '" + token + "'");
        }

        private FormatException Error(string message)
        {
            return new FormatException(string.Format("Expression '{0}': {1}", text, message));
        }

        private Node ParseOr()
        {
            Node left = ParseAnd();
            while (Accept("or", "||"))
            {
                Node l = left, r = ParseAnd();
                left = (c, v) => ToBool(l(c, v)) || ToBool(r(c, v));
            }
            return left;
        }

        private Node ParseAnd()
        {
            Node left = ParseNot();
            while (Accept("and", "&&"))
            {
                Node l = left, r = ParseNot();
                left = (c, v) => ToBool(l(c, v)) && ToBool(r(c, v));
            }
            return left;
        }

        private Node ParseNot()
        {
            if (Accept("not", "!"))
            {
                Node operand = ParseNot();
                return (c, v) => !ToBool(operand(c, v));
            }
            return ParseComparison();
        }

        /// <summary>
        /// Spring.NET also has arithmetic (+ - * / % ^), the ternary ?: and the operators in,
        /// between, like and matches, which this parser does not accept: '+' or '?' fails in
        /// Tokenize, and "a - b" parses a, stops at '-' and fails with "unexpected '-'".
        /// </summary>
        private Node ParseComparison()
        {
            Node l = ParseUnary();
            string op = Peek;
            if (!Accept("==", "!=", "<", ">", "<=", ">=")) return l;
            Node r = ParseUnary();
            switch (op)
            {
                case "==": return (c, v) => AreEqual(l(c, v), r(c, v));
                case "!=": return (c, v) => !AreEqual(l(c, v), r(c, v));
                case "<": return (c, v) => Compare(l(c, v), r(c, v), x => x < 0);
                case ">": return (c, v) => Compare(l(c, v), r(c, v), x => x > 0);
                case "<=": return (c, v) => Compare(l(c, v), r(c, v), x => x <= 0);
                default: return (c, v) => Compare(l(c, v), r(c, v), x => x >= 0);
            }
        }

        private Node ParseUnary()
        {
            if (Accept("-"))
            {
                Node operand = ParseUnary();
                return (c, v) =>
                {
                    object value = operand(c, v);
                    return value is double || value is float ? (object)(-Convert.ToDouble(value)) : -Convert.ToDecimal(value);
                };
            }
            return ParsePostfix(ParsePrimary());
        }

        private Node ParsePrimary()
        {
            string token = Peek;
            if (token == null) throw Error("unexpected end");
            if (Accept("("))
            {
                Node inner = ParseOr();
                Expect(")");
                return inner;
            }
            if (token[0] == '\'')
            {
                pos++;
                string literal = token.Substring(1, token.Length - 2).Replace("''", "'");
                return (c, v) => literal;
            }
            if (char.IsDigit(token[0]))
            {
                pos++;
                object number;
                if (token.Contains(".")) number = decimal.Parse(token, CultureInfo.InvariantCulture);
                else if (int.TryParse(token, NumberStyles.None, CultureInfo.InvariantCulture, out int small)) number = small;
                else number = long.Parse(token, CultureInfo.InvariantCulture);
                return (c, v) => number;
            }
            if (Accept("true")) return (c, v) => true;
            if (Accept("false")) return (c, v) => false;
            if (Accept("null")) return (c, v) => null;
            // Unlike in Spring.NET, #root has no meaning of its own here; it is looked up among
            // the variables like any other name, so without such a variable it gives null.
            if (Accept("#"))
            {
                List<string> names = new List<string> { Identifier() };
                while (Peek == "." && IsIdentifier(Token(pos + 1)) && Token(pos + 2) != "(")
                {
                    pos++;
                    names.Add(Identifier());
                }
                return (c, v) => Variable(names, c, v);
            }
            string name = Identifier();
            if (Peek == "(")
            {
                Node[] args = Arguments();
                return (c, v) => Invoke(c, name, args.Select(a => a(c, v)).ToArray());
            }
            return (c, v) => GetMember(c, name);
        }

        private Node ParsePostfix(Node target)
        {
            while (true)
            {
                if (Accept("."))
                {
                    Node t = target;
                    string name = Identifier();
                    if (Peek == "(")
                    {
                        Node[] args = Arguments();
                        target = (c, v) => Invoke(t(c, v), name, args.Select(a => a(c, v)).ToArray());
                    }
                    else
                    {
                        target = (c, v) => GetMember(t(c, v), name);
                    }
                }
                else if (Accept("["))
                {
                    Node t = target, index = ParseOr();
                    Expect("]");
                    target = (c, v) => GetIndexed(t(c, v), index(c, v));
                }
                else
                {
                    return target;
                }
            }
        }

        private Node[] Arguments()
        {
            Expect("(");
            List<Node> args = new List<Node>();
            if (!Accept(")"))
            {
                do { args.Add(ParseOr()); } while (Accept(","));
                Expect(")");
            }
            return args.ToArray();
        }

        private string Token(int index)
        {
            return index < tokens.Count ? tokens[index] : null;
        }

        private static bool IsIdentifier(string token)
        {
            return token != null && (char.IsLetter(token[0]) || token[0] == '_');
        }

        private string Identifier()
        {
            if (!IsIdentifier(Peek)) throw Error("expected a name at '" + Peek + "'");
            return tokens[pos++];
        }

        private List<string> Tokenize(string s)
        {
            List<string> result = new List<string>();
            int i = 0;
            while (i < s.Length)
            {
                char ch = s[i];
                if (char.IsWhiteSpace(ch)) { i++; continue; }
                int start = i;
                if (ch == '\'')
                {
                    i++;
                    while (i < s.Length && (s[i] != '\'' || (i + 1 < s.Length && s[i + 1] == '\''))) i += s[i] == '\'' ? 2 : 1;
                    if (i >= s.Length) throw new FormatException(string.Format("Expression '{0}': unclosed text", s));
                    i++;
                }
                else if (char.IsDigit(ch))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || (s[i] == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))) i++;
                }
                else if (char.IsLetter(ch) || ch == '_')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                }
                else if (i + 1 < s.Length && new[] { "==", "!=", "<=", ">=", "&&", "||" }.Contains(s.Substring(i, 2)))
                {
                    i += 2;
                }
                else if ("().[],#<>!-".IndexOf(ch) >= 0)
                {
                    i++;
                }
                else
                {
                    throw new FormatException(string.Format("Expression '{0}': unexpected '{1}'", s, ch));
                }
                result.Add(s.Substring(start, i - start));
            }
            return result;
        }

        #endregion

        #region Evaluation

        /// <summary>
        /// The longest dotted prefix that is a key of the variables wins: for #Current.ItemViewBase
        /// the key "Current.ItemViewBase" is tried first, then "Current", with ItemViewBase read as
        /// a member of its value. Spring.NET names a variable by a single identifier.
        /// </summary>
        private static object Variable(List<string> names, object context, IDictionary variables)
        {
            for (int n = names.Count; n > 0; n--)
            {
                string key = string.Join(".", names.Take(n));
                object value;
                if (n == 1 && key == "this") value = context;
                else if (variables != null && variables.Contains(key)) value = variables[key];
                else continue;
                foreach (string member in names.Skip(n)) value = GetMember(value, member);
                return value;
            }
            return null;
        }

        private static object GetMember(object target, string name)
        {
            if (target == null) return null;
            PropertyInfo property = ReflectionUtils.FindProperty(target.GetType(), name);
            if (property != null) return property.GetValue(target, null);
            FieldInfo field = ReflectionUtils.FindField(target.GetType(), name);
            if (field != null) return field.GetValue(target);
            if (target is IDictionary dictionary && dictionary.Contains(name)) return dictionary[name];
            throw new MissingMemberException(target.GetType().FullName, name);
        }

        private static object GetIndexed(object target, object index)
        {
            if (target == null) return null;
            if (target is string s) return s[Convert.ToInt32(index)];
            if (target is Array array) return array.GetValue(Convert.ToInt32(index));
            if (target is IList list) return list[Convert.ToInt32(index)];
            if (target is IDictionary dictionary) return dictionary[index];
            PropertyInfo indexer = target.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
            if (indexer != null)
                return indexer.GetValue(target, new[] { TypeConversionUtils.ConvertValueIfNecessary(indexer.GetIndexParameters()[0].ParameterType, index) });
            if (target is IEnumerable enumerable) return enumerable.Cast<object>().ElementAt(Convert.ToInt32(index));
            throw new MissingMemberException(target.GetType().FullName, "indexer");
        }

        private static object Invoke(object target, string name, object[] args)
        {
            if (target == null) return null;
            foreach (MethodInfo method in target.GetType().GetMethods().Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Length))
            {
                object[] converted = new object[args.Length];
                try
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    for (int i = 0; i < args.Length; i++) converted[i] = TypeConversionUtils.ConvertValueIfNecessary(parameters[i].ParameterType, args[i]);
                }
                catch (Exception)
                {
                    continue;
                }
                return method.Invoke(target, converted);
            }
            throw new MissingMethodException(target.GetType().FullName, name);
        }

        private static bool ToBool(object value)
        {
            if (value == null) return false;
            if (value is bool b) return b;
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        private static bool IsNumber(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }

        private static bool AreEqual(object a, object b)
        {
            if (a == null || b == null) return a == null && b == null;
            if (IsNumber(a) && IsNumber(b)) return CompareNumbers(a, b) == 0;
            if (a is Enum || b is Enum)
            {
                object other = a is Enum ? b : a;
                if (IsNumber(other)) return Convert.ToInt64(a) == Convert.ToInt64(b);
                return string.Equals(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
            }
            if (a is string || b is string) return a.ToString() == b.ToString();
            return a.Equals(b);
        }

        private static bool Compare(object a, object b, Func<int, bool> test)
        {
            if (a == null || b == null) return false;
            if (IsNumber(a) && IsNumber(b)) return test(CompareNumbers(a, b));
            if (a is string && b is string) return test(string.CompareOrdinal((string)a, (string)b));
            if (a is IComparable comparable) return test(comparable.CompareTo(TypeConversionUtils.ConvertValueIfNecessary(a.GetType(), b)));
            throw new InvalidOperationException(string.Format("Cannot compare {0} with {1}", a.GetType(), b.GetType()));
        }

        private static int CompareNumbers(object a, object b)
        {
            if (a is double || a is float || b is double || b is float)
                return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
