/*
 * Runs SQL against a Jet OLE DB database whose file name comes from the PoolSetDatabase app
 * setting. Each public method opens a connection through OpenData, runs its commands inside a
 * transaction on that connection, and closes it through CloseData before returning or rethrowing,
 * so no connection stays open between calls. Write methods commit on success and roll back on any
 * exception. They report true only when the last executed statement affected rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Configuration;
using System.Data.OleDb;

namespace CKPoolSet
{
    /// <summary>
    /// 数据库操作类
    /// 提供与数据库操作相关的数据存取方法
    /// 2011/3/11
    /// </summary>
    public class DatabaseLgc
    {
        /// <summary>
        /// Built once, when the type is first used, by joining the application base directory, a
        /// backslash and the PoolSetDatabase setting; a missing setting leaves nothing after the
        /// backslash.
        /// </summary>
        private static string connectionString = "Provider=Microsoft.Jet.Oledb.4.0;" + "data source=" + AppDomain.CurrentDomain.BaseDirectory
               + "\\"+ ConfigurationManager.AppSettings["PoolSetDatabase"];



        /// <summary>
        /// Static, so assigning it redirects every DatabaseLgc instance, but only for connections
        /// opened after the change.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                return connectionString;
            }
            set
            {
                connectionString = value;
            }
        }
        /// <summary>
        /// 打开连接数据库
        /// </summary>
        private void OpenData()
        {
            // A disposed connection reports Closed, so after CloseData the next call builds and
            // opens a new connection rather than reusing the old object.
            if (this.cn == null || this.cn.State == ConnectionState.Closed)
            {
                this.cn = new OleDbConnection(connectionString);
                this.cn.Open();
            }
        }
        /// <summary>
        /// 关闭连接数据库
        /// </summary>
        private void CloseData()
        {
            // Leaves cn pointing at the disposed object; OpenData relies on its Closed state to
            // replace it.
            if (this.cn != null)
            {
                this.cn.Close();
                this.cn.Dispose();
            }

        }
        /// <summary>
        /// 查询数据库
        /// </summary>
        /// <param name="sql">要执行的Sql语句</param>
        /// <param name="parameters">可变数量的参数值，若没有参数则可以不传。
        ///     格式：
        ///     sql:"select * from table where paraone=@paraone and paratwo=@paratwo"
        ///     parameters:
        ///         sqlWrapper.Parameters.Add("@paraone",1);
        ///         sqlWrapper.Parameters.Add("@paratwo",2);
        /// </param>
        /// <returns>返回查询结果</returns>
        public DataTable GetTable(string sql, params object[] parameters)
        {
            this.OpenData();
            OleDbTransaction transaction = this.cn.BeginTransaction();
            DataTable dt = new DataTable();
            try
            {
                OleDbCommand cmd = new OleDbCommand(sql, cn, transaction);

                // Each element goes to OleDbParameterCollection.Add(object), which expects
                // OleDbParameter instances. OLE DB binds them by position, so their order must
                // match the placeholders in sql whatever names they carry.
                for (int i = 0; i < parameters.Length; i++)
                {
                    cmd.Parameters.Add(parameters[i]);
                }

                OleDbDataAdapter da = new OleDbDataAdapter(cmd);

                da.Fill(dt);
            }
            finally
            {
                // Closing ends the pending transaction, also when a parameter or Fill throws.
                this.CloseData();
            }
            // Binary remoting format makes the table serialise compactly when it is passed across
            // serialisation boundaries.
            dt.RemotingFormat =SerializationFormat.Binary ;
            return dt;
        }
        /// <summary>
        /// 用于修改、增加、删除数据库。
        /// 执行事务。
        /// </summary>
        /// <param name="sql">sql</param>
        /// <returns>成功失败</returns>
        public bool ExecSql(string sql)
        {
            this.OpenData();
            OleDbTransaction transaction = this.cn.BeginTransaction();
            int affectRow = 0;
            try
            {
                OleDbCommand command = new OleDbCommand(sql, this.cn, transaction);
                affectRow = command.ExecuteNonQuery();
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back and closes before rethrowing, so a failed statement leaves no partial
                // change and no open connection.
                transaction.Rollback();
                this.CloseData();
                throw ex;
            }
            this.CloseData();
            // False means the commit succeeded but zero rows were affected; failures surface only
            // as exceptions.
            if (affectRow > 0)
            { return true; }
            else
                return false;

        }
        /// <summary>
        /// 执行事务，多个sql语句
        /// </summary>
        /// <param name="sql">sqls执行语句集</param>
        /// <returns>是否执行成功</returns>
        public bool ExecSqls(List<string> sql)
        {
            this.OpenData();
            OleDbTransaction transaction = this.cn.BeginTransaction();
            int affectRow = 0;
            try
            {
                // All statements share one transaction: if statement 3 of 5 throws, statements 1
                // and 2 are rolled back too.
                for (int i = 0; i < sql.Count; i++)
                {
                    OleDbCommand command = new OleDbCommand(sql[i], this.cn, transaction);
                    // affectRow is overwritten on each pass. For an update hitting 2 rows followed
                    // by a delete hitting 0, the method returns false even though both were
                    // committed.
                    affectRow = command.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                this.CloseData();
                throw ex;
            }
            this.CloseData();
            // An empty list commits an empty transaction and returns false.
            if (affectRow > 0)
            { return true; }
            else
                return false;


        }
        /// <summary>
        /// 执行事务，单个sql语句有参数
        /// </summary>
        public bool ExecSql(string sql, List<OleDbParameter> sqlParameter)
        {
            this.OpenData();
            OleDbTransaction transaction = this.cn.BeginTransaction();
            int affectRow = 0;
            try
            {
                OleDbCommand command = new OleDbCommand(sql, this.cn, transaction);
                // Parameters bind by position in list order, whatever names they carry.
                for (int i = 0; i < sqlParameter.Count; i++)
                {
                    command.Parameters.Add(sqlParameter[i]);
                }
                affectRow = command.ExecuteNonQuery();

                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                this.CloseData();
                throw ex;
            }
            this.CloseData();
            if (affectRow > 0)
            { return true; }
            else
                return false;

        }
        /// <summary>
        /// 执行事务，，多个sql有参数
        /// </summary>
        /// <param name="tranLst">事务实体集合</param>
        /// <returns>是否执行成功</returns>
        public bool ExecSqls(List<TransEntity> tranLst)
        {
            this.OpenData();
            OleDbTransaction transaction = this.cn.BeginTransaction();
            int affectRow = 0;
            try
            {
                foreach (var tran in tranLst)
                {
                    OleDbCommand command = new OleDbCommand(tran.Sql, this.cn, transaction);
                    // Add rejects an OleDbParameter already contained in another command's
                    // collection, so each entity needs its own parameter objects.
                    if (tran.SqlParameters != null)
                    {
                        for (int i = 0; i < tran.SqlParameters.Count; i++)
                        {
                            command.Parameters.Add(tran.SqlParameters[i]);
                        }
                    }
                    affectRow = command.ExecuteNonQuery();
                }
                transaction.Commit();

            }
            catch (Exception ex)
            {
                transaction.Rollback();
                this.CloseData();
                throw ex;
            }
            this.CloseData();
            // As in the list-of-strings overload, only the last entity's row count decides the
            // result.
            if (affectRow > 0)
            { return true; }
            else
                return false;

        }

        /// <summary>
        /// Shared by every method of one instance, so calls on the same DatabaseLgc must not
        /// overlap.
        /// </summary>
        private OleDbConnection cn = null;
    }
}
