/*
 * Signs a user in by posting login and password through API.Post, reshaping the JSON reply so its
 * subscription object fits Subscriptions, then deserializing it into Entity.Account. A server msg
 * sets Error and returns null; an exception is logged and returns null, and Error is never cleared
 * between calls.
 */
using PelsaRix.Data.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelsaRix.Data.Controller
{
    public class AccountController
    {
        public string Error { get; set; }
        public async Task<Entity.Account> Login(string username, string password)
        {
            Entity.Account account = null;
            try
            {
                List<KeyValuePair<string, string>> postdata = new List<KeyValuePair<string, string>>();
                postdata.Add(new KeyValuePair<string, string>("_method", "by-login-pass"));
                postdata.Add(new KeyValuePair<string, string>("login", username));
                postdata.Add(new KeyValuePair<string, string>("pass", password));

                var post = await API.Post(postdata);

                // Example: "subscriptions":{"7":"v"} becomes "subscriptions":{ "Id" :"7":"v"}
                // here, and the insert below turns it into { "Id" :"7", "Date":"v"}; empty arrays
                // are removed so subscriptions stays null.
                post = post
                    .Replace("\"subscriptions\":[],", "")
                    .Replace("\"subscriptions\": [],", "")
                    .Replace("\"subscriptions\":{", "\"subscriptions\":{ \"Id\" :");

                int index = post.IndexOf("subscriptions");
                if (index != -1)
                {
                    // Skips the 23 characters of subscriptions":{ "Id" : plus the value's opening
                    // quote, so the next colon found is the one after the Id value.
                    index += 24;
                    index = post.IndexOf(":", index);
                    post = post.Insert(index, ", \"Date\"");
                }

                if (string.IsNullOrEmpty(post))
                {
                    return null;
                }

                var jsonresult = Newtonsoft.Json.JsonConvert.DeserializeObject<Entity.Account>(post);

                if (jsonresult.msg != null)
                {
                    Error = jsonresult.msg;
                }
                else
                {
                    // The account is still returned here, with Error marking it as having no
                    // subscription.
                    if (jsonresult.subscriptions == null || string.IsNullOrEmpty(jsonresult.subscriptions.Id))
                    {
                        Error = "No Active Subscription";
                    }
                    account = jsonresult;
                }
                
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "AccountController.Login()");
            }
            return account;
        }
    }
}
