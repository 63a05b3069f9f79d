using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

using CKPoolSet;

namespace Example
{
    /// <summary>
    /// One row of the example's table, as ToList maps it.
    /// </summary>
    public class Pool
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Capacity { get; set; }
    }

    class Program
    {
        static void Main(string[] args)
        {
            // Named by the PoolSetDatabase setting in App.config, under the app's base directory.
            Console.WriteLine(DatabaseLgc.ConnectionString);
            DatabaseLgc database = new DatabaseLgc();

            // DROP TABLE IF EXISTS is SQLite's, which the OleDb stand-in hands the SQL to.
            List<string> schema = new List<string>();
            schema.Add("DROP TABLE IF EXISTS Pools");
            schema.Add("CREATE TABLE Pools (Id INTEGER, Name TEXT, Capacity INTEGER)");
            database.ExecSqls(schema);

            string[] names = { "North", "South", "East" };
            int[] capacities = { 50, 120, 80 };
            List<TransEntity> inserts = new List<TransEntity>();
            for (int i = 0; i < names.Length; i++)
            {
                TransEntity insert = new TransEntity();
                insert.Sql = "INSERT INTO Pools (Id, Name, Capacity) VALUES (?, ?, ?)";
                insert.SqlParameters.Add(new OleDbParameter("@Id", i + 1));
                insert.SqlParameters.Add(new OleDbParameter("@Name", names[i]));
                insert.SqlParameters.Add(new OleDbParameter("@Capacity", capacities[i]));
                inserts.Add(insert);
            }
            database.ExecSqls(inserts);

            DataTable table = new DBHandler().Query("SELECT Id, Name, Capacity FROM Pools WHERE Capacity > ? ORDER BY Id",
                new OleDbParameter("@Capacity", 60));
            foreach (Pool pool in table.ToList<Pool>())
            {
                Console.WriteLine(pool.Id + " " + pool.Name + " " + pool.Capacity);
            }
        }
    }
}
