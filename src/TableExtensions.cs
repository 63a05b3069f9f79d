/*
 * Converts between DataTable rows and objects of a type T by matching column names to property
 * names case-insensitively. ToList delegates to DoRead, which builds a column-to-property map
 * once, creates one T per row and converts each cell with Convert.ChangeType. ToDataTable goes the
 * other way and derives its columns from T's properties. Reading covers only property types listed
 * in StandardTypes, as decided by IsBaseType.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
namespace CKPoolSet
{
    /// <summary>
    /// DataTable操作类，将DataTable转换为List<T>
    /// </summary>
    public static class TableExtensions
    {
        #region DataTable 转换List
        /// <summary>
        /// DataTable 转换成 List
        /// </summary>
        /// <typeparam name="T">任意实体</typeparam>
        /// <param name="dataTable">DataTable</param>
        /// <returns>返回当前实体集合</returns>
        public static List<T> ToList<T>(this DataTable dataTable) where T : class//泛型的where约束
        {
            return DoRead<T>(dataTable);
            
            // where T:class表示类型参数必须是引用类型，这包括任何类、接口、以、或特性类型，所以尽量不要用。
        }
        #endregion

        #region DataTable 操作
        /// <summary>
        /// List 转换成 DataTable
        /// </summary>
        /// <typeparam name="T">任意实体</typeparam>
        /// <param name="enumerable">实体集合</param>
        /// <returns>DataTable实例</returns>
        public static DataTable ToDataTable<T>(this IEnumerable<T> enumerable)
        {
            DataTable dataTable = new DataTable();
            //根据传入的T类型T中的属性类型创造返回table的基本架构
            PropertyDescriptorCollection descriptorCollect = TypeDescriptor.GetProperties(typeof(T));

            #region 构造返回参数
            //用得到的属性集合（T类的属性的集合）为DataTable构造了相同的架构
            foreach (PropertyDescriptor descriptor in descriptorCollect)
            {
                // Column types come straight from the property types, so a Nullable<T> property
                // makes DataColumn throw NotSupportedException.
                dataTable.Columns.Add(descriptor.Name, descriptor.PropertyType);
            }
            #endregion

            #region 补充行实体
            foreach (T entity in enumerable)
            {
                DataRow row = dataTable.NewRow();
                //创建一个DataRow实例,生成一个新的行实例。
                object[] itemArray = row.ItemArray;
                //生成一个填充datarow的数组集合，用于之后以T类的属性为key查找到datarow的value
                int count = 0;
                //定位到第几个属性列的标记
                foreach (PropertyDescriptor descriptor in descriptorCollect)
                {
                    // Indexing by count works because the columns were added in the same
                    // descriptor order, so the nth property lands in the nth column.
                    itemArray[count] = descriptor.GetValue(entity);
                    count += 1;
                }
                // ItemArray hands back a copy of the values, so the filled array reaches the row
                // only when it is assigned back here.
                row.ItemArray = itemArray;
                dataTable.Rows.Add(row);
            }
            #endregion

            #region 给每一个列做一个附加的属性，存储T类中的字段属性名
            foreach (DataColumn column in dataTable.Columns)
            {
                foreach (PropertyDescriptor descriptor in descriptorCollect)
                {
                    //如果column的name（字段名）和当前T类中的属性名（descriptor.Name，相等的情况下，给这列存储T类属性名
                    if (column.ColumnName.ToUpper() == descriptor.Name.ToUpper())
                    {
                        // Every column was created from a descriptor, so each finds its match. The
                        // entry is keyed by T's full name, e.g. column Name of type MyApp.User
                        // gets ExtendedProperties["MyApp.User"] = "Name".
                        column.ExtendedProperties.Add(typeof(T).ToString(), descriptor.Name);
                        break;
                    }
                }
            }
            #endregion
            // Marks all added rows Unchanged so the table carries no pending inserts.
            dataTable.AcceptChanges();
            dataTable.RemotingFormat = SerializationFormat.Binary;
            return dataTable;
        }

        //DataTable 转换成 List核心方法
        private static List<T> DoRead<T>(DataTable dataTable)
        {
            // 定义集合
            Dictionary<string, PropertyInfo> publicProperties = new Dictionary<string, PropertyInfo>();
            // Only public instance properties are returned; a property whose name matches no
            // column, or whose type is not standard, is never set.
            PropertyInfo[] properties = typeof(T).GetProperties();
            //创建一个字典储存表中的列名（字段名）和T类的public属性类型的固体属性数据的，以及对应获取每个属性的值得接口
            foreach (PropertyInfo publicProperty in properties)
            {
                if (!IsBaseType(publicProperty.PropertyType)) continue;
                //判断当前属性是否是标准的属性类型（int，string等）,不是则继续
                foreach (DataColumn column in dataTable.Columns)
                {
                    // Example: property UserName and column username both uppercase to USERNAME,
                    // so the map key becomes USERNAME.
                    if (publicProperty.Name.ToUpper() == column.ColumnName.ToUpper())
                    {
                        //如果列名（字段名）和T的属性名相同
                        publicProperties.Add(column.ColumnName.ToUpper(), publicProperty);
                        //字段名为key，属性名为value
                        break;
                    } 
                }
            }
            //创建一个list集合对应这个DataTable的每一行
            List<T> list = new List<T>();
            for (int rowIndex = 0; rowIndex < dataTable.Rows.Count; rowIndex++)
            //分别枚举DataRow
            {
                #region 改足T对象属性
                // Activator.CreateInstance needs a public parameterless constructor on T;
                // properties with no matching cell keep whatever it sets.
                T t = Activator.CreateInstance<T>();
                //创建一个T实例对象
                for (int columnIndex = 0; columnIndex < dataTable.Columns.Count; columnIndex++)
                //枚举这行DataRow的每一个列
                {
                    //获取这列的列名（字段名），并转换为大写
                    string columnName = dataTable.Columns[columnIndex].ColumnName;
                    if (string.IsNullOrEmpty(columnName)) continue;
                    columnName = columnName.ToUpper();

                    //获取当前行实体的列值
                    DataRow row = dataTable.Rows[rowIndex];
                    //如果建的字典与返回参数中的存在则从字典中寻址
                    if (publicProperties.ContainsKey(columnName))
                    {
                        //如果获取当前实体对象为null
                        if (row[columnIndex] is System.DBNull)
                        {
                            //如果当前列的值是整形，赋值0，其它赋值默认
                            if (dataTable.Columns[columnIndex].DataType == typeof(int)) row[columnIndex] = 0;
                            else
                            {
                                // Null cells are overwritten in the source row itself, so reading
                                // changes the table: an int column gets 0, any other gets
                                // DefaultForType of the property type.
                                row[columnIndex] = DefaultForType(publicProperties[columnName].PropertyType);
                            }
                        }
                        // A cell still holding DBNull after the replacement is skipped, leaving
                        // the property at its constructed value.
                        if (row[columnIndex] == DBNull.Value) continue;
                        if (IsBaseType(publicProperties[columnName].PropertyType))
                        {
                            try
                            {
                                // Convert.ChangeType turns, e.g., a double cell 3.0 into int 3 for
                                // an int property. A cell it cannot convert, such as text into
                                // int, is silently skipped, and the property keeps its value.
                                publicProperties[columnName].SetValue(t, Convert.ChangeType(row[columnIndex], publicProperties[columnName].PropertyType), null);
                            }
                            catch 
                            {
                            }
                        }
                    }
                }
                list.Add(t);
                #endregion
            }
            return list;
        }

        /// <summary>
        /// Filled lazily on the first read of StandardTypes. Entries are lower-case full type
        /// names, so IsBaseType can compare them against type.FullName.ToLower().
        /// </summary>
        private static List<string> _standardTypes = new List<string>();
        private static List<string> StandardTypes
        {
            get
            {
                if (_standardTypes.Count == 0)
                {
                    _standardTypes.Add("system.string");
                    _standardTypes.Add("system.int32");
                    _standardTypes.Add("system.boolean");
                    _standardTypes.Add("system.double");
                    _standardTypes.Add("system.single");
                    _standardTypes.Add("system.datetime");
                    _standardTypes.Add("system.byte[]");
                    _standardTypes.Add("system.byte");
                    _standardTypes.Add("system.decimal");
                    _standardTypes.Add("system.guid");
                    _standardTypes.Add("system.int16");
                    _standardTypes.Add("system.int64");
                    _standardTypes.Add("system.sbyte");
                    _standardTypes.Add("system.decimal");
                    _standardTypes.Add("system.timespan");
                    _standardTypes.Add("system.uint16");
                    _standardTypes.Add("system.uint32");
                    _standardTypes.Add("system.uint64");
                }
                return _standardTypes;
            }
        }

        /// <summary>
        /// Nullable types such as int? have a generic FullName that is not in the list, so DoRead
        /// does not map nullable properties.
        /// </summary>
        public static bool IsBaseType(Type type)
        {
            bool isBase = false;
            if (StandardTypes.Contains(type.FullName.ToLower())) isBase = true;
            return isBase;
        }

        /// <summary>
        /// Walks the type and its base classes, so it returns true for a class derived from X when
        /// given X's full name. A null type gives false.
        /// </summary>
        internal static bool IsEqualType(Type type, string typeFullName)
        {
            bool flag = false;
            while (type != null)
            {
                if (type.FullName == typeFullName)
                {
                    flag = true;
                    break;
                }
                type = type.BaseType;
            }
            return flag;
        }
        /// <summary>
        /// Value types get their zero-initialised default, e.g. 0 for int and false for bool;
        /// string gets "" rather than null.
        /// </summary>
        private static object DefaultForType(Type targetType)
        {
            if (targetType == typeof(string)) return "";
            return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;

        }

        #endregion

        #region 通过实体的类型名生成Id列名
        /// <summary>
        /// 通过实体的类型名生成Id列名
        /// </summary>
        /// <param name="type">实体类型</param>
        /// <returns>返回实体对应的主键名，如UserBaseInfoEntity,返回UserBaseInfoId</returns>
        private static string GetEntityId(Type type)
        {
            // Every occurrence of Entity is removed, so EntityLogEntity yields LogId, and a name
            // without it just gains Id.
            return type.Name.Replace("Entity", "") + "Id";
        }
        #endregion
    }

}
