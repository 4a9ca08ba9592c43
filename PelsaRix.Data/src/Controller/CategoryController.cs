/*
 * Manages category data from two sources. GetCategoires reads a name list from Categories.json,
 * refreshed from S3 through AmazonFactory at most once a day. Get fetches category records from
 * the web API and passes them to SaveToDatabse, which writes each one to tblCategory through
 * InsertLocal. GetLocal reads those rows back, optionally filtered by type. API messages go to
 * Error, while exceptions in Get, GetLocal and InsertLocal are logged and swallowed.
 */
using PelsaRix.Data.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PelsaRix.Data.Controller
{
    public class CategoryController
    {
        private string FileName { get { return "Categories.json"; } }

        /// <summary>
        /// Downloads Categories.json when it is absent or its last write is more than 24 hours old.
        /// Returns the names sorted ordinally by OrderBy.
        /// </summary>
        public async Task<List<string>> GetCategoires()
        {
            var path = Path.Combine(Option.TempFolder, FileName);
            FileInfo fileinfo = null;
            if (File.Exists(path)) fileinfo = new FileInfo(path);
            // Example: a file last written at 09:00 yesterday is stale from 09:00 today, so the
            // first call after that downloads again. LastWriteTime and DateTime.Now are both local
            // times.
            if(fileinfo == null || fileinfo.LastWriteTime.AddHours(24) < DateTime.Now)
            {
                AmazonFactory factory = new AmazonFactory();
                // If the download fails the cached file is read; with none, ReadAllText throws and
                // nothing here catches it.
                path = await factory.GetFileFromAmazon(FileName,null,null) ?? path;
            }
            var json = System.IO.File.ReadAllText(path);

            var jsonresult = Newtonsoft.Json.JsonConvert.DeserializeObject<Entity.Category>(json);

            // OrderBy with no comparer sorts by the current culture's string comparison; a null
            // Categories array throws here to the caller.
            return jsonresult.Categories.OrderBy(c => c).ToList();
        }



        public string Error { get; set; }
        public async Task<List<CategoryEntity>> Get()
        {
            var result = new List<CategoryEntity>();
            try
            {
                var post = await API.PostJson("https://www.service.example/plugin/scripts/Plugin/Category.php", "YOUR_API_KEY", new List<KeyValuePair<string, string>>());

                // An empty reply returns the empty list and leaves Error untouched.
                if (string.IsNullOrEmpty(post))
                {
                    return result;
                }

                var jsonresult = Newtonsoft.Json.JsonConvert.DeserializeObject<CategoryEntityRoot>(post);

                // A non-null message is read as a failure, so nothing is saved and the empty list
                // is returned.
                if (jsonresult.message != null)
                {
                    Error = jsonresult.message;
                }
                else
                {
                    // A null Data array throws in ToList; the exception is logged and the returned
                    // list stays empty.
                    result = jsonresult.Data.ToList();
                    // The list is returned even when some inserts fail, because InsertLocal logs
                    // its errors and returns false rather than throwing.
                    await SaveToDatabse(result);
                }

            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "CategoryController.Get()");
            }
            return result;
        }
        /// <summary>
        /// Inserts run one after another and their results are ignored; the task completes once
        /// every item has been tried.
        /// </summary>
        public async Task SaveToDatabse(List<CategoryEntity> list)
        {
            foreach (var item in list)
            {
                await InsertLocal(item);
            }
        }

        public async Task<List<CategoryEntity>> GetLocal(string categoryType = null)
        {
            List<CategoryEntity> result = new List<CategoryEntity>();
            try
            {
                string query = @"
SELECT Id, Name, CategoryType
FROM tblCategory
where CategoryType=@CategoryType or @CategoryType is null
ORDER BY Name;";
                var command = new SQLiteCommand(query);
                // With no type, @CategoryType is bound to null, so the "is null" branch in the query
                // returns every row.
                command.Parameters.AddWithValue("@CategoryType", string.IsNullOrEmpty(categoryType) ? (object)DBNull.Value : categoryType);
                var tbl = await DB.GetTable(command);
                if (tbl.Rows.Count > 0)
                {
                    foreach (DataRow r in tbl.Rows)
                    {
                        CategoryEntity entity = new CategoryEntity();
                        // Null columns leave the entity's defaults; the CategoryType column fills
                        // ModelType.
                        if (r["Id"] != DBNull.Value) entity.Id = Convert.ToInt32(r["Id"]);
                        if (r["Name"] != DBNull.Value) entity.Name = Convert.ToString(r["Name"]);
                        if (r["CategoryType"] != DBNull.Value) entity.ModelType = Convert.ToString(r["CategoryType"]);

                        result.Add(entity);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "GetLocal");
            }


            return result;
        }
        public async Task<bool> InsertLocal(CategoryEntity entity)
        {
            try
            {
                // SQLite's insert or replace deletes any row that conflicts on a unique or primary
                // key column before inserting, so running Get again updates such rows instead of
                // failing.
                string query = @"INSERT or replace INTO [tblCategory] (Id, Name, CategoryType) VALUES  (@Id,@Name,@CategoryType);";
                var command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Id", entity.Id);
                command.Parameters.AddWithValue("@Name", entity.Name);
                command.Parameters.AddWithValue("@CategoryType", entity.ModelType);

                var db = new DB();
                return await db.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "Insert");
            }
            return false;
        }
    }
}
