/*
 * Tests DatabaseLgc and DBHandler against real database files, one new file per test. The
 * constructor points the static DatabaseLgc.ConnectionString at a new file and creates the Pools
 * table there; Dispose deletes the file. The Insert, InsertEntity and Names helpers fill the table
 * and read it back. The tests check what ExecSql and ExecSqls return, how parameters bind, and
 * that a failing batch leaves no partial changes behind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;

using Xunit;

namespace CKPoolSet.Tests
{
    /// <summary>
    /// DatabaseLgc and DBHandler, each test on a new database file. ConnectionString is static, so
    /// every database test stays in this class, which xunit never runs in parallel with itself.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// Both placeholders are bare '?', so Values binds id and name in the order they are
        /// passed.
        /// </summary>
        private const string InsertSql = "INSERT INTO Pools (Id, Name) VALUES (?, ?)";

        /// <summary>
        /// xunit makes a new instance for each test, so each test gets its own file under a new
        /// Guid name.
        /// </summary>
        private string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mdb");
        private DatabaseLgc database = new DatabaseLgc();

        public DatabaseTests()
        {
            // This is set in the constructor because the connection string is static and must
            // point at this test's file before any statement runs.
            DatabaseLgc.ConnectionString = "Provider=Microsoft.Jet.Oledb.4.0;data source=" + this.file;
            this.database.ExecSql("CREATE TABLE Pools (Id INTEGER PRIMARY KEY, Name TEXT, Note TEXT)");
        }

        public void Dispose()
        {
            // File.Delete does nothing when the file is missing, so a test that never wrote
            // anything still cleans up.
            File.Delete(this.file);
        }

        private static List<OleDbParameter> Values(params object[] values)
        {
            List<OleDbParameter> parameters = new List<OleDbParameter>();
            foreach (object value in values)
            {
                // The name is never used for binding, because parameters bind by position.
                parameters.Add(new OleDbParameter("?", value));
            }
            return parameters;
        }

        private void Insert(int id, string name)
        {
            this.database.ExecSql(InsertSql, Values(id, name));
        }

        private TransEntity InsertEntity(int id, string name)
        {
            TransEntity entity = new TransEntity();
            entity.Sql = InsertSql;
            entity.SqlParameters.AddRange(Values(id, name));
            return entity;
        }

        /// <summary>
        /// The names in the table, in Id order, joined with commas.
        /// </summary>
        private string Names()
        {
            List<string> names = new List<string>();
            foreach (DataRow row in this.database.GetTable("SELECT Name FROM Pools ORDER BY Id").Rows)
            {
                // A NULL Name would fail this cast, so the tests always insert a name.
                names.Add((string)row["Name"]);
            }
            return string.Join(",", names);
        }

        [Fact]
        public void ExecSql_TellsWhetherARowWasAffected_AndRecoversFromAFailure()
        {
            this.Insert(1, "North");

            Assert.True(this.database.ExecSql("UPDATE Pools SET Note = Name"));
            // The first update set Note on the only row, so no row matches here and false is
            // expected.
            Assert.False(this.database.ExecSql("UPDATE Pools SET Note = Name WHERE Note IS NULL"));
            Assert.ThrowsAny<Exception>(() => this.database.ExecSql("INSERT INTO Missing SELECT * FROM Pools"));
            // This passes only if the failed insert left the database usable.
            Assert.True(this.database.ExecSql("DELETE FROM Pools"));
            Assert.Equal("", this.Names());
        }

        [Fact]
        public void ExecSql_WithParameters_BindsThemByPositionWhateverTheirNames()
        {
            List<OleDbParameter> parameters = new List<OleDbParameter>();
            parameters.Add(new OleDbParameter("@Id", 1));
            parameters.Add(new OleDbParameter("@Name", "North"));

            // The placeholders become ?1 for @Name and ?2 for the final ?, and the quoted '...' is
            // skipped. So @Id's value 1 goes to Id, and @Name's value North goes to Name.
            Assert.True(this.database.ExecSql("INSERT INTO Pools (Id, Note, Name) VALUES (@Name, 'who? @Id', ?)", parameters));

            DataRow row = this.database.GetTable("SELECT Id, Name, Note FROM Pools").Rows[0];
            // SQLite returns INTEGER columns as long, hence 1L rather than 1.
            Assert.Equal(1L, row["Id"]);
            Assert.Equal("North", row["Name"]);
            Assert.Equal("who? @Id", row["Note"]);
        }

        [Fact]
        public void ExecSqls_RunsAllStatementsInOneTransaction()
        {
            this.Insert(1, "North");
            List<string> failing = new List<string>();
            failing.Add("DELETE FROM Pools");
            failing.Add("INSERT INTO Missing SELECT * FROM Pools");

            Assert.ThrowsAny<Exception>(() => this.database.ExecSqls(failing));
            // The DELETE ran before the failing insert, so North still being there shows that the
            // whole batch was rolled back.
            Assert.Equal("North", this.Names());

            List<string> statements = new List<string>();
            // || is string concatenation here, so North becomes NorthNorth.
            statements.Add("UPDATE Pools SET Name = Name || Name");
            statements.Add("UPDATE Pools SET Note = Name");
            Assert.True(this.database.ExecSqls(statements));
            Assert.Equal("NorthNorth", this.Names());
        }

        [Fact]
        public void ExecSqls_WithEntities_BindsEachEntitysParameters_InOneTransaction()
        {
            List<TransEntity> entities = new List<TransEntity>();
            entities.Add(this.InsertEntity(1, "North"));
            entities.Add(this.InsertEntity(2, "South"));
            Assert.True(this.database.ExecSqls(entities));

            List<TransEntity> failing = new List<TransEntity>();
            failing.Add(this.InsertEntity(3, "East"));
            // Id 1 already exists, so this insert breaks the primary key and East must be rolled
            // back with it.
            failing.Add(this.InsertEntity(1, "Again"));
            Assert.ThrowsAny<Exception>(() => this.database.ExecSqls(failing));

            Assert.Equal("North,South", this.Names());
        }

        [Fact]
        public void GetTable_ReturnsTheMatchingRows_TakesOnlyOleDbParameters_AndRecoversFromAFailure()
        {
            this.Insert(1, "North");
            this.Insert(2, "South");
            this.Insert(3, "East");

            DataTable table = this.database.GetTable("SELECT Id, Name FROM Pools WHERE Id > ? AND Name <> ?",
                new OleDbParameter("@Id", 1), new OleDbParameter("@Name", "South"));

            Assert.Single(table.Rows);
            Assert.Equal("East", table.Rows[0]["Name"]);
            // A bare value is passed instead of an OleDbParameter, so InvalidCastException is
            // expected.
            Assert.Throws<InvalidCastException>(() => this.database.GetTable("SELECT Name FROM Pools WHERE Id = ?", 1));
            Assert.ThrowsAny<Exception>(() => this.database.GetTable("SELECT Name FROM Missing"));
            Assert.Equal("North,South,East", this.Names());
        }

        [Fact]
        public void DBHandler_ExecutesAndQueriesThroughDatabaseLgc()
        {
            DBHandler handler = new DBHandler();
            this.Insert(1, "North");
            this.Insert(2, "South");

            DataTable table = handler.Query("SELECT Name FROM Pools WHERE Id = ?", new OleDbParameter("@Id", 2));
            Assert.Equal("South", table.Rows[0]["Name"]);
            // Two rows are deleted but 1 is expected, so Execute reports whether any row was
            // affected, not how many.
            Assert.Equal(1, handler.Execute("DELETE FROM Pools"));
            Assert.Equal(0, handler.Execute("DELETE FROM Pools"));
        }
    }
}
