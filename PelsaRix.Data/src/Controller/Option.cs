/*
 * Keeps the signed-in user's settings as Key/Value rows in the SQLite table tblConfigs, builds
 * application folders under the roaming AppData directory, and decides whether subscription
 * download limits are exceeded. GetSettings turns the rows into a TblUser, Save writes each field
 * back with its own upsert, and UpdateSubscriptionDate, SaveLastDate and Clear touch one key or
 * the whole table. Dates are stored as text in "yyyy-MMM-dd" with en-US month abbreviations and
 * read back with the same format. GetLimit caches the subscription's limit in a static field until
 * SetLimit replaces it, and IsExceed compares that limit with local usage counts, leaving the
 * reason in the static ExceedType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using PelsaRix.Data.Entity;
using PelsaRix.Log;

namespace PelsaRix.Data.Controller
{
    public class Option
    {
        /// <summary>
        /// Shared by every instance; once GetLimit fills it, it is reused until SetLimit assigns
        /// again, and SetLimit(null) makes the next GetLimit reload.
        /// </summary>
        private static LimitEntity _limit;



        // User Key distinguisher
        private static string KeyUserId { get { return "UserId"; } }
        /// <summary>
        /// These strings are the Key column values in tblConfigs; renaming one leaves rows stored
        /// under the old name, which GetSettings then ignores.
        /// </summary>
        private static string KeyName { get { return "Name"; } }
        private static string KeyFirstName { get { return "FirstName"; } }
        private static string KeyLastName { get { return "LastName"; } }
        private static string KeyEmail { get { return "Email"; } }
        private static string KeyLoginName { get { return "LoginName"; } }
        private static string KeyPassword { get { return "Password"; } }
        private static string KeySubscriptionId { get { return "SubscriptionId"; } }
        private static string KeySubscriptionDate { get { return "SubscriptionDate"; } }
        private static string KeyLastUpdateDate { get { return "LastUpdateDate"; } }

        // The password is stored encrypted for the current user (DPAPI), never as plain text.
        private static string Protect(string password)
        {
            // Null stays null, so a missing password is saved as a null Value rather than as
            // encrypted empty text.
            if (password == null) return null;
            // No extra entropy is used and the scope is CurrentUser, so only the same Windows
            // account can decrypt it; Base64 makes the bytes fit the text Value column.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
        }

        // A value stored before encryption, or for another user, reads back as no password.
        private static string Unprotect(string stored)
        {
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                // This also covers a null stored value and text that is not valid Base64.
                return null;
            }
        }

        /// <summary>
        /// Returns null when tblConfigs has no rows or on any error; otherwise only keys that are
        /// present and parse are filled, and the rest keep the TblUser defaults.
        /// </summary>
        public async Task<TblUser> GetSettings()
        {

            try
            {
                var tbl = await DB.GetTable("SELECT * FROM tblConfigs");
                if (tbl.Rows.Count > 0)
                {
                    var entity = new TblUser();

                    // A duplicate or null Key makes ToDictionary throw, which ends in the catch
                    // and a null result.
                    var list = tbl.AsEnumerable().ToDictionary(c => c.Field<string>("Key"),
                                                               c => c.Field<string>("Value"));
                    if (list.ContainsKey(KeyUserId))
                    {
                        int t;
                        // A non-numeric UserId leaves Id at its default instead of failing the
                        // whole read.
                        if (int.TryParse(list[KeyUserId], out t))
                            entity.Id = t;
                    }
                    if (list.ContainsKey(KeyName))
                        entity.Name = list[KeyName];
                    if (list.ContainsKey(KeyFirstName))
                        entity.FirstName = list[KeyFirstName];
                    if (list.ContainsKey(KeyLastName))
                        entity.LastName = list[KeyLastName];
                    if (list.ContainsKey(KeyEmail))
                        entity.Email = list[KeyEmail];
                    if (list.ContainsKey(KeyLoginName))
                        entity.LoginName = list[KeyLoginName];
                    if (list.ContainsKey(KeyPassword))
                        entity.Password = Unprotect(list[KeyPassword]);
                    if (list.ContainsKey(KeySubscriptionId))
                    {
                        int t;
                        if (int.TryParse(list[KeySubscriptionId], out t))
                            entity.SubscriptionId = t;
                    }

                    if (list.ContainsKey(KeySubscriptionDate))
                    {
                        DateTime t;
                        // The text must match Save's format exactly, with the month as a
                        // three-letter en-US abbreviation; any other form is skipped and the
                        // property keeps its default.
                        if (DateTime.TryParseExact(list[KeySubscriptionDate], "yyyy-MMM-dd", new CultureInfo("en-US"), System.Globalization.DateTimeStyles.None, out t))
                            entity.SubscriptionDate = t;
                    }

                    if (list.ContainsKey(KeyLastUpdateDate))
                    {
                        DateTime t;
                        if (DateTime.TryParseExact(list[KeyLastUpdateDate], "yyyy-MMM-dd", new CultureInfo("en-US"), System.Globalization.DateTimeStyles.None, out t))
                            entity.LastUpdateDate = t;
                    }

                    return entity;

                }

            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "SQLite Configs: GetSettings Err Token(DataRow)");
            }
            return null;
        }


        /// <summary>
        /// Every key is written by its own command and DB instance, not in one transaction, so a
        /// failure part way leaves earlier keys already updated. The &amp;= chain makes the result
        /// false if any write reports false while still running the later writes; an exception
        /// jumps to the catch and returns false.
        /// </summary>
        public async Task<bool> Save(TblUser entity)
        {
            var result = true;
            try
            {
                var query = "insert or replace into tblConfigs ([Key],[Value]) values(@Key,@Value);";
                var command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeyName);
                command.Parameters.AddWithValue("@Value", entity.Name);
                result &= await new DB().ExecuteNonQuery(command);

                query = "insert or replace into tblConfigs ([Key],[Value]) values  (@Key,@Value);";
                command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeyLoginName);
                command.Parameters.AddWithValue("@Value", entity.LoginName);
                result &= await new DB().ExecuteNonQuery(command);

                query = "insert or replace into tblConfigs ([Key],[Value]) values  (@Key,@Value);";
                command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeyFirstName);
                command.Parameters.AddWithValue("@Value", entity.FirstName);
                result &= await new DB().ExecuteNonQuery(command);

                query = "insert or replace into tblConfigs ([Key],[Value]) values  (@Key,@Value);";
                command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeyLastName);
                command.Parameters.AddWithValue("@Value", entity.LastName);
                result &= await new DB().ExecuteNonQuery(command);

                query = "insert or replace into tblConfigs ([Key],[Value]) values  (@Key,@Value);";
                command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeyEmail);
                command.Parameters.AddWithValue("@Value", entity.Email);
                result &= await new DB().ExecuteNonQuery(command);

                query = "insert or replace into tblConfigs ([Key],[Value]) values  (@Key,@Value);";
                command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeyPassword);
                // The password goes through Protect, so the row holds Base64 ciphertext, or null
                // when there is no password.
                command.Parameters.AddWithValue("@Value", Protect(entity.Password));
                result &= await new DB().ExecuteNonQuery(command);

                query = "insert or replace into tblConfigs ([Key],[Value]) values  (@Key,@Value);";
                command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeySubscriptionId);
                command.Parameters.AddWithValue("@Value", entity.SubscriptionId);
                result &= await new DB().ExecuteNonQuery(command);

                query = "insert or replace into tblConfigs ([Key],[Value]) values  (@Key,@Value);";
                command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeySubscriptionDate);
                // The culture is fixed to en-US so the month abbreviation does not depend on the
                // machine's culture and GetSettings can parse it back; the time of day is dropped.
                command.Parameters.AddWithValue("@Value", entity.SubscriptionDate.ToString("yyyy-MMM-dd", new CultureInfo("en-US")));
                result &= await new DB().ExecuteNonQuery(command);

                query = "insert or replace into tblConfigs ([Key],[Value]) values  (@Key,@Value);";
                command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeyLastUpdateDate);
                command.Parameters.AddWithValue("@Value", entity.LastUpdateDate.ToString("yyyy-MMM-dd", new CultureInfo("en-US")));
                result &= await new DB().ExecuteNonQuery(command);
                query = "insert or replace into tblConfigs ([Key],[Value]) values  (@Key,@Value);";
                command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeyUserId);
                command.Parameters.AddWithValue("@Value", entity.Id);
                result &= await new DB().ExecuteNonQuery(command);
                return result;

            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "SQLite Configs: insert or replace into tblConfigs");
            }
            return false;
        }
        /// <summary>
        /// Rewrites only the SubscriptionDate key, at day precision, leaving all other settings as
        /// they are.
        /// </summary>
        public async Task<bool> UpdateSubscriptionDate(DateTime date)
        {
            var result = true;
            try
            {
                var query = "insert or replace into tblConfigs ([Key],[Value]) values  (@Key,@Value);";
                var command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeySubscriptionDate);
                command.Parameters.AddWithValue("@Value", date.ToString("yyyy-MMM-dd", new CultureInfo("en-US")));
                result &= await new DB().ExecuteNonQuery(command);
                return result;

            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "SQLite Configs: Update SubscriptionDate");
            }
            return false;
        }

        /// <summary>
        /// Deletes every config row, password included, after which GetSettings returns null until
        /// Save runs again.
        /// </summary>
        public async Task<bool> Clear()
        {
            try
            {
                var query = "delete from tblConfigs;";
                var result = await new DB().ExecuteNonQuery(query);

                return result;

            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "SQLite Configs: insert or replace into tblConfigs");
            }
            return false;
        }
        /// <summary>
        /// Stamps LastUpdateDate with today's local date at day precision; it is read back by
        /// GetSettings.
        /// </summary>
        public async Task<bool> SaveLastDate()
        {
            var result = true;
            try
            {
                var query = "insert or replace into tblConfigs ([Key],[Value]) values(@Key,@Value);";
                var command = new SQLiteCommand(query);
                command.Parameters.AddWithValue("@Key", KeyLastUpdateDate);
                command.Parameters.AddWithValue("@Value", DateTime.Now.ToString("yyyy-MMM-dd", new CultureInfo("en-US")));
                result &= await new DB().ExecuteNonQuery(command);

                return result;

            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "SQLite Configs: insert or replace into tblConfigs");
            }
            return false;


        }
        /// <summary>
        /// Temp Folder
        /// </summary>
        public static string TempFolder
        {
            get
            {
                // Unlike the other folders this path uses a fixed folder name instead of
                // ApplicationSettings.AppName. Every folder getter creates its directory, parents
                // included, whenever it is missing, so callers always receive an existing path
                // ending in a backslash.
                var tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Mellefen\\Temp\\";

                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                return tempFolder;
            }
        }
        public static string ImageFolder
        {
            get
            {
                // This and the following folders sit inside BaseFolder, under the AppName
                // directory in roaming AppData.
                var tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + ApplicationSettings.AppName + "\\Images\\";

                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                return tempFolder;
            }
        }

        public static string IconFolder
        {
            get
            {
                var tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + ApplicationSettings.AppName + "\\Icons\\";

                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                return tempFolder;
            }
        }

        public static string VectorFolder
        {
            get
            {
                var tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + ApplicationSettings.AppName + "\\Vectors\\";

                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                return tempFolder;
            }
        }

        public static string ThemeFolder
        {
            get
            {
                var tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + ApplicationSettings.AppName + "\\Themes\\";

                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                return tempFolder;
            }
        }
        public static string TemplateFolder
        {
            get
            {
                var tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + ApplicationSettings.AppName + "\\Templates\\";

                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                return tempFolder;
            }
        }
        public static string BaseFolder
        {
            get
            {
                var tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + ApplicationSettings.AppName + "\\";

                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                return tempFolder;
            }
        }



        /// <summary>
        /// On the first call it loads the settings and the list from LimitController.Get and keeps
        /// the first limit whose SubscriptionId equals the stored one. If none matches, _limit
        /// stays null and the next call queries again.
        /// </summary>
        public static async Task<LimitEntity> GetLimit()
        {
            if (_limit == null)
            {
                TblUser info = await new Option().GetSettings();
                LimitController limitController = new LimitController();
                List<LimitEntity> limits = await limitController.Get();
                _limit = limits.FirstOrDefault(c => c.SubscriptionId == info.SubscriptionId);

            }
            return _limit;
        }
        public static void SetLimit(LimitEntity limit)
        {
            _limit = limit;
        }
        public static string ExceedType { get; set; }
        /// <summary>
        /// A missing limit counts as exceeded, so with no matching subscription every model is
        /// refused. ExceedType is cleared first so a reason from an earlier call is not read after
        /// a false result.
        /// </summary>
        public static async Task<bool> IsExceed(ModelType model)
        {
            var result = false;
            ExceedType = "";
            var limit = await GetLimit();
            if (limit == null)
            {
                //No Subscription
                result = true;
            }
            else
            {
                var controller = new LimitController();
                LimitObject limitObj = null;
                var modelName = "";
                // Picks the limit object for the model and the name under which
                // LimitController.GetLocal keeps its usage record.
                switch (model)
                {
                    case ModelType.Template:
                        limitObj = limit.Template;
                        modelName = "Template";
                        break;
                    case ModelType.Icon:
                        limitObj = limit.Icons;
                        modelName = "Icon";
                        break;
                    case ModelType.Vector:
                        limitObj = limit.Vector;
                        modelName = "Vector";
                        break;
                    case ModelType.Theme:
                        limitObj = limit.Themes;
                        modelName = "Theme";
                        break;

                }
                var item = await controller.GetLocal(modelName);
                // A daily value of -1 means unlimited: neither the monthly nor the daily check
                // runs and the result stays false.
                if (limitObj.daily != -1)
                {
                    // A null item means no usage is recorded yet, so nothing is exceeded.
                    if (item != null)
                    {

                        // The monthly cap is checked only while DailyDate's month number equals
                        // the current one; with monthly 30 and MonthlyCount 30 the result is true
                        // and ExceedType becomes "Monthly".
                        if (item.DailyDate.Month == DateTime.Now.Month)
                        {
                            if (item.MonthlyCount >= limitObj.monthly)
                            {
                                ExceedType = "Monthly";
                                result = true;
                            }
                        }
                        // Monthly takes precedence: the daily check runs only when the monthly one
                        // did not trip.
                        if (!result)
                        {
                            // The daily window is 24 hours from DailyDate, not the calendar day: a
                            // DailyDate at 10:00 stays in force until 10:00 the next day. With
                            // daily 5 and DailyCount 5 inside that window, the result is true and
                            // ExceedType becomes "Daily".
                            if (item.DailyDate.AddDays(1) > DateTime.Now)
                            {
                                if (item.DailyCount >= limitObj.daily)
                                {
                                    ExceedType = "Daily";
                                    result = true;
                                }
                            }
                        }
                    }
                }


            }
            return result;
        }


    }
}
