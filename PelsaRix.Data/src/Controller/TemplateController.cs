/*
 * Syncs the template catalogue from the remote service into SQLite and queries it back. Get posts
 * an optional category filter, deserializes the list and passes it to SaveToDatabse. SaveToDatabse
 * builds, for each template, an upsert plus a full rewrite of its category map rows, and runs them
 * all in one ExecuteTransaction call. GetLocal joins templates to their map rows and regroups the
 * category ids into one comma-separated string, the shape the service sends.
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
    /// These Error and Username members hide the EntityController ones, so an Error set here is not
    /// visible through an EntityController reference.
    /// </summary>
    public class TemplateController : EntityController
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

        //Get Template from Api
        public async Task<List<PluginEntity>> Get(int? categoryId = null)
        {
            var result = new List<PluginEntity>();
            try
            {
                var postdata = new List<KeyValuePair<string, string>>();
                // No categoryId sends an empty form; otherwise the single field is CategoryId.
                if (categoryId != null)
                    postdata = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string,string>("CategoryId",categoryId.ToString())
                    };

                var responseString = await API.PostJson("https://www.addin-content.example/plugin/scripts/Plugin/Template.php", "YOUR_API_KEY", postdata);
                if (string.IsNullOrEmpty(responseString))
                {
                    return result;
                }
                var jsonresult = JsonConvert.DeserializeObject<PluginEntityRoot>(responseString);
                // A service error message goes into this class's Error, and nothing is saved.
                if (jsonresult.message != null)
                {
                    Error = jsonresult.message;
                    return result;
                }

                // result is assigned before saving. If SaveToDatabse throws, the catch logs it and
                // the fetched list is still returned, though it may not be stored locally.
                result = jsonresult.Data.ToList();
                //Save to Database
                await SaveToDatabse(result);
            }
            catch (Exception e)
            {
                Log.Log.Error(e, $"TemplateController.Get({categoryId})");
            }

            return result;
        }
        //Insert to Database
        public async Task SaveToDatabse(List<PluginEntity> entities)
        {
            // All statements are collected first and run in one ExecuteTransaction call. Each
            // template adds an upsert, a delete of its map rows and one map insert per category.
            List<DbEntity> insertList = new List<DbEntity>();
            foreach (var entity in entities)
            {

                DbEntity sqlEntity = new DbEntity();
                sqlEntity.Sql = "INSERT or replace INTO [tblTemplates] (Id,Name, ImageUrl, FileName) VALUES  (@Id,@Name,@ImageUrl,@FileName);";
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@Id", entity.Id));
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@Name", entity.Name));
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@ImageUrl", entity.ImageUrl));
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@FileName", entity.FileName));

                insertList.Add(sqlEntity);


                // Its old map rows go first, so a category dropped on the service is dropped here.
                sqlEntity = new DbEntity();
                sqlEntity.Sql = "DELETE FROM [tblTemplatesMap] WHERE TemplateId=@EntityId;";
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@EntityId", entity.Id));
                insertList.Add(sqlEntity);

                // CategoryId is comma-separated: "3,7" gives two map rows. Parts are not trimmed,
                // an empty string gives one empty category, and a null throws before anything is
                // executed.
                var categories = entity.CategoryId.Split(',');
                foreach (var category in categories)
                {

                    sqlEntity = new DbEntity();
                    sqlEntity.Sql = "INSERT or replace INTO [tblTemplatesMap] (TemplateId ,CategoryId) VALUES  (@EntityId,@CategoryId);";
                    sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@EntityId", entity.Id));
                    sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@CategoryId", category));

                    insertList.Add(sqlEntity);
                }


            }

            DB db = new DB();
            // Nothing reaches the database before this call.
            await db.ExecuteTransaction(insertList);
        }
        //Get Template from Local database
        public async Task<List<PluginEntity>> GetLocal(string search = null, int categoryId = 0)
        {
            var result = new List<PluginEntity>();
            try
            {
                // The INNER JOIN drops templates with no map rows. The category filter runs before
                // GROUP BY, so with categoryId 7 a template mapped to "3,7" comes back with
                // CategoryId "7". The search matches any part of the name, and the newest Id comes
                // first.
                string query = @"
SELECT tblTemplates.Id,tblTemplates.Name,ImageUrl, FileName, GROUP_CONCAT(CategoryId) `CategoryId`
FROM tblTemplates
INNER JOIN tblTemplatesMap ON tblTemplates.Id = TemplateId
where 1=1 
" + (categoryId == 0 ? "" : "AND CategoryId = @CategoryId") + @"
" + (string.IsNullOrEmpty(search) ? "" : "AND tblTemplates.Name LIKE @search") + @"
GROUP BY tblTemplates.Id
ORDER BY tblTemplates.Id DESC;
";

                SQLiteCommand command = new SQLiteCommand(query);
                // Both parameters are always bound, even when their clauses are left out of the
                // query. A categoryId of 0 means no category filter.
                command.Parameters.AddWithValue("@CategoryId", categoryId);
                // A null search gives "%%", but its clause is then absent, so it has no effect.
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
                        // CategoryId is the GROUP_CONCAT result, the same comma-separated form
                        // that SaveToDatabse splits.
                        if (r["CategoryId"] != System.DBNull.Value) entity.CategoryId = Convert.ToString(r["CategoryId"]);
                        result.Add(entity);
                    }
                }

            }
            catch (Exception e)
            {
                // Errors are logged and whatever rows were built before the failure are returned.
                Log.Log.Error(e, "GetLocal");
            }
            return result;
        }

    }

}
