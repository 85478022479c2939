/*
 * Filters and sorts an in-memory sequence by property names given as strings, resolving each name
 * through reflection. WhereDynamic applies one condition per filled SearchItem and chains them, so
 * all must hold. IsMatch turns the declared type into a comparison. OrderDynamic turns a
 * comma-separated sort string into OrderBy/ThenBy calls. Both go through GetProperty, so an
 * unknown name throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.GTNExpert.Platform.Common
{
    /// <summary>
    /// Фильтр и сортировка списка по именам свойств
    /// </summary>
    public static class DynamicQueryExtensions
    {
        /// <summary>
        /// Оставляет элементы, подходящие под все условия. search: свойство → условие; searchType: свойство →
        /// тип сравнения: "string" (по умолчанию; вхождение без учёта регистра), "numeric", "date" (по дню),
        /// "boolean", "list" (значение равно одному из перечисленных). Пустые значения не фильтруют.
        /// </summary>
        public static IEnumerable<T> WhereDynamic<T>(this IEnumerable<T> list, Dictionary<string, SearchItem> search,
                                                     Dictionary<string, string> searchType)
        {
            if (search == null)
            {
                return list;
            }

            // Entries with a null SearchItem or an empty Value are skipped and do not filter.
            foreach (var item in search.Where(x => x.Value != null && !string.IsNullOrEmpty(x.Value.Value)))
            {
                // Resolved once per condition, ignoring case; an unknown name throws before any
                // element is tested.
                var property = GetProperty<T>(item.Key);
                string type = null;
                // A missing searchType entry leaves type null, which IsMatch treats as a string
                // match.
                searchType?.TryGetValue(item.Key, out type);
                var filter = item.Value;
                // ToList evaluates each condition at once, so every pass narrows the list already
                // filtered by the previous ones.
                list = list.Where(x => IsMatch(property.GetValue(x), filter, type)).ToList();
            }
            return list;
        }

        /// <summary>
        /// Сортирует по строке вида "Свойство [ASC|DESC][, Свойство [ASC|DESC]]"; пустая строка — по defaultSort
        /// </summary>
        public static IEnumerable<T> OrderDynamic<T>(this IEnumerable<T> list, string sort, string defaultSort)
        {
            if (string.IsNullOrWhiteSpace(sort))
            {
                sort = defaultSort;
            }
            if (string.IsNullOrWhiteSpace(sort))
            {
                return list;
            }

            IOrderedEnumerable<T> ordered = null;
            // Example: "Name DESC, Id" gives OrderByDescending(Name) and then ThenBy(Id); a string
            // made only of commas yields no parts, and null is returned.
            foreach (var part in sort.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var words = part.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var property = GetProperty<T>(words[0]);
                // Any second word other than DESC, including ASC or a typo, sorts ascending.
                var desc = words.Length > 1 && words[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                Func<T, object> key = x => property.GetValue(x);
                ordered = ordered == null
                    ? (desc ? list.OrderByDescending(key) : list.OrderBy(key))
                    : (desc ? ordered.ThenByDescending(key) : ordered.ThenBy(key));
            }
            return ordered;
        }

        private static PropertyInfo GetProperty<T>(string name)
        {
            return typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                   ?? throw new ArgumentException("Неизвестное поле: " + name);
        }

        private static bool IsMatch(object value, SearchItem filter, string type)
        {
            // An element whose property is null never matches, whatever the condition.
            if (value == null)
            {
                return false;
            }

            int compare;
            switch ((type ?? "string").ToLowerInvariant())
            {
                case "numeric":
                    // A comma is turned into a dot before parsing, so "12,5" reads as 12.5;
                    // against a value of 10 with Comparison "lt", compare is -1 and the element
                    // matches.
                    compare = Convert.ToDecimal(value).CompareTo(decimal.Parse(filter.Value.Replace(',', '.'), CultureInfo.InvariantCulture));
                    break;
                case "date":
                    // Both sides are cut to the day, so only the date part decides the comparison.
                    compare = ((DateTime)value).Date.CompareTo(DateTime.Parse(filter.Value, CultureInfo.GetCultureInfo("ru-RU")).Date);
                    break;
                case "boolean":
                    // A Value other than "true" or "false" (in any case) makes bool.Parse throw.
                    return (bool)value == bool.Parse(filter.Value);
                case "list":
                    // Value "A, b" matches a property whose text is "B", because each entry is
                    // trimmed and compared ignoring case.
                    return filter.Value.Split(',').Any(x => string.Equals(x.Trim(), value.ToString(), StringComparison.OrdinalIgnoreCase));
                default:
                    // The default string match succeeds on a substring anywhere in the text,
                    // ignoring case.
                    return value.ToString().IndexOf(filter.Value, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            // Reached only for numeric and date; lt and gt compare the property against the
            // filter, and any other value, null included, means equality.
            switch (filter.Comparison)
            {
                case "lt":
                    return compare < 0;
                case "gt":
                    return compare > 0;
                default:
                    return compare == 0;
            }
        }
    }
}
