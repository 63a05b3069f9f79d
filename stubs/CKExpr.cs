// Stand-in for the CKExpr library of the larger program, which is not to be had here: the
// interface that DBHandler implements and the two types its signatures name, nothing more.
using System.Collections.Generic;
using System.Data;

namespace CKExpr
{
    /// <summary>
    /// The data-access contract that the larger program calls its handlers through.
    /// </summary>
    public interface IDBHandler
    {
        int Execute(string sql);

        int Execute(SqlWrapper sqlWrapper);

        DataTable Query(SqlWrapper sqlWrapper);

        DataTable Query(string sql, params object[] parameters);

        List<SqlWrapper> UpdateEntities(List<SqlWrapper> sqlWrappers, object tag);

        string NewId(string tableName, SqlParams parameters, object tag);

        List<string> NewId(string tableName, int count, SqlParams parameters, object tag);

        object Invoke(params object[] parameters);

        IDbTransaction BeginTransaction();
    }

    /// <summary>
    /// Empty: no code calls a member of it.
    /// </summary>
    public class SqlWrapper
    {
    }

    /// <summary>
    /// Empty: no code calls a member of it.
    /// </summary>
    public class SqlParams
    {
    }
}
