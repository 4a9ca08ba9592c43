/*
 * Records and reads, in tblDates, when each kind of content was last refreshed. Save stamps a key
 * with the database's current time, and GetDate reads one key back. GetDates loads all rows into a
 * DateEntity through the seven fixed keys below. Read failures are logged and return null.
 */
using PelsaRix.Data.Entity;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace PelsaRix.Data.Controller
{
    public class DateController
    {
        /// <summary>
        /// GetDates matches these case-sensitively against stored Key values, so a date appears in
        /// DateEntity only if Save was called with the same spelling.
        /// </summary>
        private static string KeyCategory { get { return "Category"; } }
        private static string KeyIcon { get { return "Icon"; } }
        private static string KeyTheme { get { return "Theme"; } }
        private static string KeyTemplate { get { return "Template"; } }
        private static string KeySmart { get { return "Smart"; } }
        private static string KeyVector { get { return "Vector"; } }
        private static string KeyExceed { get { return "Exceed"; } }

        public async Task<DateEntity> GetDates()
        {
            try
            {
                var tbl = await DB.GetTable("SELECT * FROM tblDates");

                // An empty table returns null rather than an entity full of defaults.
                if (tbl.Rows.Count > 0)
                {
                    DateEntity entity = new DateEntity();

                    // ToDictionary throws on a repeated Key, and Field<DateTime> throws on a null
                    // Date; either case ends in the catch and returns null.
                    var list = tbl.AsEnumerable().ToDictionary(c => c.Field<string>("Key"), c => c.Field<DateTime>("Date"));

                    if(list.ContainsKey(KeyCategory))
                    {
                        entity.CategoryDate = list[KeyCategory];
                    }
                    // Keys absent from the table leave their properties at DateTime.MinValue.
                    if (list.ContainsKey(KeyIcon)) entity.IconDate = list[KeyIcon];
                    if (list.ContainsKey(KeyTheme)) entity.ThemeDate = list[KeyTheme];
                    if (list.ContainsKey(KeyTemplate)) entity.TemplateDate = list[KeyTemplate];
                    if (list.ContainsKey(KeySmart)) entity.SmartDate = list[KeySmart];
                    if (list.ContainsKey(KeyVector)) entity.VectorDate = list[KeyVector];
                    if (list.ContainsKey(KeyExceed)) entity.ExceedDate = list[KeyExceed];
                    return entity;
                }
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "DateController: GetDates Err Token(DataRow)");
            }
            return null;
        }

        public async Task<bool> Save(string model)
        {
            bool result = true;
            try
            {
                // SQLite's CURRENT_TIMESTAMP is UTC, not local time.
                string query = "insert or replace into tblDates ([Key],[Date]) values(@Key,CURRENT_TIMESTAMP);";
                var command = new System.Data.SQLite.SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", model);

                result = await new DB().ExecuteNonQuery(command);
                return result;
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "DateController: insert or replace into tblDates");
            }
            return false;
        }

        public async Task<DateTime?> GetDate(string model)
        {
            try
            {
                var command = new System.Data.SQLite.SQLiteCommand("SELECT * FROM tblDates where key=@Key;");
                command.Parameters.AddWithValue("@Key", model);
                var tbl = await DB.GetTable(command);

                if (tbl.Rows.Count > 0)
                {
                    var row = tbl.Rows[0];
                    // Only the first matching row is read. A Date value that is not a DateTime
                    // fails the cast, so the method returns null from the catch.
                    return (DateTime)row["Date"];
                }
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "DateController: GetDates Err Token(DataRow)");
            }
            return null;
        }
    }
}
