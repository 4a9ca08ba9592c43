/*
 * A window shown when a limit is exceeded, with an image and a button that opens a link. On load
 * it either fetches fresh content from the server or reuses locally stored content, depending on
 * when the "Exceed" date was last recorded. In both cases the image is read from Exceed.png in the
 * base folder, and the link URL is kept in the button's Tag for the click handler.
 */
using System;
using System.Diagnostics;
using System.Windows;
using MahApps.Metro.Controls;
using PelsaRix.Data;
using PelsaRix.Data.Controller;

namespace PelsaRix.UI.Forms
{
    /// <summary>
    /// Interaction logic for FormExceedLimit.xaml
    /// </summary>
    public partial class FormExceedLimit : MetroWindow
    {

        public FormExceedLimit()
        {
            InitializeComponent();
        }
        

        public string MainTitle
        {
            // The title is marshalled through the Dispatcher, so it can be read or set from a
            // non-UI thread.
            get => Dispatcher.Invoke(() => MainHeader.Text);
            set => Dispatcher.Invoke(() => MainHeader.Text = value);
        }

        

        private async void FormExceedLimit_OnLoaded(object sender, RoutedEventArgs e)
        {
            var dController = new DateController();
            var date = await dController.GetDate("Exceed");

            var lController = new LimitController();
            // Fresh content is fetched when no date is stored or more than 24 hours have passed
            // since it. For example, a date of 10:00 Monday triggers a refresh only after 10:00
            // Tuesday.
            if (date == null || DateTime.Now > date.Value.AddDays(1))
            {
                var data = await lController.GetExceed();

                await lController.DownloadExceedImage(data.Image);
                BtnUpdate.Tag = data.Url;
                var imagePath = Option.BaseFolder + "Exceed.png";
                var bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePath, UriKind.Absolute));
                MainImage.Source = bitmap;
                var bc = new System.Windows.Media.BrushConverter();
                // data.Color is parsed as a brush string, such as "#FF0000" or a named colour.
                BtnUpdate.Background = (System.Windows.Media.Brush)bc.ConvertFrom(data.Color);
            }
            else
            {
                // This branch downloads nothing, so it relies on an earlier download having left
                // Exceed.png on disk.
                var data = lController.GetExceedLocal();

                BtnUpdate.Tag = data.Url;
                var imagePath = Option.BaseFolder + "Exceed.png";
                var bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePath, UriKind.Absolute));
                MainImage.Source = bitmap;
                var bc = new System.Windows.Media.BrushConverter();
                BtnUpdate.Background = (System.Windows.Media.Brush)bc.ConvertFrom(data.Color);
            }
        }

        private void BtnUpdate_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start(BtnUpdate.Tag?.ToString() ?? "");
        }
    }
}
