/*
 * Tests the DataTable extension methods. ToList maps rows to objects by column name without regard
 * to case. When a cell holds DBNull and the property is not nullable, ToList puts the property's
 * default in the object and in the row. ToDataTable turns a list into a table with one column per
 * property.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Xunit;

namespace CKPoolSet.Tests
{
    public class TableExtensionsTests
    {
        public class Pool
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public long Capacity { get; set; }
            /// <summary>
            /// Depth is nullable, so the DBNull row leaves both the property and its cell
            /// unchanged.
            /// </summary>
            public int? Depth { get; set; }
        }

        [Fact]
        public void ToList_MatchesColumnsIgnoringCase_AndWritesDBNullDefaultsBack()
        {
            DataTable table = new DataTable();
            // ID and name differ in case from the properties Id and Name, so these columns test
            // the case-insensitive match.
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("Capacity", typeof(long));
            table.Columns.Add("Depth", typeof(int));
            table.Rows.Add(1, "North", 50L, 3);
            table.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);

            List<Pool> pools = table.ToList<Pool>();

            Assert.Equal(1, pools[0].Id);
            Assert.Equal("North", pools[0].Name);
            Assert.Equal(50L, pools[0].Capacity);
            Assert.Null(pools[0].Depth);
            Assert.Equal(0, pools[1].Id);
            Assert.Equal("", pools[1].Name);
            Assert.Equal(0L, pools[1].Capacity);
            // The defaults are written back into the row itself: 0, an empty string and 0L. Depth
            // stays DBNull.
            Assert.Equal(0, table.Rows[1]["ID"]);
            Assert.Equal("", table.Rows[1]["name"]);
            Assert.Equal(0L, table.Rows[1]["Capacity"]);
            Assert.Equal(DBNull.Value, table.Rows[1]["Depth"]);
        }

        public class Item
        {
            public string Name { get; set; }
            public int Capacity { get; set; }
        }

        [Fact]
        public void ToDataTable_MakesAColumnAPropertyAndARowAnItem()
        {
            List<Item> items = new List<Item>();
            items.Add(new Item { Name = "North", Capacity = 50 });
            items.Add(new Item { Name = "South", Capacity = 120 });

            DataTable table = items.ToDataTable();

            Assert.Equal("Name", table.Columns[0].ColumnName);
            Assert.Equal(typeof(int), table.Columns[1].DataType);
            // Each column records its property's name under the item type's full name.
            Assert.Equal("Capacity", table.Columns[1].ExtendedProperties[typeof(Item).ToString()]);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("South", table.Rows[1]["Name"]);
            Assert.Equal(120, table.Rows[1]["Capacity"]);
            // The test expects the added rows to be Unchanged, not Added.
            Assert.Equal(DataRowState.Unchanged, table.Rows[1].RowState);
        }
    }
}
