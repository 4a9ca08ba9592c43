/*
 * Reads and writes the add-in's local SQLite file and closes each connection before the call
 * returns. Open creates the tables only when the file did not exist before the call. GetTable
 * loads a query's rows into a DataTable that stays usable after the connection closes.
 * ExecuteNonQuery runs one statement, and ExecuteTransaction runs a batch of parameterized
 * statements as one unit. The string overloads wrap the text in a command with no parameters,
 * while the SQLiteCommand overloads bind the caller's command to the new connection.
 */
using PelsaRix.Data.Entity;
using PelsaRix.Log;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;

namespace PelsaRix.Data
{
    /// <summary>
    /// The local SQLite store at ApplicationSettings.DatabasePath. Each call opens its own
    /// connection, and the schema is created whenever the file is missing (Clear Data Cache
    /// deletes it).
    /// </summary>
    public class DB
    {
        /// <summary>
        /// Each item kind (icons, vectors, templates, themes) has its own table plus a map table,
        /// whose two-column key lets one item sit in many categories but only once in each.
        /// tblLimit's Id is AUTOINCREMENT, so ids of deleted rows are not handed out again.
        /// </summary>
        private const string Schema = @"
CREATE TABLE [tblConfigs] ([Key] VARCHAR(50) PRIMARY KEY, [Value] TEXT);
CREATE TABLE [tblDates] ([Key] VARCHAR(50) PRIMARY KEY, [Date] DATETIME);
CREATE TABLE [tblCategory] ([Id] INTEGER PRIMARY KEY, [Name] TEXT, [CategoryType] VARCHAR(50));
CREATE TABLE [tblIcons] ([Id] INTEGER PRIMARY KEY, [Name] TEXT, [ImageUrl] TEXT, [FileName] TEXT);
CREATE TABLE [tblIconsMap] ([IconId] INTEGER, [CategoryId] INTEGER, PRIMARY KEY ([IconId], [CategoryId]));
CREATE TABLE [tblVectors] ([Id] INTEGER PRIMARY KEY, [Name] TEXT, [ImageUrl] TEXT, [FileName] TEXT);
CREATE TABLE [tblVectorsMap] ([VectorId] INTEGER, [CategoryId] INTEGER, PRIMARY KEY ([VectorId], [CategoryId]));
CREATE TABLE [tblTemplates] ([Id] INTEGER PRIMARY KEY, [Name] TEXT, [ImageUrl] TEXT, [FileName] TEXT);
CREATE TABLE [tblTemplatesMap] ([TemplateId] INTEGER, [CategoryId] INTEGER, PRIMARY KEY ([TemplateId], [CategoryId]));
CREATE TABLE [tblThemes] ([Id] INTEGER PRIMARY KEY, [Name] TEXT, [ImageUrl] TEXT, [FileName] TEXT);
CREATE TABLE [tblThemesMap] ([ThemeId] INTEGER, [CategoryId] INTEGER, PRIMARY KEY ([ThemeId], [CategoryId]));
CREATE TABLE [tblLimit] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [TypeModel] VARCHAR(50) NOT NULL,
    [DailyCount] INTEGER NOT NULL,
    [MonthlyCount] INTEGER NOT NULL,
    [DailyDate] DATE NOT NULL,
    [MonthlyDate] DATE NOT NULL);";

        private static SQLiteConnection Open()
        {
            var path = ApplicationSettings.DatabasePath;
            // The check runs before Open because opening a connection to a missing path creates an
            // empty file, and a later check would always find it. A file that already exists but
            // has no tables is left without them.
            var isNew = !File.Exists(path);
            var connection = new SQLiteConnection("Data Source=" + path);
            connection.Open();
            if (isNew)
            {
                // The script holds several CREATE TABLE statements, and one ExecuteNonQuery runs
                // them all in order. On a file that did not exist, none of the tables can already
                // be there.
                using (var command = new SQLiteCommand(Schema, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            return connection;
        }

        public static Task<DataTable> GetTable(string query)
        {
            return GetTable(new SQLiteCommand(query));
        }

        public static async Task<DataTable> GetTable(SQLiteCommand command)
        {
            using (var connection = Open())
            {
                // The caller's command is bound to this connection, which is disposed when the
                // block ends. A second call with the same command binds it again.
                command.Connection = connection;
                using (var reader = await command.ExecuteReaderAsync())
                {
                    var table = new DataTable();
                    // Load reads every row before the reader and the connection close, so the
                    // returned table needs no open connection. A query with no rows gives an empty
                    // table that still has the query's columns.
                    table.Load(reader);
                    return table;
                }
            }
        }

        /// <summary>
        /// This is an instance method, unlike GetTable, so callers need a DB object. It returns
        /// true whenever the statement ran, and a failure is thrown, not returned as false.
        /// </summary>
        public async Task<bool> ExecuteNonQuery(SQLiteCommand command)
        {
            using (var connection = Open())
            {
                command.Connection = connection;
                await command.ExecuteNonQueryAsync();
                return true;
            }
        }

        public Task<bool> ExecuteNonQuery(string query)
        {
            return ExecuteNonQuery(new SQLiteCommand(query));
        }

        /// <summary>
        /// Runs every statement in one transaction: all of them are stored, or none.
        /// </summary>
        public async Task ExecuteTransaction(List<DbEntity> list)
        {
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var item in list)
                {
                    using (var command = new SQLiteCommand(item.Sql, connection, transaction))
                    {
                        foreach (var parameter in item.Parameters)
                        {
                            // Each parameter's key must match a parameter name used in that item's
                            // Sql.
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                        }
                        await command.ExecuteNonQueryAsync();
                    }
                }
                transaction.Commit();
            }
        }
    }
}
