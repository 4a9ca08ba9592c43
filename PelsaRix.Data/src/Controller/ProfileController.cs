/*
 * Fetches and updates one user profile through a remote HTTP API. Both methods post a form with
 * _method set to PUT to the base address plus the id, then reshape the JSON array in the reply
 * into a wrapper object and return its first profile. A message in the reply is stored in Error
 * and gives null, and any exception is logged and also gives null.
 */
using Newtonsoft.Json;
using PelsaRix.Data.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelsaRix.Data.Controller
{
    public class ProfileController
    {
        private string Url
        {
            get { return $"https://www.vendor.example/account/api/users/"; }
        }

        /// <summary>
        /// Set only when a reply carries a message, so it separates a server message from an empty
        /// reply or a logged exception.
        /// </summary>
        public string Error { get; set; }

        public async Task<ProfileEntity> Get(int id)
        {
            ProfileEntity profile = null;

            try
            {
                List<KeyValuePair<string, string>> postdata = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("_method", "PUT")
            };

                string result = await API.Post(Url + id.ToString(), "PROFILE_API_KEY", postdata);
                // An empty body returns null without setting Error.
                if (string.IsNullOrEmpty(result))
                    return null;

                // Wraps the bare array so it can be read as ProfileRootobject: [{…}] becomes
                // {"ProfileEntities":[{…}]}, while a reply with no brackets, such as a message
                // object, passes through unchanged.
                result = result.Replace("[", "{\"ProfileEntities\":[").Replace("]", "]}");
                ProfileRootobject jsonresult = JsonConvert.DeserializeObject<ProfileRootobject>(result);
                if (jsonresult.message != null)
                {
                    Error = jsonresult.message;
                    return null;
                }

                // An empty array gives null.
                profile = jsonresult.ProfileEntities.FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Log.Error(e, $"ProfileController.Get({id})");
            }

            return profile;
        }

        public async Task<ProfileEntity> Save(int id, string firstname, string lastname, string phone)
        {
            ProfileEntity profile = null;

            try
            {
                // This is the same request as Get with the three edited fields added, and the
                // reply is parsed the same way.
                List<KeyValuePair<string, string>> postdata = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("_method", "PUT"),
                    new KeyValuePair<string, string>("name_f", firstname),
                    new KeyValuePair<string, string>("name_l", lastname),
                    new KeyValuePair<string, string>("phone", phone)
                };

                string result = await API.Post(Url + id.ToString(), "PROFILE_API_KEY", postdata);
                if (string.IsNullOrEmpty(result))
                    return null;

                result = result.Replace("[", "{\"ProfileEntities\":[").Replace("]", "]}");
                ProfileRootobject jsonresult = JsonConvert.DeserializeObject<ProfileRootobject>(result);
                if (jsonresult.message != null)
                {
                    Error = jsonresult.message;
                    return null;
                }

                profile = jsonresult.ProfileEntities.FirstOrDefault();

            }
            catch (Exception e)
            {
                Log.Log.Error(e, $"ProfileController.Save({id})");
            }

            return profile;
        }
    }

}
