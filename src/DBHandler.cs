/*
 * Adapts the IDBHandler interface onto a DatabaseLgc instance. Plain SQL execution and
 * parameterised queries are forwarded to it. Every wrapper-based, id-generation, invoke and
 * transaction member throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

using CKExpr;

namespace CKPoolSet
{
    public class DBHandler : IDBHandler
    {
        /// <summary>
        /// Each handler owns its own DatabaseLgc, although that class's connection string is static
        /// and shared.
        /// </summary>
        DatabaseLgc access = new DatabaseLgc();
        #region IDBHandler 成员

        public int Execute(string sql)
        {
            // Maps ExecSql's boolean to 1 when at least one row was affected and to 0 otherwise;
            // database exceptions propagate unchanged.
            return access.ExecSql(sql) ? 1 : 0;
        }

        public int Execute(SqlWrapper sqlWrapper)
        {
            throw new NotSupportedException();
        }

        public DataTable Query(SqlWrapper sqlWrapper)
        {
            throw new NotSupportedException();
        }

        public DataTable Query(string sql, params object[] parameters)
        {
            return access.GetTable(sql, parameters);
        }
        public List<SqlWrapper> UpdateEntities(List<SqlWrapper> sqlWrappers, object tag)
        {
            throw new NotSupportedException();
        }

        public string NewId(string tableName, SqlParams parameters, object tag)
        {
            throw new NotSupportedException();
        }

        public List<string> NewId(string tableName, int count, SqlParams parameters, object tag)
        {
            throw new NotSupportedException();
        }

        public object Invoke(params object[] parameters)
        {
            throw new NotSupportedException();
        }

        public IDbTransaction BeginTransaction()
        {
            throw new NotSupportedException();
        }

        #endregion
    }    
}
