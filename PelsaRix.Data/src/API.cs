using Newtonsoft.Json;
using PelsaRix.Log;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace PelsaRix.Data
{
    /// <summary>
    /// Posts to the web service and returns the reply text. Failures are thrown to the callers,
    /// which catch and log them.
    /// </summary>
    public static class API
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// The account service's access check, used for the login.
        /// </summary>
        public static Task<string> Post(List<KeyValuePair<string, string>> postdata)
        {
            return Post("https://www.vendor.example/account/api/check-access", "ACCOUNT_API_KEY", postdata);
        }

        /// <summary>
        /// Sends the fields form-urlencoded, with "_key" first.
        /// </summary>
        public static async Task<string> Post(string url, string key, List<KeyValuePair<string, string>> postdata)
        {
            postdata.Insert(0, new KeyValuePair<string, string>("_key", key));
            var response = await Client.PostAsync(ApplicationSettings.ServerUrl(url), new FormUrlEncodedContent(postdata));
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Sends the same fields as one JSON object, "_key" first.
        /// </summary>
        public static async Task<string> PostJson(string url, string key, List<KeyValuePair<string, string>> postdata)
        {
            var fields = new Dictionary<string, string> { { "_key", key } };
            foreach (var item in postdata)
            {
                fields[item.Key] = item.Value;
            }
            var content = new StringContent(JsonConvert.SerializeObject(fields), Encoding.UTF8, "application/json");
            var response = await Client.PostAsync(ApplicationSettings.ServerUrl(url), content);
            return await response.Content.ReadAsStringAsync();
        }
    }
}
