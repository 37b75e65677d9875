// Stand-in for DevExtreme.AspNet.Data's DataSourceLoader, which NuGet does not serve: applies a
// DevExtreme grid's load options (filter, sort, skip/take, total count) to a collection by building
// LINQ expressions, so the same code runs over lists and over database queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;

namespace DevExtreme.AspNet.Data
{
    /// <summary>What the grid reads back: the page of data and, when asked for, the filtered total.</summary>
    public class LoadResult
    {
        /// <summary>
        /// The stub's result carries only data and totalCount, while the library's LoadResult also
        /// has groupCount and summary members for grouped and summarized loads.
        /// </summary>
        [JsonProperty("data")]
        public IEnumerable Data { get; set; }

        /// <summary>-1 when the total was not asked for (and then not sent).</summary>
        [JsonProperty("totalCount")]
        public int TotalCount { get; set; } = -1;

        public bool ShouldSerializeTotalCount() => TotalCount != -1;
    }

    public static class DataSourceLoader
    {
        /// <summary>Filters, counts, sorts and pages the source, in that order.</summary>
        public static LoadResult Load<T>(IEnumerable<T> source, DataSourceLoadOptionsBase options)
        {
            IQueryable<T> query = source.AsQueryable();
            var result = new LoadResult();
            if (options == null)
            {
                result.Data = query.ToList();
                return result;
            }

            // The stub applies only filter, total count, sort and paging. The library's Load also
            // groups, computes summaries and selects members, none of which the stub's options can
            // express.
            if (options.Filter != null && options.Filter.Count > 0)
                query = query.Where(FilterCompiler.Compile<T>(options.Filter));

            if (options.RequireTotalCount)
                result.TotalCount = query.Count();

            if (options.Sort != null)
            {
                bool first = true;
                foreach (SortingInfo sort in options.Sort.Where(s => !string.IsNullOrEmpty(s.Selector)))
                {
                    query = OrderBy(query, sort, first);
                    first = false;
                }
            }

            if (options.Skip > 0)
                query = query.Skip(options.Skip);
            if (options.Take > 0)
                query = query.Take(options.Take);

            result.Data = query.ToList();
            return result;
        }

        private static IQueryable<T> OrderBy<T>(IQueryable<T> query, SortingInfo sort, bool first)
        {
            ParameterExpression item = Expression.Parameter(typeof(T), "x");
            Expression key = FilterCompiler.Member(item, sort.Selector);
            string method = (first ? "OrderBy" : "ThenBy") + (sort.Desc ? "Descending" : "");
            MethodCallExpression call = Expression.Call(typeof(Queryable), method, new[] { typeof(T), key.Type },
                query.Expression, Expression.Quote(Expression.Lambda(key, item)));
            return query.Provider.CreateQuery<T>(call);
        }
    }

    /// <summary>Turns a filter in DevExtreme's array form into a predicate expression.</summary>
    internal static class FilterCompiler
    {
        private static readonly MethodInfo ToLower = typeof(string).GetMethod(nameof(string.ToLower), Type.EmptyTypes);
        private static readonly MethodInfo Compare = typeof(string).GetMethod(nameof(string.Compare), new[] { typeof(string), typeof(string) });

        public static Expression<Func<T, bool>> Compile<T>(IList filter)
        {
            ParameterExpression item = Expression.Parameter(typeof(T), "x");
            return Expression.Lambda<Func<T, bool>>(Node(item, filter), item);
        }

        /// <summary>The member at a dotted path ("Person.Name") of the item.</summary>
        public static Expression Member(Expression item, string selector)
        {
            Expression current = item;
            foreach (string name in selector.Split('.'))
                current = Expression.PropertyOrField(current, name);
            return current;
        }

        private static Expression Node(ParameterExpression item, IList node)
        {
            if (node.Count == 2 && node[0] as string == "!")
                return Expression.Not(Node(item, AsList(node[1])));
            if (node.Count > 0 && node[0] is IList)
                return Group(item, node);
            return Criterion(item, node);
        }

        private static IList AsList(object value)
        {
            return value as IList ?? throw new FormatException("A filter was expected: " + value);
        }

        /// <summary>[f1, "and", f2, ...] or [f1, "or", f2, ...]; filters side by side are joined by "and".</summary>
        private static Expression Group(ParameterExpression item, IList node)
        {
            string joiner = null;
            var operands = new List<Expression>();
            foreach (object part in node)
            {
                if (part is string word)
                {
                    word = word.ToLowerInvariant();
                    if (word != "and" && word != "or")
                        throw new FormatException("Filters are joined by \"and\" or \"or\", not: " + word);
                    if (joiner != null && joiner != word)
                        throw new FormatException("\"and\" and \"or\" on one level need nesting.");
                    joiner = word;
                }
                else
                {
                    operands.Add(Node(item, AsList(part)));
                }
            }
            return operands.Aggregate((left, right) => joiner == "or" ? Expression.OrElse(left, right) : Expression.AndAlso(left, right));
        }

        /// <summary>["field", "op", value] or ["field", value] (equals).</summary>
        private static Expression Criterion(ParameterExpression item, IList node)
        {
            if (node.Count != 2 && node.Count != 3)
                throw new FormatException("A filter criterion is [field, operation, value] or [field, value].");
            Expression member = Member(item, (string)node[0]);
            string operation = node.Count == 3 ? ((string)node[1]).ToLowerInvariant() : "=";
            object value = node[node.Count - 1];

            switch (operation)
            {
                case "startswith":
                case "endswith":
                case "contains":
                case "notcontains":
                    return TextMatch(AsText(member), operation, Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty);
            }

            if (member.Type == typeof(string))
                return TextCompare(member, operation, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));

            Type valueType = Nullable.GetUnderlyingType(member.Type) ?? member.Type;
            bool canBeNull = !member.Type.IsValueType || valueType != member.Type;
            if (value == null && !canBeNull)
            {
                // A value that can't be null is never equal to null.
                if (operation == "=" || operation == "<>")
                    return Expression.Constant(operation == "<>");
                throw new FormatException($"'{node[0]}' can't be compared with null by {operation}.");
            }

            Expression constant = Expression.Constant(value == null ? null : ConvertValue(value, valueType), member.Type);
            if (valueType.IsEnum && operation != "=" && operation != "<>")
            {
                // Enums are ordered by their numbers.
                Type number = Enum.GetUnderlyingType(valueType);
                Type target = canBeNull ? typeof(Nullable<>).MakeGenericType(number) : number;
                member = Expression.Convert(member, target);
                constant = Expression.Convert(constant, target);
            }

            switch (operation)
            {
                case "=": return Expression.Equal(member, constant);
                case "<>": return Expression.NotEqual(member, constant);
                case ">": return Expression.GreaterThan(member, constant);
                case ">=": return Expression.GreaterThanOrEqual(member, constant);
                case "<": return Expression.LessThan(member, constant);
                case "<=": return Expression.LessThanOrEqual(member, constant);
                default: throw new FormatException("Unknown filter operation: " + operation);
            }
        }

        /// <summary>Text comparisons ignore case, as the grid's do; null sorts before any text.</summary>
        private static Expression TextCompare(Expression member, string operation, string value)
        {
            Expression lowered = Expression.Condition(
                Expression.Equal(member, Expression.Constant(null, typeof(string))),
                Expression.Constant(null, typeof(string)),
                Expression.Call(member, ToLower));
            Expression constant = Expression.Constant(value?.ToLower(), typeof(string));
            switch (operation)
            {
                case "=": return Expression.Equal(lowered, constant);
                case "<>": return Expression.NotEqual(lowered, constant);
            }
            Expression compared = Expression.Call(Compare, lowered, constant);
            Expression zero = Expression.Constant(0);
            switch (operation)
            {
                case ">": return Expression.GreaterThan(compared, zero);
                case ">=": return Expression.GreaterThanOrEqual(compared, zero);
                case "<": return Expression.LessThan(compared, zero);
                case "<=": return Expression.LessThanOrEqual(compared, zero);
                default: throw new FormatException("Unknown filter operation: " + operation);
            }
        }

        private static Expression TextMatch(Expression text, string operation, string value)
        {
            string method = operation == "notcontains" ? "contains" : operation;
            MethodInfo match = typeof(string).GetMethods()
                .First(m => m.Name.Equals(method, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string));
            Expression isNull = Expression.Equal(text, Expression.Constant(null, typeof(string)));
            Expression matches = Expression.Call(Expression.Call(text, ToLower), match, Expression.Constant(value.ToLower()));
            return operation == "notcontains"
                ? Expression.OrElse(isNull, Expression.Not(matches))
                : Expression.AndAlso(Expression.Not(isNull), matches);
        }

        /// <summary>A member searched as text: strings as they are, other values by their text.</summary>
        private static Expression AsText(Expression member)
        {
            return member.Type == typeof(string) ? member : Expression.Call(member, member.Type.GetMethod(nameof(ToString), Type.EmptyTypes));
        }

        /// <summary>A value from the request (text, number or flag) as the member's type.</summary>
        private static object ConvertValue(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, value);
            if (type == typeof(DateTime))
                return value is string date ? DateTime.Parse(date, CultureInfo.InvariantCulture) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            if (type == typeof(DateTimeOffset))
                return DateTimeOffset.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            if (type == typeof(Guid))
                return Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
