// Stand-in for SQL Server's T-SQL dialect: adapts the library's raw T-SQL to SQLite before it runs.
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Text.RegularExpressions;

namespace Stubs
{
    /// <summary>
    /// Rewrites what SQLite reads differently: ISNULL, the string "+" after LIKE and the
    /// table-valued function fnGetLastSMEVResult. Registered in the host's entityFramework/interceptors.
    /// </summary>
    public class TSqlInterceptor : DbCommandInterceptor
    {
        const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Compiled;
        static readonly Regex IsNull = new Regex(@"\bISNULL(?=\s*\()", Opt);
        static readonly Regex LikeConcat = new Regex(@"(\bLIKE\s+[@:$]?\w+\s*)\+(\s*')", Opt);
        static readonly Regex LastResult = new Regex(@"\bfnGetLastSMEVResult\s*\(\s*([^,()]+?)\s*,\s*([^,()]+?)\s*,\s*([^,()]+?)\s*\)", Opt);

        // Per person, the latest question of the period [b, c] for inspectorate a (null a = all).
        const string LastResultSql = "(SELECT v.* FROM vwLastSMEVResult v WHERE v.Id = (SELECT l.Id FROM vwLastSMEVResult l " +
            "WHERE l.Person_Id = v.Person_Id AND ($1 IS NULL OR l.Inspectorate_Id = $1) AND l.QueryDate BETWEEN $2 AND $3 " +
            "ORDER BY l.QueryDate DESC, l.Id DESC LIMIT 1))";

        /// <summary>The SQLite form of a T-SQL text.</summary>
        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            sql = IsNull.Replace(sql, "IFNULL");
            sql = LikeConcat.Replace(sql, "$1||$2");
            return LastResult.Replace(sql, LastResultSql);
        }

        static void Adapt(DbCommand command) => command.CommandText = Rewrite(command.CommandText);

        public override void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> context) => Adapt(command);

        public override void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> context) => Adapt(command);

        public override void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> context) => Adapt(command);
    }
}
