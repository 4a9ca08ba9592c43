/*
 * Holds the subscription Id and Date strings produced by the JSON rewrite in
 * AccountController.Login, and exposes typed views of both.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace PelsaRix.Data.Entity
{
    public class Subscriptions
    {
        //   "subscriptions": { "Id": "1", "Date": "2020-11-25" }
        public string Id { get; set; }
        public string Date { get; set; }

        /// <summary>
        /// A null or non-numeric Id gives 0.
        /// </summary>
        public int SubscriptionId
        {
            get
            {
                int id;
                if (Int32.TryParse(Id, out id))
                    return id;
                return 0;
            }
        }

        /// <summary>
        /// Any value not in exact yyyy-MM-dd form, including null, gives DateTime.MinValue.
        /// </summary>
        public DateTime ExDate
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParseExact(Date, "yyyy-MM-dd", new CultureInfo("en-US"), DateTimeStyles.None, out dt))
                    return dt;
                return DateTime.MinValue;
            }
        }
    }
}
