/*
 * Mirrors the template sync for themes, using tblThemes and tblThemesMap and the Theme endpoint.
 * Get fetches from the service, with an optional category filter, and passes the list to
 * SaveToDatabse. That method upserts each theme and rebuilds its category map rows in one batch
 * sent through ExecuteTransaction. GetLocal filters locally by category and by name and rebuilds
 * each theme's comma-separated category list with GROUP_CONCAT.
 */
using Newtonsoft.Json;
using PelsaRix.Data.Entity;
using PelsaRix.Log;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace PelsaRix.Data.Controller
{
    /// <summary>
    /// Error and Username here hide the EntityController members of the same names, so each class
    /// keeps its own Error value.
    /// </summary>
    public class ThemeController : EntityController
    {
        #region Error
        public string Error { get; set; }
        #endregion
        #region Username
        public string Username
        {
            get
            {
                var option = new Option();
                return option.GetSettings()?.Result.Name;
            }
        }
        #endregion

        //Get Theme from Api
        public async Task<List<PluginEntity>> Get(int? categoryId = null)
        {
            var result = new List<PluginEntity>();
            try
            {
                var postdata = new List<KeyValuePair<string, string>>();
                // The form is empty unless a category is given, in which case it holds only
                // CategoryId.
                if (categoryId != null)
                    postdata = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string,string>("CategoryId",categoryId.ToString())
                    };

                var responseString = await API.PostJson("https://www.addin-content.example/plugin/scripts/Plugin/Theme.php", "YOUR_API_KEY", postdata);
                if (string.IsNullOrEmpty(responseString))
                {
                    return result;
                }
                var jsonresult = JsonConvert.DeserializeObject<PluginEntityRoot>(responseString);
                // The service's error text is stored in this Error, and nothing is returned or
                // saved.
                if (jsonresult.message != null)
                {
                    Error = jsonresult.message;
                    return result;
                }

                // Because result is set before the save, a save failure is logged and the fetched
                // themes are still returned.
                result = jsonresult.Data.ToList();
                //Save to Database
                await SaveToDatabse(result);
            }
            catch (Exception e)
            {
                Log.Log.Error(e, $"ThemeController.Get({categoryId})");
            }

            return result;
        }
        //Insert to Database
        public async Task SaveToDatabse(List<PluginEntity> entities)
        {
            // Builds one batch for all themes: an upsert of the theme row, a delete of its ThemeId
            // map rows, then one map insert per category.
            List<DbEntity> insertList = new List<DbEntity>();
            foreach (var entity in entities)
            {

                DbEntity sqlEntity = new DbEntity();
                sqlEntity.Sql = "INSERT or replace INTO [tblThemes] (Id,Name, ImageUrl, FileName) VALUES  (@Id,@Name,@ImageUrl,@FileName);";
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@Id", entity.Id));
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@Name", entity.Name));
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@ImageUrl", entity.ImageUrl));
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@FileName", entity.FileName));

                insertList.Add(sqlEntity);


                // Its old map rows go first, so a category dropped on the service is dropped here.
                sqlEntity = new DbEntity();
                sqlEntity.Sql = "DELETE FROM [tblThemesMap] WHERE ThemeId=@EntityId;";
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@EntityId", entity.Id));
                insertList.Add(sqlEntity);

                // The comma-separated CategoryId is split without trimming, so "2,5" gives rows
                // "2" and "5". A null value throws here, before any SQL runs.
                var categories = entity.CategoryId.Split(',');
                foreach (var category in categories)
                {

                    sqlEntity = new DbEntity();
                    sqlEntity.Sql = "INSERT or replace INTO [tblThemesMap] (ThemeId ,CategoryId) VALUES  (@EntityId,@CategoryId);";
                    sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@EntityId", entity.Id));
                    sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@CategoryId", category));

                    insertList.Add(sqlEntity);
                }


            }

            DB db = new DB();
            // The whole batch is sent in this one call.
            await db.ExecuteTransaction(insertList);
        }
        //Get Theme from Local database
        public async Task<List<PluginEntity>> GetLocal(string search = null, int categoryId = 0)
        {
            var result = new List<PluginEntity>();
            try
            {
                // Themes with no map rows drop out of the INNER JOIN. Filtering by category before
                // grouping leaves only the matched id in CategoryId: a theme mapped to "2,5",
                // queried with 5, returns "5". Results are ordered by descending Id.
                string query = @"
SELECT tblThemes.Id,tblThemes.Name,ImageUrl, FileName, GROUP_CONCAT(CategoryId) `CategoryId`
FROM tblThemes
INNER JOIN tblThemesMap ON tblThemes.Id = ThemeId
where 1=1 
" + (categoryId == 0 ? "" : "AND CategoryId = @CategoryId") + @"
" + (string.IsNullOrEmpty(search) ? "" : "AND tblThemes.Name LIKE @search") + @"
GROUP BY tblThemes.Id
ORDER BY tblThemes.Id DESC;
";

                SQLiteCommand command = new SQLiteCommand(query);
                // Both parameters are bound whatever the query uses. A categoryId of 0 omits the
                // category clause.
                command.Parameters.AddWithValue("@CategoryId", categoryId);
                // With no search text the pattern is "%%", and the LIKE clause is not in the
                // query.
                command.Parameters.AddWithValue("@search", "%" + search + "%");
                DataTable tbl = await DB.GetTable(command);
                if (tbl.Rows.Count > 0)
                {
                    result = new List<PluginEntity>();
                    foreach (DataRow r in tbl.Rows)
                    {
                        var entity = new PluginEntity();
                        if (r["Id"] != System.DBNull.Value) entity.Id = Convert.ToInt32(r["Id"]);
                        if (r["Name"] != System.DBNull.Value) entity.Name = Convert.ToString(r["Name"]);
                        if (r["ImageUrl"] != System.DBNull.Value) entity.ImageUrl = Convert.ToString(r["ImageUrl"]);
                        if (r["FileName"] != System.DBNull.Value) entity.FileName = Convert.ToString(r["FileName"]);
                        // This gives back the comma-joined category string that SaveToDatabse
                        // splits on saving.
                        if (r["CategoryId"] != System.DBNull.Value) entity.CategoryId = Convert.ToString(r["CategoryId"]);
                        result.Add(entity);
                    }
                }

            }
            catch (Exception e)
            {
                // The exception is logged, and the list collected so far, possibly empty, is
                // returned.
                Log.Log.Error(e, "GetLocal");
            }
            return result;
        }
    }

}
