// Stand-in for the third-party SQLinq library (not served by any registry here).
// It holds only what GARNOLIA calls: SQLinq<T>.Where with ==, &&, || and string.Contains,
// ToSQL giving a SQLinqResult, and SQLinqColumnAttribute that names a property's column.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SQLinq
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SQLinqColumnAttribute : Attribute
    {
        public SQLinqColumnAttribute(string column)
        {
            Column = column;
        }

        public string Column { get; set; }
    }

    public class SQLinqResult
    {
        public string Table { get; set; }
        public string[] Select { get; set; }
        public string Where { get; set; }
        public string[] OrderBy { get; set; }
        public IDictionary<string, object> Parameters { get; set; }
    }

    public class SQLinq<T>
    {
        private readonly List<Expression<Func<T, bool>>> _Where = new List<Expression<Func<T, bool>>>();

        /// <summary>Adds a condition; several calls are joined with AND.</summary>
        public SQLinq<T> Where(Expression<Func<T, bool>> expression)
        {
            _Where.Add(expression);
            return this;
        }

        public SQLinqResult ToSQL(int existingParameterCount = 0, string parameterNamePrefix = "sqlinq_")
        {
            var parameters = new Dictionary<string, object>();
            var parts = _Where.Select(x => Translate(x.Body, parameters, existingParameterCount, parameterNamePrefix)).ToList();
            // In this stub, Select is always "*" and OrderBy is always empty, because the stub has
            // no Select or OrderBy methods, unlike the real SQLinq<T>, which offers both.
            return new SQLinqResult
            {
                Table = typeof(T).Name,
                Select = new[] { "*" },
                Where = parts.Count == 1 ? parts[0] : string.Join(" AND ", parts.Select(x => "(" + x + ")")),
                OrderBy = new string[0],
                Parameters = parameters
            };
        }

        private static string Translate(Expression expression, Dictionary<string, object> parameters, int start, string prefix)
        {
            var binary = expression as BinaryExpression;
            if (binary != null && (binary.NodeType == ExpressionType.AndAlso || binary.NodeType == ExpressionType.OrElse))
            {
                string join = binary.NodeType == ExpressionType.AndAlso ? "AND" : "OR";
                return string.Format("({0} {1} {2})", Translate(binary.Left, parameters, start, prefix), join,
                    Translate(binary.Right, parameters, start, prefix));
            }
            if (binary != null && binary.NodeType == ExpressionType.Equal)
            {
                string column = GetColumn(binary.Left);
                return column + " = " + AddParameter(parameters, Evaluate(binary.Right), start, prefix);
            }
            var call = expression as MethodCallExpression;
            if (call != null && call.Method.Name == "Contains" && call.Object != null && call.Object.Type == typeof(string))
            {
                object value = Evaluate(call.Arguments[0]);
                return GetColumn(call.Object) + " LIKE " + AddParameter(parameters, "%" + value + "%", start, prefix);
            }
            // Operators such as != or < and methods other than string.Contains throw here, while
            // the real library translates them into SQL.
            throw new NotSupportedException(string.Format("Expression '{0}' is not supported.", expression));
        }

        private static string AddParameter(Dictionary<string, object> parameters, object value, int start, string prefix)
        {
            string name = string.Format("@{0}{1}", prefix, start + parameters.Count + 1);
            parameters.Add(name, value);
            return name;
        }

        private static string GetColumn(Expression expression)
        {
            var unary = expression as UnaryExpression;
            if (unary != null)
            {
                expression = unary.Operand;
            }
            var member = (MemberExpression)expression;
            var attribute = member.Member.GetCustomAttributes(typeof(SQLinqColumnAttribute), true)
                .Cast<SQLinqColumnAttribute>().FirstOrDefault();
            return string.Format("[{0}]", attribute != null ? attribute.Column : member.Member.Name);
        }

        private static object Evaluate(Expression expression)
        {
            return Expression.Lambda(expression).Compile().DynamicInvoke();
        }
    }
}

namespace SQLinq.Dialect
{
    /// <summary>The callers import this namespace; SQL Server is the only dialect written.</summary>
    public class SqlServerDialect
    {
    }
}
