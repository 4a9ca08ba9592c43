/*
 * Downloads objects from S3 in the US East (Ohio) region into a local temp folder and returns the
 * local path. GetFileFromAmazon always fetches from one fixed bucket and overwrites the local
 * copy. GetResource takes the bucket from the caller and reuses any file already on disk. Both
 * write to a .part file first and record a download through LogController when a username is
 * given. On failure they set Error, log, and return null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace PelsaRix.Data.Controller
{
    public class AmazonFactory
    {
        #region AWS-Properties
        /// <summary>
        /// Both methods build a fresh S3 client from these static keys on every call.
        /// </summary>
        private static String AWSAccessKey = "YOUR_AWS_ACCESS_KEY";
        private static String AWSSecretKey = "YOUR_AWS_SECRET_KEY";
        #endregion
        public string Error { get; set; }

        /// <summary>
        /// Returns the local path, or null on failure with Error set. The S3 request is made even
        /// when the file already exists locally, and the download replaces it.
        /// </summary>
        public async Task<string> GetFileFromAmazon(string name, string username, string tempFolder = null)
        {
            try
            {
                var credentials = new BasicAWSCredentials(AWSAccessKey, AWSSecretKey);
                using (var client = new AmazonS3Client(credentials, Amazon.RegionEndpoint.USEast2))
                {
                    GetObjectRequest request = new GetObjectRequest { BucketName = "content-bucket", Key = name };
                    
                    using (GetObjectResponse response = await client.GetObjectAsync(request))
                    {
                        // The key name doubles as the file name under the temp folder, which is
                        // resolved only after the object request succeeds.
                        if (string.IsNullOrEmpty(tempFolder)) tempFolder = Option.TempFolder;
                        string dest = Path.Combine(tempFolder, name);
                        //Writing from stream; the file replaces dest only once it is complete
                        await response.WriteResponseStreamToFileAsync(dest + ".part", false, System.Threading.CancellationToken.None);
                        // File.Delete does nothing when dest is absent, and File.Move will not
                        // overwrite an existing file, so the old copy has to be removed first.
                        File.Delete(dest);
                        File.Move(dest + ".part", dest);

                        LogController controller = new LogController();
                        // Logging is skipped for anonymous fetches such as the Categories.json
                        // refresh in CategoryController, which passes a null username.
                        if(!string.IsNullOrEmpty(username))
                            await controller.WriteDownloadFile(username, name);
                       return dest;
                    }
                }
            }
            catch (Exception ex)
            {
                // Error holds only the message text; the full exception goes to the log together
                // with the call's arguments.
                Error = ex.Message;
                Log.Log.Error(ex, "AmazonFactory.GetFileFromAmazon(" + name + "," + username + "," + tempFolder + ")");
            }
            return null;
        }
        /// <summary>
        /// Returns the cached path when the file exists, without contacting S3 or logging a
        /// download; otherwise it downloads from bucketName. Returns null with Error set on
        /// failure.
        /// </summary>
        public async Task<string> GetResource(string bucketName, String name, string username, string tempFolder = null)
        {
            try
            {
                if (string.IsNullOrEmpty(tempFolder)) tempFolder = Option.TempFolder;
                string dest = Path.Combine(tempFolder, name);
                // Existence alone counts as cached, so an existing file is returned however old it
                // is.
                if (!File.Exists(dest))
                {
                    var credentials = new BasicAWSCredentials(AWSAccessKey, AWSSecretKey);
                    using (var client = new AmazonS3Client(credentials, Amazon.RegionEndpoint.USEast2))
                    {
                        GetObjectRequest request = new GetObjectRequest { BucketName = bucketName, Key = name };

                        using (GetObjectResponse response = await client.GetObjectAsync(request))
                        {

                            //Writing from stream; the file takes its name only once it is complete,
                            //so a failed download leaves no file that a later call takes as cached
                            await response.WriteResponseStreamToFileAsync(dest + ".part", false, System.Threading.CancellationToken.None);
                            // If another caller creates dest during the download, Move throws and
                            // the method ends in the catch, returning null.
                            File.Move(dest + ".part", dest);

                            LogController controller = new LogController();
                            if (!string.IsNullOrEmpty(username))
                                await controller.WriteDownloadFile(username, name);
                        }
                    }
                }
                return dest;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                Log.Log.Error(ex, "AmazonFactory.GetResource(" + bucketName + "," + name + "," + username + "," + tempFolder + ")");
            }
            return null;
        }
    }
}
