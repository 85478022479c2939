/*
 * Wraps an Entity Framework DbContext for data access objects: typed sets, raw SQL queries and
 * commands, and saving. Raw SQL uses {n} placeholders. ExecuteQuery and ExecuteCommand rewrite
 * them to @pn and bind the args by position as DbParameters, while BuildQueryString writes the
 * values into the text as SQL literals. Disposing the unit disposes the context it was given.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace IS.GTNExpert.Platform.DAL.Common
{
    /// <summary>
    /// Единица работы над контекстом EF: запросы SQL с подстановками {n}, сохранение изменений
    /// </summary>
    public abstract class UnitOfWorkBase : IDisposable
    {
        /// <summary>
        /// The digits are the zero-based index into args, so {1} means args[1].
        /// </summary>
        private static readonly Regex Placeholder = new Regex(@"\{(\d+)\}");

        public DbContext _context;

        protected UnitOfWorkBase(DbContext context)
        {
            _context = context;
        }

        public DbSet<T> DbSet<T>() where T : class
        {
            return _context.Set<T>();
        }

        /// <summary>Выполняет запрос; {n} становится параметром @pn, null передаётся как DBNull</summary>
        public IEnumerable<T> ExecuteQuery<T>(string sql, params object[] args)
        {
            // ToList runs the query here, so the results do not depend on the context being
            // enumerated later.
            return _context.Database.SqlQuery<T>(Parametrize(sql, args), CreateParameters(args)).ToList();
        }

        public int ExecuteCommand(string sql, params object[] args)
        {
            return _context.Database.ExecuteSqlCommand(Parametrize(sql, args), CreateParameters(args));
        }

        public int SaveChanges()
        {
            return _context.SaveChanges();
        }

        /// <summary>Сохранение без проверки сущностей (валидации)</summary>
        public int SaveChangesWithoutCheck()
        {
            bool validate = _context.Configuration.ValidateOnSaveEnabled;
            // The previous setting is kept so that the finally block restores it even when the
            // save throws.
            _context.Configuration.ValidateOnSaveEnabled = false;
            try
            {
                return _context.SaveChanges();
            }
            finally
            {
                _context.Configuration.ValidateOnSaveEnabled = validate;
            }
        }

        /// <summary>
        /// Готовый текст запроса: {n} заменяется литералом SQL значения (строки в кавычках с удвоением ', даты ISO)
        /// </summary>
        public string BuildQueryString(string fmt, params object[] args)
        {
            // For example, "Id = {0} AND Name = {1}" with 5 and "it's" gives "Id = 5 AND Name =
            // 'it''s'". An index beyond args throws.
            return Placeholder.Replace(fmt, m => ToLiteral(args[int.Parse(m.Groups[1].Value)]));
        }

        public void Dispose()
        {
            _context.Dispose();
        }

        private static string Parametrize(string sql, object[] args)
        {
            // For example, "WHERE Id = {1}" becomes "WHERE Id = @p1", which matches the parameter
            // built from args[1].
            return args == null || args.Length == 0 ? sql : Placeholder.Replace(sql, "@p$1");
        }

        private object[] CreateParameters(object[] args)
        {
            if (args == null)
                return new object[0];
            // The command only creates provider-specific parameter objects. ToArray runs inside
            // the using, so every parameter exists before the command is disposed.
            using (DbCommand command = _context.Database.Connection.CreateCommand())
            {
                return args.Select((a, i) =>
                {
                    DbParameter p = command.CreateParameter();
                    p.ParameterName = "@p" + i;
                    // ADO.NET sends SQL NULL only for DBNull.Value, so a C# null is converted.
                    p.Value = a ?? DBNull.Value;
                    return (object)p;
                }).ToArray();
            }
        }

        private static string ToLiteral(object value)
        {
            switch (value)
            {
                case null:
                    return "NULL";
                case bool b:
                    return b ? "1" : "0";
                // DateTime and Enum are IFormattable, so their cases must come before the
                // IFormattable case. Otherwise a date would come out unquoted and an enum would be
                // written by name.
                case DateTime d:
                    // FFFFFFF leaves out trailing zero fraction digits, so a whole second ends at
                    // ss.
                    return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "'";
                case Enum e:
                    return Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture);
                // Numbers use the invariant culture, so the decimal separator is always a dot. A
                // Guid is excluded here so that it falls through to the quoted default.
                case IFormattable f when !(value is Guid):
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return "'" + value.ToString().Replace("'", "''") + "'";
            }
        }
    }
}
