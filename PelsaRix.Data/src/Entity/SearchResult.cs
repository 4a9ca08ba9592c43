/*
 * Maps a search reply: msg plus a Results array of TemplateItem, each naming an item and its
 * preview image. JSON fields without a matching property, such as model and file_name, are ignored
 * on deserialization.
 */
using PelsaRix.Data.Controller;
using System.IO;
using Newtonsoft.Json;

namespace PelsaRix.Data.Entity
{
    public class SearchResult
    {
        //{"Results":
        //    [{"item_id":"9b48306c65818e1e3583fcfbdcb7f2c4",
        //    "post_name":"Cell Phone Blank",
        //    "category_name":"",
        //    "image_url":"https://www.service.example/wp-content/uploads/filebase/templates/mobile/9b48306c65818e1e3583fcfbdcb7f2c4/9b48306c65818e1e3583fcfbdcb7f2c4-1-100x100.png",
        //    "model":"template",
        //    "download_file_name":"9b48306c65818e1e3583fcfbdcb7f2c4-1-100x100.png",
        //    "file_name":"9b48306c65818e1e3583fcfbdcb7f2c4-1-100x100.png"}],"

        //"msg":"The data was found successfully"}
        public string msg { get; set; }
        public TemplateItem[] Results { get; set; }
        
    }

    public class TemplateItem
    {
        public string item_id { get; set; }
        public string post_name { get; set; }
        public string image_url { get; set; }
        public string download_file_name { get; set; }
        public string category_name { get; set; }
        /// <summary>
        /// Joins by plain concatenation, so ImageFolder needs a trailing separator. For an
        /// image_url ending in /abc-1-100x100.png, the result is Option.ImageFolder followed by
        /// abc-1-100x100.png.
        /// </summary>
        public string image { get { return Option.ImageFolder + Path.GetFileName(this.image_url); } }
    }

}
