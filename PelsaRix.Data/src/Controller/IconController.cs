/*
 * Fetches the icon catalogue from a remote service as JSON, optionally for one category, mirrors
 * it into the local SQLite tables tblIcons and tblIconsMap, and reads it back from there for
 * search and category browsing. Get posts the filter, deserialises the reply into PluginEntityRoot
 * and, when data came back, hands the list to SaveToDatabse. SaveToDatabse queues an upsert per
 * icon, a delete of its map rows and one map insert per category, then runs them in one
 * ExecuteTransaction call. GetLocal reads only the local tables, so it sees whatever the latest
 * successful Get stored. Get and GetLocal log failures and return a list rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using PelsaRix.Data.Entity;
using PelsaRix.Log;

namespace PelsaRix.Data.Controller
{
    public class IconController : EntityController
    {
        /// <summary>
        /// Holds the service's message from the last Get that received one; nothing in this class
        /// resets it, so it can outlive a later successful call.
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Blocks on GetSettings and returns the Name value stored in tblConfigs.
        /// </summary>
        public string Username
        {
            get
            {
                return new Option().GetSettings()?.Result.Name;
            }
        }


        /// <summary>
        /// With categoryId null the post body is empty and no category is sent; with 5 a single
        /// pair CategoryId=5 is posted.
        /// </summary>
        public async Task<List<PluginEntity>> Get(int? categoryId = null)
        {
            var result = new List<PluginEntity>();
            try
            {
                var postdata = new List<KeyValuePair<string, string>>();
                if (categoryId.HasValue)
                {
                    postdata = new List<KeyValuePair<string, string>>
                    {
                            new KeyValuePair<string, string>("CategoryId", categoryId.ToString())
                    };
                }
                var json = await API.PostJson("https://www.assetportal.example/plugin/scripts/Plugin/Icon.php  ", "API_KEY_PLACEHOLDER", postdata);
                // An empty reply returns the empty list and leaves the local tables untouched.
                if (string.IsNullOrEmpty(json))
                    return result;

                var jsonresult = Newtonsoft.Json.JsonConvert.DeserializeObject<PluginEntityRoot>(json);
                // A non-null message is treated as a refusal: it is kept in Error and nothing is
                // stored.
                if (jsonresult.message != null)
                {
                    Error = jsonresult.message;
                    return result;
                }
                result = (jsonresult.Data).ToList();

                // If saving throws, the catch logs it and the fetched list is still returned,
                // because result was already assigned.
                await SaveToDatabse(result);
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, $"IconController.Get({categoryId})");

            }
            return result;
        }


        /// <summary>
        /// Builds every statement first and runs them all through one ExecuteTransaction call;
        /// INSERT OR REPLACE overwrites a row that clashes on the table's unique key instead of
        /// failing.
        /// </summary>
        public async Task SaveToDatabse(List<PluginEntity> entities)
        {
            var insertList = new List<DbEntity>();
            foreach (var entity in entities)
            {
                var sqlEntity = new DbEntity();
                sqlEntity.Sql = "INSERT or replace INTO [tblIcons] (Id,Name, ImageUrl, FileName) VALUES  (@Id,@Name,@ImageUrl,@FileName);";
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@Id", entity.Id));
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@Name", entity.Name));
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@ImageUrl", entity.ImageUrl));
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@FileName", entity.FileName));
                insertList.Add(sqlEntity);


                // Its old map rows go first, so a category dropped on the service is dropped here.
                sqlEntity = new DbEntity();
                sqlEntity.Sql = "DELETE FROM [tblIconsMap] WHERE IconId=@EntityId;";
                sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@EntityId", entity.Id));
                insertList.Add(sqlEntity);

                // CategoryId is a comma-separated list, so "3,7" yields map rows (Id,3) and
                // (Id,7); pieces are passed as strings without trimming.
                foreach (var categoryId in entity.CategoryId.Split(','))
                {
                    sqlEntity = new DbEntity();
                    sqlEntity.Sql = "INSERT or replace INTO [tblIconsMap] (IconId ,CategoryId) VALUES  (@EntityId,@CategoryId);";
                    sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@EntityId", entity.Id));
                    sqlEntity.Parameters.Add(new KeyValuePair<string, object>("@CategoryId", categoryId));
                    insertList.Add(sqlEntity);
                }
            }

            var db = new DB();
            // Exceptions here are not caught in this method; when called from Get they land in
            // Get's catch.
            await db.ExecuteTransaction(insertList);

        }

        /// <summary>
        /// categoryId 0 means no category filter and a null or empty search means no name filter;
        /// both parameters are always added, but only those the built SQL names are used.
        /// </summary>
        public async Task<List<PluginEntity>> GetLocal(string search = null, int categoryId = 0)
        {
            var result = new List<PluginEntity>();
            try
            {
                // "where 1=1" lets each optional filter start with AND. The inner join drops icons
                // with no map rows. With a category filter GROUP_CONCAT sees only matching map
                // rows, so an icon in categories 3 and 7 filtered by 3 comes back with CategoryId
                // "3". The search is wrapped in % so it matches anywhere in the name.
                var query = "\r\n" +
                            "SELECT tblIcons.Id,tblIcons.Name,ImageUrl, FileName, GROUP_CONCAT(CategoryId) `CategoryId`\r\n" +
                            "FROM tblIcons\r\n" +
                            "INNER JOIN tblIconsMap ON tblIcons.Id = IconId\r\n" +
                            "where 1=1 \r\n" +
                            (categoryId == 0 ? "" : "AND CategoryId = @CategoryId") + "\r\n"+
                            (string.IsNullOrEmpty(search) ? "" : "AND tblIcons.Name LIKE @search") + "\r\n" +
                            "GROUP BY tblIcons.Id\r\n" +
                            "ORDER BY tblIcons.Name;\r\n";


                var command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@CategoryId", categoryId);
                command.Parameters.AddWithValue("@search", "%" + search + "%");
                var tbl = await DB.GetTable(command);
                if (tbl.Rows.Count > 0)
                {

                    foreach (DataRow r in tbl.Rows)
                    {
                        var entity = new PluginEntity();
                        // Each column is copied only when it is not NULL; otherwise the entity
                        // keeps its default.
                        if (r["Id"] != DBNull.Value) entity.Id = Convert.ToInt32(r["Id"]);
                        if (r["Name"] != DBNull.Value) entity.Name = Convert.ToString(r["Name"]);
                        if (r["ImageUrl"] != DBNull.Value) entity.ImageUrl = Convert.ToString(r["ImageUrl"]);
                        if (r["FileName"] != DBNull.Value) entity.FileName = Convert.ToString(r["FileName"]);
                        if (r["CategoryId"] != DBNull.Value) entity.CategoryId = Convert.ToString(r["CategoryId"]);
                        result.Add(entity);
                    }
                }

            }
            catch (Exception ex)
            {
                // An error part way through the rows returns the entities already added.
                Log.Log.Error(ex, "GetLocal");
            }
            return result;

        }

    }
}
