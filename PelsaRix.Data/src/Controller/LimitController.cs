/*
 * Tracks usage limits in two places: the remote service and the local SQLite table tblLimit. Get
 * fetches the service's limit list. InsertLocal reads the local row through GetLocal and either
 * inserts it or updates it, advancing a daily and a monthly counter per model. GetExceed fetches
 * the "exceed" data, caches the raw JSON in Exceed.Json for GetExceedLocal to read offline, and
 * records the fetch through DateController. DownloadExceedImage overwrites a single Exceed.png
 * each call. Service errors go into Error, exceptions are logged, and the methods return empty or
 * null results instead of throwing.
 */
using Newtonsoft.Json;
using PelsaRix.Data.Entity;
using PelsaRix.Log;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace PelsaRix.Data.Controller
{
    public class LimitController
    {
        #region Error
        public string Error { get; set; }
        #endregion
        #region Username
        public string Username
        {
            get
            {
                // Waits synchronously on the settings task through Result.
                var option = new Option();
                return option.GetSettings()?.Result.Name;
            }
        }
        #endregion

        //Get Limit from Api
        public async Task<List<LimitEntity>> Get()
        {
            var result = new List<LimitEntity>();
            try
            {
                var postdata = new List<KeyValuePair<string, string>>();

             

                // The request carries no form fields.
                var responseString = await API.PostJson("https://www.addin-content.example/plugin/scripts/Plugin/Limit.php", "YOUR_API_KEY", postdata);
                // An empty response returns an empty list and leaves Error unchanged.
                if (string.IsNullOrEmpty(responseString))
                {
                    return result;
                }
                var jsonresult = JsonConvert.DeserializeObject<LimitEntityRoot>(responseString);
                // A non-null message is the service's error text. It is stored in Error and no
                // data is returned.
                if (jsonresult.message != null)
                {
                    Error = jsonresult.message;
                    return result;
                }

                // If Data is null, ToList throws, and the catch below logs it and returns the
                // empty list.
                result = jsonresult.Data.ToList();
            }
            catch (Exception e)
            {
                Log.Log.Error(e, "LimitController.Get()");
            }

            return result;
        }
        //Insert to Database
        public async Task<bool> InsertLocal(string model)
        {
           

            try
            {
                string query = "";
               // GetLocal returns null both when no row exists and when the read throws, and
               // either case takes the INSERT path.
               var limit =await GetLocal(model);
                if (limit == null)
                {
                    query = "INSERT INTO [tblLimit] (TypeModel,DailyCount,DailyDate,MonthlyCount,MonthlyDate) VALUES  (@TypeModel,@DailyCount,@DailyDate,@MonthlyCount,@MonthlyDate);";
                }
                else
                {
                    query = "UPDATE [tblLimit] SET DailyCount=@DailyCount,DailyDate=@DailyDate,MonthlyCount=@MonthlyCount ,MonthlyDate=@MonthlyDate WHERE TypeModel=@TypeModel;";
                }
                SQLiteCommand command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@TypeModel", model);
                if (limit == null)
                {
                    // The first recorded use starts both counters at 1. The daily date is today at
                    // midnight and the monthly date is the first of the current month.
                    command.Parameters.AddWithValue("@DailyCount", 1);
                    command.Parameters.AddWithValue("@MonthlyCount", 1);
                    command.Parameters.AddWithValue("@DailyDate", DateTime.Today);
                    command.Parameters.AddWithValue("@MonthlyDate", new DateTime(DateTime.Now.Year,DateTime.Now.Month,1));
                }
                else
                {
                    // The monthly counter keeps running only inside the same calendar month and
                    // year. Going from stored month 3 to month 4 resets it to 1 and moves
                    // MonthlyDate to the new first of the month.
                    if(limit.MonthlyDate.Month == DateTime.Now.Month && limit.MonthlyDate.Year == DateTime.Now.Year)
                    {
                        command.Parameters.AddWithValue("@MonthlyCount", limit.MonthlyCount+1);
                        command.Parameters.AddWithValue("@MonthlyDate", limit.MonthlyDate);
                    }
                    else
                    {
                        command.Parameters.AddWithValue("@MonthlyCount", 1);
                        command.Parameters.AddWithValue("@MonthlyDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1));
                    }

                    // DailyDate is stored as midnight, so adding one day gives the next midnight.
                    // At 23:59 the count goes up; from midnight on, the comparison fails and the
                    // count resets to 1.
                    if (limit.DailyDate.AddDays(1)>DateTime.Now)
                    {
                        command.Parameters.AddWithValue("@DailyCount", limit.DailyCount + 1);
                        command.Parameters.AddWithValue("@DailyDate", limit.DailyDate);
                    }
                    else
                    {
                        command.Parameters.AddWithValue("@DailyCount", 1);
                        command.Parameters.AddWithValue("@DailyDate", DateTime.Today);
                    }
                }
                // True means the command ran without throwing. Any exception is logged and gives
                // false.
                DB db = new DB();
                await db.ExecuteNonQuery(command);
                return true;
            }
            catch (Exception e)
            {
                Log.Log.Error(e, "Insert");
                return false;
            }
        }
        //Get Limit from Local database
        public async Task<LimitDbEntity> GetLocal(string model)
        {
            // Stays null when no row matches or the query fails, and InsertLocal reads null as "no
            // row yet".
            LimitDbEntity limitEntity =null;
            try
            {
                string query = "SELECT * FROM [tblLimit] where [TypeModel]=@model;";
                SQLiteCommand command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@model", model);
                DataTable tbl = await DB.GetTable(command);
                if (tbl.Rows.Count > 0)
                {
                    limitEntity = new LimitDbEntity();
                    // Only the first matching row is read.
                    var r = tbl.Rows[0];
                    // Columns holding DBNull keep the LimitDbEntity defaults.
                    if (r["TypeModel"] != System.DBNull.Value) limitEntity.TypeModel = Convert.ToString(r["TypeModel"]);
                    if (r["DailyCount"] != System.DBNull.Value) limitEntity.DailyCount = Convert.ToInt32(r["DailyCount"]);
                    if (r["MonthlyCount"] != System.DBNull.Value) limitEntity.MonthlyCount = Convert.ToInt32(r["MonthlyCount"]);
                    if (r["DailyDate"] != System.DBNull.Value) limitEntity.DailyDate = Convert.ToDateTime(r["DailyDate"]);
                    if (r["MonthlyDate"] != System.DBNull.Value) limitEntity.MonthlyDate = Convert.ToDateTime(r["MonthlyDate"]);
                 
                }
               
            }
            catch (Exception e)
            {
                Log.Log.Error(e,"GetLocal");
               
            }
            return limitEntity;
        }

        public async Task<ExceedEntity> GetExceed()
        {

            ExceedEntity result = null;
            try
            {
                var postdata = new List<KeyValuePair<string, string>>();

                // Like Get, this posts no fields, and a non-null message is treated as an error.
                var responseString = await API.PostJson("https://www.addin-content.example/plugin/scripts/Plugin/exceed.php", "YOUR_API_KEY", postdata);

                if (string.IsNullOrEmpty(responseString))
                {
                    return result;
                }
                var jsonresult = JsonConvert.DeserializeObject<ExceedEntity>(responseString);
                if (jsonresult.message != null)
                {
                    Error = jsonresult.message;
                    return result;
                }

                // A failure while caching is logged but does not stop the fetched result from
                // being returned.
                try
                {
                    var jpath = Option.BaseFolder + "Exceed.Json";
                    if (System.IO.File.Exists(jpath))
                        System.IO.File.Delete(jpath);

                    DateController dc = new DateController();
                    // The JSON is written before the "Exceed" save, so the save follows only a
                    // successful write.
                    System.IO.File.WriteAllText(jpath, responseString);
                    await dc.Save("Exceed");
                }
                catch (Exception e)
                {
                    Log.Log.Error(e, "Save Exceed.Json To File()");
                }
               

                result = jsonresult;
            }
            catch (Exception e)
            {
                Log.Log.Error(e, "LimitController.GetExceed()");
            }

            return result;
        }

        /// <summary>
        /// Reads back the Exceed.Json cached by GetExceed. If GetExceed has never succeeded,
        /// ReadAllText throws, and this logs it and returns null.
        /// </summary>
        public ExceedEntity GetExceedLocal()
        {

            ExceedEntity result = null;
            try
            {
                var jpath = Option.BaseFolder + "Exceed.Json";


                var responseString = System.IO.File.ReadAllText(jpath);

                if (string.IsNullOrEmpty(responseString))
                {
                    return result;
                }
                var jsonresult = JsonConvert.DeserializeObject<ExceedEntity>(responseString);
                if (jsonresult.message != null)
                {
                    Error = jsonresult.message;
                    return result;
                }



                result = jsonresult;
            }
            catch (Exception e)
            {
                Log.Log.Error(e, "LimitController.GetExceedLocal()");
            }

            return result;
        }

        public async Task<string> DownloadExceedImage(string url)
        {
            // One fixed file name means each call replaces the previous image.
            var imagePath = Option.BaseFolder + "Exceed.png";



            try
            {
                if (System.IO.File.Exists(imagePath))
                {
                    try
                    {
                        System.IO.File.Delete(imagePath);
                    }
                    catch
                    {
                        // The delete is tried a second time. If both tries fail, the download goes
                        // ahead onto the existing file.
                        try
                        {
                            System.IO.File.Delete(imagePath);
                        }
                        catch
                        {

                        }
                    }

                }
                using (var webClient = new WebClient())
                {

                    // The url is used as given.
                    await webClient.DownloadFileTaskAsync(new Uri(url), imagePath);
                }
                return imagePath;
            }
            catch (Exception e)
            {
                Log.Log.Error(e, "LimitController.DownloadExceedImage()");
                // Removes a partial download so no incomplete image remains.
                if (System.IO.File.Exists(imagePath))
                {
                    try
                    {
                        System.IO.File.Delete(imagePath);
                    }
                    catch
                    {
                    }

                }
            }

            // Failure here is an empty string, not the "Error" that EntityController.DownloadImage
            // returns.
            return "";
        }
    }

}
