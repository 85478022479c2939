/* Stand-in for SQLite.Interop.dll, the native half of System.Data.SQLite 1.0.111, which its
   package ships for linux-x64 only. The managed provider P/Invokes the standard sqlite3_* API
   (resolved through this library's libsqlite3 dependency) plus these *_interop functions.
   Build: gcc -shared -fPIC -O2 sqlite_interop.c -lsqlite3 -o SQLite.Interop.dll */
#include <string.h>
#include <sqlite3.h>

#define API __attribute__((visibility("default")))

static int u16len(const void *p)
{
    const unsigned short *s = p;
    int n = 0;
    if (!s) return 0;
    while (s[n]) n++;
    return n * 2;
}

#define LEN8(p) ((p) ? (int)strlen((const char *)(p)) : 0)

/* last_rows_affected(): rows changed by the last INSERT/UPDATE/DELETE, read by the EF6 provider. */
static void last_rows_affected(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    sqlite3_result_int(ctx, sqlite3_changes(sqlite3_context_db_handle(ctx)));
}

/* charindex(needle, haystack[, start]): 1-based character position of needle, 0 if absent.
   The EF6 provider writes it for string.Contains and IndexOf. */
static void charindex(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    const char *needle = (const char *)sqlite3_value_text(argv[0]), *hay = (const char *)sqlite3_value_text(argv[1]);
    int start = argc > 2 ? sqlite3_value_int(argv[2]) : 1, pos;
    size_t n;
    if (!needle || !hay) { sqlite3_result_null(ctx); return; }
    n = strlen(needle);
    for (pos = 1; ; pos++)
    {
        if (pos >= start && strncmp(hay, needle, n) == 0) { sqlite3_result_int(ctx, pos); return; }
        if (!*hay) break;
        do hay++; while ((*hay & 0xC0) == 0x80);
    }
    sqlite3_result_int(ctx, 0);
}

static int opened(int rc, sqlite3 **ppdb, int extFuncs)
{
    if (rc == SQLITE_OK && ppdb && *ppdb && extFuncs)
    {
        rc = sqlite3_create_function(*ppdb, "last_rows_affected", 0, SQLITE_UTF8, 0, last_rows_affected, 0, 0);
        if (rc == SQLITE_OK) rc = sqlite3_create_function(*ppdb, "charindex", 2, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, charindex, 0, 0);
        if (rc == SQLITE_OK) rc = sqlite3_create_function(*ppdb, "charindex", 3, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, charindex, 0, 0);
    }
    return rc;
}

API const char *interop_libversion(void) { return "1.0.111.0"; }
API const char *interop_sourceid(void) { return sqlite3_sourceid(); }
API int interop_compileoption_used(const char *name) { return sqlite3_compileoption_used(name); }
API const char *interop_compileoption_get(int n) { return sqlite3_compileoption_get(n); }

API int sqlite3_open_interop(const char *file, const char *vfs, int flags, int extFuncs, sqlite3 **ppdb)
{
    return opened(sqlite3_open_v2(file, ppdb, flags, vfs), ppdb, extFuncs);
}

API int sqlite3_open16_interop(const char *file, const char *vfs, int flags, int extFuncs, sqlite3 **ppdb)
{
    int rc = sqlite3_open_v2(file, ppdb, flags, vfs);
    if (rc == SQLITE_OK && *ppdb)
        rc = sqlite3_exec(*ppdb, "PRAGMA encoding = \"UTF-16\";", 0, 0, 0);
    return opened(rc, ppdb, extFuncs);
}

API int sqlite3_close_interop(sqlite3 *db) { return sqlite3_close_v2(db); }
API int sqlite3_changes_interop(sqlite3 *db) { return sqlite3_changes(db); }
API int sqlite3_finalize_interop(sqlite3_stmt *stmt) { return sqlite3_finalize(stmt); }
API int sqlite3_reset_interop(sqlite3_stmt *stmt) { return sqlite3_reset(stmt); }
API int sqlite3_backup_finish_interop(sqlite3_backup *b) { return sqlite3_backup_finish(b); }
API int sqlite3_blob_close_interop(sqlite3_blob *b) { return sqlite3_blob_close(b); }
API int sqlite3_malloc_size_interop(void *p) { return (int)sqlite3_msize(p); }

API const char *sqlite3_errmsg_interop(sqlite3 *db, int *len)
{
    const char *s = sqlite3_errmsg(db);
    *len = LEN8(s);
    return s;
}

API int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nbytes, sqlite3_stmt **stmt, const char **tail, int *ntail)
{
    int rc = sqlite3_prepare_v2(db, sql, nbytes, stmt, tail);
    *ntail = *tail ? (nbytes >= 0 ? nbytes - (int)(*tail - sql) : (int)strlen(*tail)) : 0;
    return rc;
}

API int sqlite3_create_function_interop(sqlite3 *db, const char *name, int nargs, int enc, void *user,
    void (*func)(sqlite3_context *, int, sqlite3_value **), void (*step)(sqlite3_context *, int, sqlite3_value **),
    void (*final)(sqlite3_context *), int needCollSeq)
{
    return sqlite3_create_function(db, name, nargs, enc, user, func, step, final);
}

#define TEXT8(name, call, len) \
    API const void *name(sqlite3_stmt *stmt, int i, int *plen) { const void *p = call(stmt, i); *plen = len; return p; }
#define TEXT16(name, call) \
    API const void *name(sqlite3_stmt *stmt, int i, int *plen) { const void *p = call(stmt, i); *plen = u16len(p); return p; }

TEXT8(sqlite3_column_text_interop, sqlite3_column_text, sqlite3_column_bytes(stmt, i))
TEXT8(sqlite3_column_name_interop, sqlite3_column_name, LEN8(p))
TEXT8(sqlite3_column_decltype_interop, sqlite3_column_decltype, LEN8(p))
TEXT8(sqlite3_column_database_name_interop, sqlite3_column_database_name, LEN8(p))
TEXT8(sqlite3_column_table_name_interop, sqlite3_column_table_name, LEN8(p))
TEXT8(sqlite3_column_origin_name_interop, sqlite3_column_origin_name, LEN8(p))
TEXT8(sqlite3_bind_parameter_name_interop, sqlite3_bind_parameter_name, LEN8(p))
TEXT8(sqlite3_column_text16_interop, sqlite3_column_text16, sqlite3_column_bytes16(stmt, i))
TEXT16(sqlite3_column_name16_interop, sqlite3_column_name16)
TEXT16(sqlite3_column_decltype16_interop, sqlite3_column_decltype16)
TEXT16(sqlite3_column_database_name16_interop, sqlite3_column_database_name16)
TEXT16(sqlite3_column_table_name16_interop, sqlite3_column_table_name16)
TEXT16(sqlite3_column_origin_name16_interop, sqlite3_column_origin_name16)

API const void *sqlite3_value_text_interop(sqlite3_value *v, int *plen)
{
    const void *p = sqlite3_value_text(v);
    *plen = sqlite3_value_bytes(v);
    return p;
}

API const void *sqlite3_value_text16_interop(sqlite3_value *v, int *plen)
{
    const void *p = sqlite3_value_text16(v);
    *plen = sqlite3_value_bytes16(v);
    return p;
}

API int sqlite3_table_column_metadata_interop(sqlite3 *db, const char *dbName, const char *table, const char *column,
    const char **dataType, const char **collSeq, int *notNull, int *primaryKey, int *autoInc, int *dtLen, int *csLen)
{
    int rc;
    *dataType = *collSeq = 0;
    rc = sqlite3_table_column_metadata(db, dbName, table, column, dataType, collSeq, notNull, primaryKey, autoInc);
    *dtLen = LEN8(*dataType);
    *csLen = LEN8(*collSeq);
    return rc;
}
