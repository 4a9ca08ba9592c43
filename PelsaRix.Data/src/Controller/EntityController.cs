/*
 * Fetches a thumbnail image for a content type and caches it in that type's local image folder.
 * DownloadImage maps the ModelType to a remote base URL and a local folder, then uses
 * IsInsideFolder to check that the file name cannot lead outside that folder. A file already on
 * disk is returned without any network call. Otherwise the file is downloaded and its path
 * returned, and any failure gives back the literal string "Error".
 */
using System;
using System.Net;
using System.Threading.Tasks;
using PelsaRix.Data.Entity;

namespace PelsaRix.Data.Controller
{
    public class EntityController
    {
        #region Error
        public string Error { get; set; }
        #endregion
        #region Username
        public string Username
        {
            get
            {
                // Blocks on the settings task through Result; the ?. guards only against
                // GetSettings returning null.
                var option = new Option();
                return option.GetSettings()?.Result.Name;
            }
        }
        #endregion

        //Download Image from server
        public async Task<string> DownloadImage(string imageFile, ModelType eType)
        {
            string url = "";
            string folder = "";
            // A ModelType outside these four cases leaves url and folder empty, so the image path
            // is checked against the current directory.
            switch (eType)
            {
                case ModelType.Template:
                    url = "https://www.addin-content.example/plugin/template_image/";
                    folder = Option.TemplateFolder + @"Image\";
                    break;
                case ModelType.Icon:
                    url = "https://www.addin-content.example/plugin/icon_thumbnail/";
                    folder = Option.IconFolder + @"Image\";
                    break;
                case ModelType.Vector:
                    url = "https://www.addin-content.example/plugin/vector_thumbnail/";
                    folder = Option.VectorFolder + @"Image\";
                    break;
                case ModelType.Theme:
                    url = "https://www.addin-content.example/plugin/themes_thumbnail/";
                    folder = Option.ThemeFolder + @"Image\";
                    break;
            }
            var imagePath = folder + imageFile;
            // A name such as "..\x.png" resolves outside folder, so the call returns "Error"
            // before touching the disk or network.
            if (!IsInsideFolder(folder, imagePath)) { return "Error"; }
            // An existing file serves as the cache; it is never refreshed.
            if (System.IO.File.Exists(imagePath)) { return imagePath; }
            var link = url + imageFile;
            if (!System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.CreateDirectory(folder);
            }

            try
            {
                using (var webClient = new WebClient())
                {
                    
                    await webClient.DownloadFileTaskAsync(new Uri(Log.ApplicationSettings.ServerUrl(link)), imagePath);
                }
                return imagePath;
            }
            catch (Exception)
            {
                // Removes a partial file so the cache check above does not return it on a later
                // call.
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
           
            // Callers see failure only as this literal string and must compare against "Error".
            return "Error";
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                var baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
                // The trailing separator stops a base of "...\Image" from matching a path in a
                // sibling folder "...\Image2\".
                if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    baseFull += System.IO.Path.DirectorySeparatorChar;
                }
                var fullPath = System.IO.Path.GetFullPath(path);
                // The length test rejects the folder itself, so the path must name something
                // inside it. Case is ignored, as Windows paths are.
                return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) && fullPath.Length > baseFull.Length;
            }
            catch
            {
                // GetFullPath throws on malformed paths, and those count as outside.
                return false;
            }
        }
    }

}
