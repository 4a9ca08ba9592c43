/*
 * Lists vector items from local data in pages inside a PowerPoint-hosted control, and inserts a
 * clicked item into the active slide. On load, it refreshes the category and vector data when
 * their stored date is missing or more than a day old. It then fills the category combo and reads
 * the vector list into MainList. Search, category changes and resizing recompute paging with
 * CalculatePaging and then call LoadList, which copies one page of MainList into the bound
 * IconList. The page buttons only move PageIndex and call LoadList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using PelsaRix.Log;
using PelsaRix.UI.Forms;
using PelsaRix.UI.Utilities;

namespace PelsaRix.UI.Controls
{
    /// <summary>
    /// Interaction logic for UserControlVector.xaml
    /// </summary>
    public partial class UserControlVector
    {
        #region "Private"

        /// <summary>
        /// Supplies the settings whose Name is passed with each resource request in the click
        /// handler.
        /// </summary>
        private Option OptionController { get; set; }
        /// <summary>
        /// Host PowerPoint instance, used to open an item's presentation and to reach the active
        /// window's slide.
        /// </summary>
        private Microsoft.Office.Interop.PowerPoint.Application Application { get; set; }
        /// <summary>
        /// Bound once as ListIcons.ItemsSource in the constructor; LoadList clears and refills it
        /// so the binding never has to be replaced.
        /// </summary>
        private ObservableCollection<EntityView> IconList { get; set; }

        #endregion

        #region "Public"

        public string SearchText
        {
            // Goes through the Dispatcher so the text box can be read or set from any thread.
            get => Dispatcher.Invoke(() => txtSearch.Text);
            set => Dispatcher.Invoke(() => txtSearch.Text = value);
        }

        public int CategoryId
        {
            // Yields 0 when no CategoryEntity is selected, including before the combo is filled;
            // that 0 is passed to GetLocal as the category filter.
            get => Dispatcher.Invoke(() =>
            {
                if (ComboCategory.SelectedItem is CategoryEntity selectedItem)
                    return selectedItem.Id;
                return 0;
            });
        }

        #endregion

        #region "Constructor"

        /// <summary>
        /// MainList stays null until Loaded or a search fills it, which is what
        /// ListIcons_OnSizeChanged checks before paging.
        /// </summary>
        public UserControlVector(Microsoft.Office.Interop.PowerPoint.Application app)
        {
            InitializeComponent();
            Application = app;
            OptionController = new Option();
            PageIndex = 0;
            ListIcons.Visibility = Visibility.Visible;
            IconList = new ObservableCollection<EntityView>();
            ListIcons.ItemsSource = IconList;
        }

        #endregion

        #region "Events"

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadingShow();
            try
            {
                DateController dController = new DateController();
                CategoryController cController = new CategoryController();

                // Category data is refreshed only when GetDate returns null or a date more than
                // one day old; for example, a stored date of yesterday 09:00 triggers Get at 09:01
                // today, followed by Save for the same key.
                DateTime? date = await dController.GetDate("Category");

                if ((date == null) || (DateTime.Now > date.Value.AddDays(1)))
                {
                    await cController.Get();
                    await dController.Save("Category");
                }

                // Only categories for the "Vector" key are offered in the combo.
                var categories = await cController.GetLocal("Vector");

                VectorController vectorController = new VectorController();

                date = await dController.GetDate("Vector");
                if (date == null || (DateTime.Now > date.Value.AddDays(1)))
                {
                    await vectorController.Get();
                    await dController.Save("Vector");
                }

                // Unfiltered vector list; a later Search replaces it with a filtered one.
                MainList = await vectorController.GetLocal();

                await Dispatcher.InvokeAsync(() =>
                {
                    ComboCategory.ItemsSource = categories;
                    ComboCategory.SelectedValuePath = "Id";
                    ComboCategory.DisplayMemberPath = "Name";
                });


                // When a SizeChanged event has already paged the list, IsLoad is true and paging
                // here is skipped so it is not done twice.
                if (!IsLoad)
                {
                    await CalculatePaging();
                    await LoadList();
                }
            }
            finally
            {
                // The loading panel is hidden even when a refresh or read throws.
                LoadingHide();
            }
        }

        private async void ListIcons_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LoadingShow();
            try
            {
                // Maps the clicked element to its ListBoxItem; a click on empty list space gives
                // null and the handler does nothing.
                ListBoxItem itemList = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
                var item = itemList?.Content as EntityView;

                if (item != null)
                {
                    var info = await OptionController.GetSettings();

                    // When the vector limit is exceeded, a modal dialog owned by the process main
                    // window is shown and nothing is inserted; the finally block still hides the
                    // loading panel.
                    if (await Option.IsExceed(ModelType.Vector))
                    {
                        FormExceedLimit frm = new FormExceedLimit();
                        var helper = new System.Windows.Interop.WindowInteropHelper(frm)
                        {
                            Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle
                        };
                        frm.MainTitle = "Your " + Option.ExceedType + " Limit Has exceeded";
                        frm.ShowDialog();
                        return;
                    }

                    AmazonFactory factory = new AmazonFactory();

                    string temp = Option.VectorFolder + @"//Temp//";

                    string name = item.FileName + ".pptx";

                    // A file already in the temp folder as FileName.pptx is reused; otherwise
                    // GetResource is asked for it, and its returned path, possibly null, replaces
                    // file.
                    string file = System.IO.Path.Combine(temp, name);
                    if (System.IO.File.Exists(file) == false)
                    {
                        file = await factory.GetResource("mellefen/vectors", name, info.Name, temp);
                    }

                    // A factory error is only logged; insertion still goes ahead if a path came
                    // back.
                    if (!string.IsNullOrEmpty(factory.Error))
                    {
                        LogController lController = new LogController();
                        string logLine = "Filenemae:" + name + ", Error:" + factory.Error;
                        await lController.Write(logLine);
                    }

                    if (file != null)
                    {
                        // Opened read-only, untitled and without a window, so the source
                        // presentation is neither shown nor saved over.
                        var ppmp = Application.Presentations.Open(file,MsoTriState.msoTrue,MsoTriState.msoTrue, MsoTriState.msoFalse);

                        try
                        {
                            // PowerPoint collections are 1-based, so only the first shape of the
                            // first slide is copied.
                            var sslide = ppmp.Slides[1];
                            sslide.Shapes[1].Copy();

                            var slide = (Slide)Application.ActiveWindow.View.Slide;
                            slide.Shapes.Paste();
                            // The pasted shape is taken as the last shape on the slide and named
                            // with a file-time stamp, so each inserted shape gets a distinct name.
                            var shape = slide.Shapes[slide.Shapes.Count];
                            shape.Name = $"Mellefen_Vector_{DateTime.Now.ToFileTime()}";

                            // Releases the COM wrappers for the shape and slide now instead of
                            // waiting for garbage collection.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(shape);
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(slide);
                        }
                        finally
                        {
                            // The source presentation is closed only after the paste, because
                            // closing it earlier would lose the copied shape, and also when the copy
                            // or paste fails.
                            ppmp.Close();
                        }

                        // Use is recorded only after a successful paste; a failure in copy or
                        // paste skips to the catch block and never reaches this.
                        LimitController lController = new LimitController();
                        await lController.InsertLocal("Vector");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a COM error from PowerPoint, is logged instead of
                // escaping the async void handler.
                Log.Log.Error(ex, nameof(ListIcons_MouseLeftButtonUp));
            }
            finally
            {
                LoadingHide();
            }
        }

        public void LoadingShow()
        {
            // Both loading helpers marshal to the UI thread so they can be called from any
            // continuation.
            Dispatcher.Invoke(() =>
            {
                pnlLoading.Visibility = Visibility.Visible;
            });
        }

        public void LoadingHide()
        {
            Dispatcher.Invoke(() =>
            {
                pnlLoading.Visibility = Visibility.Collapsed;
            });
        }

        private async void ComboCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await Search();
        }

        private async void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            await Search();
        }

        private async void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Return starts a search; marking the key handled stops it routing further.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                await Search();
            }
        }

        /// <summary>
        /// Shared by all three search triggers: reloads MainList with the current text and
        /// category, resets to the first page and shows it.
        /// </summary>
        private async Task Search()
        {
            LoadingShow();
            try
            {
                VectorController vectorController = new VectorController();
                MainList = await vectorController.GetLocal(SearchText, CategoryId);
                await CalculatePaging();
                await LoadList();
            }
            finally
            {
                LoadingHide();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // Hides the panel that ShowMessage makes visible.
                PnlMessage.Visibility = Visibility.Collapsed;
            });
        }

        #endregion

        #region "Methods"

        public void ShowMessage(string txt)
        {
            Dispatcher.Invoke(() =>
            {
                PnlMessage.Visibility = Visibility.Visible;
                TxtMessage.Text = txt;
            });
        }

        #endregion

        #region "Paging Methods"

        /// <summary>
        /// PageIndex is zero-based, PageItemCount is items per page and PageCount is the number of
        /// pages for MainList.
        /// </summary>
        private List<PluginEntity> MainList { get; set; }
        private int PageIndex { get; set; }
        private int PageItemCount { get; set; }
        private int PageCount { get; set; }

        private async void PageBtnNext_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                PageIndex = PageIndex + 1;

                // Next is enabled only while a later page exists; reaching the last index disables
                // Next and Last.
                if (PageIndex == (PageCount - 1))
                {
                    PageBtnLast.IsEnabled = PageBtnNext.IsEnabled = false;
                }

                PageBtnFirst.IsEnabled = PageBtnPrev.IsEnabled = true;
            });

            await LoadList();
        }

        private async void PageBtnPrev_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                PageIndex = PageIndex - 1;

                // Returning to index 0 disables First and Prev, and leaving the last page
                // re-enables Next and Last.
                if (PageIndex == 0)
                {
                    PageBtnFirst.IsEnabled = PageBtnPrev.IsEnabled = false;
                }


                PageBtnLast.IsEnabled = PageBtnNext.IsEnabled = true;
            });

            await LoadList();
        }

        private async void PageBtnLast_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                // Jumps straight to the final zero-based index.
                PageIndex = PageCount - 1;

                PageBtnLast.IsEnabled = PageBtnNext.IsEnabled = false;
                PageBtnFirst.IsEnabled = PageBtnPrev.IsEnabled = true;
            });

            await LoadList();
        }

        private async void PageBtnFirst_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                PageIndex = 0;

                PageBtnFirst.IsEnabled = PageBtnPrev.IsEnabled = false;
                PageBtnLast.IsEnabled = PageBtnNext.IsEnabled = true;
            });

            await LoadList();
        }

        public async Task CalculatePaging()
        {
            await Dispatcher.InvokeAsync(() =>
            {
                PageIndex = 0;

                var listHeight = ListIcons.ActualHeight;
                var listWidth = ListIcons.ActualWidth;
                var itemWidth = (listWidth - 10) / 2;

                // The list is laid out as two columns of square items, with 10 units of margin
                // removed from the width. For example, at 210 wide by 500 high the item width is
                // 100 and PageItemCount is 500 / 100 = 5; a shorter list still shows one item.
                double count = listHeight / itemWidth;

                PageItemCount = Math.Max(1, (int)count);

                // For example, 12 items at 5 per page give ceiling(2.4) = 3 pages; Next and Last
                // start enabled only when there is more than one page, while First and Prev start
                // disabled because PageIndex was reset to 0.
                PageCount = (int)Math.Ceiling(((double)MainList.Count / PageItemCount));
                PageBtnPrev.IsEnabled = PageBtnFirst.IsEnabled = false;
                PageBtnNext.IsEnabled = PageBtnLast.IsEnabled = (PageCount > 1);
            });
        }

        public async Task LoadList()
        {
            await Dispatcher.InvokeAsync(() =>
            {
                // For example, PageIndex 2 with 5 per page skips 10 items and takes up to 5, so
                // the last page may be shorter, and the label shows the page one-based as 3/3.
                var skip = PageIndex * PageItemCount;
                var iconViews = MainList.Skip(skip).Take(PageItemCount).Select(c => new EntityView(c, ModelType.Vector));
                IconList.Clear();
                foreach (var iconView in iconViews)
                {
                    IconList.Add(iconView);
                }
                ListIcons.Visibility = Visibility.Visible;
                PageText.Text = $"{(PageIndex + 1)}/{PageCount}";

                ListIcons.Focus();
            });
        }

        private bool IsLoad { get; set; }

        /// <summary>
        /// Each resize recomputes the page size from the new dimensions and returns to the first
        /// page; before MainList is loaded there is nothing to page, and setting IsLoad makes
        /// Loaded skip its own paging.
        /// </summary>
        private async void ListIcons_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (MainList != null)
            {
                await CalculatePaging();
                await LoadList();
                IsLoad = true;
            }
        }

        #endregion
    }
}
