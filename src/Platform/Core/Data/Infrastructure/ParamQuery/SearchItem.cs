namespace IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// Условие фильтра по одному полю
    /// </summary>
    public class SearchItem
    {
        /// <summary>Значение (для типа "list" — значения через запятую)</summary>
        public string Value { get; set; }
        /// <summary>Сравнение для чисел и дат: "eq" (по умолчанию), "lt", "gt"</summary>
        public string Comparison { get; set; }
    }
}
