// Stand-in for System.Data.OleDb with the Jet 4.0 provider, which exists on Windows only. It hands
// the work to SQLite through Microsoft.Data.Sqlite: the connection string's data source names the
// database file, in SQLite's format, which SQLite creates when it is missing, and the SQL goes to
// SQLite as it is written. Only the members that CKPoolSet calls are here.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal SqliteConnection inner;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            // Jet reads '\' as a directory separator, as DatabaseLgc's own connection string does.
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
            sqlite.DataSource = ((string)builder["data source"]).Replace('\\', Path.DirectorySeparatorChar);
            this.inner = new SqliteConnection(sqlite.ToString());
        }

        public ConnectionState State
        {
            get
            {
                return this.inner.State;
            }
        }

        public void Open()
        {
            this.inner.Open();
        }

        public void Close()
        {
            this.inner.Close();
        }

        public void Dispose()
        {
            this.inner.Dispose();
        }

        public OleDbTransaction BeginTransaction()
        {
            // Deferred, as Jet's: a transaction that only reads locks no other connection out.
            return new OleDbTransaction(this.inner.BeginTransaction(true));
        }
    }

    public class OleDbTransaction
    {
        internal SqliteTransaction inner;

        internal OleDbTransaction(SqliteTransaction inner)
        {
            this.inner = inner;
        }

        public void Commit()
        {
            this.inner.Commit();
        }

        public void Rollback()
        {
            this.inner.Rollback();
        }
    }

    public class OleDbParameter
    {
        internal object value;

        public OleDbParameter(string name, object value)
        {
            this.value = value;
        }
    }

    public class OleDbParameterCollection : List<OleDbParameter>
    {
        public void Add(object value)
        {
            // Only an OleDbParameter is taken: any other value throws InvalidCastException.
            base.Add((OleDbParameter)value);
        }
    }

    public class OleDbCommand
    {
        private string commandText;
        private OleDbConnection connection;
        private OleDbTransaction transaction;
        private OleDbParameterCollection parameters = new OleDbParameterCollection();

        public OleDbCommand(string cmdText, OleDbConnection connection, OleDbTransaction transaction)
        {
            this.commandText = cmdText;
            this.connection = connection;
            this.transaction = transaction;
        }

        public OleDbParameterCollection Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = this.ToSqlite())
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The same statement as a SQLite command in the pending transaction. Parameters bind by
        /// position, as OleDb binds them: each ? or @name outside a '...' literal becomes ?1, ?2, …
        /// in turn, and the parameters are added under those names in the order they were added.
        /// </summary>
        internal SqliteCommand ToSqlite()
        {
            StringBuilder sql = new StringBuilder();
            bool quoted = false;
            int count = 0;
            for (int i = 0; i < this.commandText.Length; i++)
            {
                char c = this.commandText[i];
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                if (quoted || (c != '?' && c != '@'))
                {
                    sql.Append(c);
                    continue;
                }
                while (c == '@' && i + 1 < this.commandText.Length
                    && (char.IsLetterOrDigit(this.commandText[i + 1]) || this.commandText[i + 1] == '_'))
                {
                    i++;
                }
                count++;
                sql.Append('?').Append(count);
            }
            SqliteCommand command = this.connection.inner.CreateCommand();
            command.CommandText = sql.ToString();
            command.Transaction = this.transaction.inner;
            for (int i = 0; i < this.parameters.Count; i++)
            {
                command.Parameters.AddWithValue("?" + (i + 1), this.parameters[i].value);
            }
            return command;
        }
    }

    public class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.SelectCommand = selectCommand.ToSqlite();
        }
    }
}
