using System;
using System.Data.Entity.Validation;
using System.Linq;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>
    /// Текст ошибок проверки сущности
    /// </summary>
    public class EntityErrorHelper
    {
        /// <summary>
        /// Сообщения ошибок проверки, по строке на каждое; ошибка без текста описывается как "Тип.Свойство"
        /// </summary>
        public string GetErrorText(DbEntityValidationResult result, object entity)
        {
            var typeName = (entity ?? result.Entry.Entity).GetType().Name;
            return string.Join(Environment.NewLine, result.ValidationErrors.Select(e =>
                string.IsNullOrWhiteSpace(e.ErrorMessage) ? "Неверное значение " + typeName + "." + e.PropertyName : e.ErrorMessage));
        }
    }
}
