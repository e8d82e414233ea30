/*
 * Builds a SELECT over the table named from T, narrows it by equality conditions taken from the
 * properties of a fields object, and maps each row into a new T by column name. Both public
 * methods end in the one private Query, and a null fields object means no WHERE clause. The query
 * runs under a lock on the shared SqlCeOpBase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace XMLStudio.DBService.DAL.Interface.SqlCe
{
    /// <summary>
    /// Reads rows into the entity types of XMLStudio.DBService.DAL.Entities. The table of type T is
    /// its name in snake case (BlockParamLink: block_param_link); each column fills the property
    /// of the same name, and columns without one are skipped.
    /// </summary>
    public class SqlCeQueryOp
    {
        private readonly SqlCeOpBase _db;

        public SqlCeQueryOp(SqlCeOpBase db)
        {
            _db = db;
        }

        public List<T> QueryAllRecords<T>() where T : new()
        {
            return Query<T>(null);
        }

        /// <summary>
        /// The rows whose columns equal every property of fields, e.g. new { block_id = 3 }.
        /// </summary>
        public List<T> QueryByFields<T>(object fields) where T : new()
        {
            return Query<T>(fields);
        }

        /// <summary>
        /// Adds an underscore between a lowercase letter or digit and a capital, and before the
        /// last capital of a run that is followed by a lowercase letter, then lowercases:
        /// ModelNumberUIMainGroup gives model_number_ui_main_group.
        /// </summary>
        private static string TableName(Type type)
        {
            return Regex.Replace(type.Name, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", "_").ToLowerInvariant();
        }

        private List<T> Query<T>(object fields) where T : new()
        {
            var sql = new StringBuilder("SELECT * FROM \"" + TableName(typeof(T)) + "\"");
            var command = new SqlCeCommand(null, _db.Connection);
            if (fields != null)
            {
                var conditions = new List<string>();
                foreach (var field in fields.GetType().GetProperties())
                {
                    // Property names go into the SQL text as quoted column names, while their
                    // values travel as parameters; an object with no properties adds no WHERE and
                    // returns every row.
                    conditions.Add("\"" + field.Name + "\" = @" + field.Name);
                    command.Parameters.AddWithValue("@" + field.Name, field.GetValue(fields, null));
                }
                if (conditions.Count > 0)
                {
                    sql.Append(" WHERE " + string.Join(" AND ", conditions));
                }
            }
            command.CommandText = sql.ToString();

            var records = new List<T>();
            // Load reads on several tasks at once over the one connection.
            lock (_db)
            {
                // Connect must have been called first; after Dispose the connection is null and
                // every query throws here.
                if (_db.Connection == null)
                {
                    throw new InvalidOperationException("No database is connected.");
                }
                if (_db.Connection.State != ConnectionState.Open)
                {
                    _db.Connection.Open();
                }
                using (var reader = command.ExecuteReader())
                {
                    // The column-to-property lookup is done once per result, ignoring case; a
                    // column with no matching public property leaves a null slot that is skipped
                    // for every row.
                    var properties = new PropertyInfo[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        properties[i] = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    }
                    while (reader.Read())
                    {
                        var record = new T();
                        for (int i = 0; i < properties.Length; i++)
                        {
                            // A DBNull column leaves the property at the value T's constructor
                            // gave it.
                            if (properties[i] == null || reader.IsDBNull(i))
                            {
                                continue;
                            }
                            // Convert.ChangeType cannot target Nullable<T>, so an int? property
                            // gets the column value converted to int. A value that cannot be
                            // converted throws and ends the whole query.
                            var type = Nullable.GetUnderlyingType(properties[i].PropertyType) ?? properties[i].PropertyType;
                            properties[i].SetValue(record, Convert.ChangeType(reader.GetValue(i), type, CultureInfo.InvariantCulture), null);
                        }
                        records.Add(record);
                    }
                }
            }
            return records;
        }
    }
}
