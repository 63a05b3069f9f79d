/*
 * Holds one SQL statement and its positional OLE DB parameters for a multi-statement transaction
 * run by DatabaseLgc.ExecSqls.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace CKPoolSet
{
    /// <summary>
    /// 事务实体
    /// </summary>
    [Serializable]
    public class TransEntity
    {
        //执行语句
        public string Sql { get; set; }
        //执行语句的参数
        public List<OleDbParameter> SqlParameters
        {
            get
            {
                return this._sqlParameters;
            }
        }
        /// <summary>
        /// Created per instance and read-only, so callers fill this list rather than replace it.
        /// </summary>
        private List<OleDbParameter> _sqlParameters = new List<OleDbParameter>();
    }

}
