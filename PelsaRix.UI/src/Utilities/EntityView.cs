/*
 * EntityView wraps a PluginEntity for data binding, exposing its fields read-only together with a
 * ShowLaoding flag for a loading indicator. Reading imagePath downloads the image, waits for the
 * download to finish, then collapses the indicator and raises PropertyChanged so the bound view
 * hides it. SlideDetails is a plain data holder whose imagePath builds a local path from the image
 * URL's file name.
 */
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace PelsaRix.UI.Utilities
{
    public class EntityView : INotifyPropertyChanged
    {
        private PluginEntity Entity { get; set; }
        private ModelType EntityType { get; set; }
        public Visibility ShowLaoding { get; set; }

        public string Name { get => Entity.Name; }
        public string ImageUrl { get => Entity.ImageUrl; }
        public int Id { get => Entity.Id; }
        public string FileName { get => Entity.FileName; }
        public string CategoryId { get => Entity.CategoryId; }

        public string imagePath
        {
            // Each read creates a new controller and calls DownloadImage again. Blocking on Result
            // holds up the calling thread, which may be the UI thread during binding, until the
            // download completes.
            get
            {
                var controller = new EntityController();
                var path = controller.DownloadImage(ImageUrl, EntityType).Result;
                // The indicator stays visible until the first read of imagePath finishes.
                ShowLaoding = Visibility.Collapsed;
                OnPropertyChanged(nameof(ShowLaoding));
                return path;
            }
        }

        public EntityView(PluginEntity entity, ModelType mtype)
        {
            Entity = entity;
            EntityType = mtype;
            ShowLaoding = Visibility.Visible;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class SlideDetails
    {
        public string item_id { get; set; }

        public string post_name { get; set; }

        public string image_url { get; set; }

        public string download_file_name { get; set; }
        public string category_name { get; set; }

        /// <summary>
        /// For example, an image_url ending in /img/slide1.png gives Option.ImageFolder followed by
        /// "slide1.png".
        /// </summary>
        public string imagePath { get { return Option.ImageFolder + System.IO.Path.GetFileName(image_url); } }

        public System.Windows.Controls.Image image { get; set; }
    }
}
