/*
 * A WPF control that lists themes from a local store, shows them a page at a time, and copies a
 * clicked theme's slides into a new PowerPoint presentation. On load, categories and themes are
 * refreshed through their controllers when the saved refresh date is missing or over a day old,
 * and then read locally into the category combo and MainList. Searching, changing category,
 * resizing and the page buttons share MainList, PageIndex, PageItemCount and PageCount, and each
 * calls CalculatePaging before LoadList so that the index and count agree. Clicking an item checks
 * the usage limit, gets the theme's .pptx file from a temp cache or through the factory, pastes
 * its slides, and records one use.
 */
#region 

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using PelsaRix.Data;
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using PelsaRix.UI.Forms;
using PelsaRix.UI.Utilities;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Slide = Microsoft.Office.Interop.PowerPoint.Slide;
#endregion

namespace PelsaRix.UI.Controls
{
    /// <summary>
    /// Theme Control 
    /// </summary>
    public partial class UserControlTheme
    {
        #region Declaration
        private Option OptionController { get; set; }
        private Application Application { get; set; }
        private ObservableCollection<EntityView> IconList { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Reads and writes go through Dispatcher.Invoke, which blocks until the UI thread runs
        /// them, so any thread can call this property.
        /// </summary>
        public string SearchText
        {
            get { return Dispatcher.Invoke(() => txtSearch.Text); }
            set { Dispatcher.Invoke(() => txtSearch.Text = value); }
        }
        /// <summary>
        /// Returns 0 when nothing is selected or the selection is not a CategoryEntity, and Search
        /// passes that value to GetLocal as the category filter.
        /// </summary>
        public int CategoryId
        {
            get
            {
                return Dispatcher.Invoke(() =>
                {
                    var c = ComboCategory.SelectedItem as CategoryEntity;
                    if (c != null) return c.Id;
                    return 0;
                });
            }
        }
        #endregion

        #region Constractor
        public UserControlTheme(Application app)
        {
            InitializeComponent();
            Application = app;
            OptionController=new Option();
            PageIndex = 0;
            ListIcons.Visibility = Visibility.Visible;
            IconList=new ObservableCollection<EntityView>();
            // ListIcons stays bound to this one collection, so LoadList changes its contents
            // rather than replacing it.
            ListIcons.ItemsSource = IconList;
        }
        #endregion

        #region event
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadingShow();
            try
            {
                var dController = new DateController();
                var cController = new CategoryController();
                var date = await dController.GetDate("Category");
                // For example, if the date was saved yesterday at 09:00 and it is now 10:00, more
                // than a day has passed and the data is fetched again; at 08:00 the local copy is
                // used.
                if (date == null || DateTime.Now > date.Value.AddDays(1))
                {
                    await cController.Get();
                    await dController.Save("Category");
                }
                var categories = await cController.GetLocal("Theme");
                
                var themeController = new ThemeController();
                date = await dController.GetDate("Theme");
                if (date == null || DateTime.Now > date.Value.AddDays(1))
                {
                   await themeController.Get();
                    await dController.Save("Theme");
                }
                MainList = await themeController.GetLocal();

                await this.Dispatcher.InvokeAsync(() => {
                    ComboCategory.ItemsSource = categories;
                    ComboCategory.SelectedValuePath = "Id";
                    ComboCategory.DisplayMemberPath = "Name";
                });
                // IsLoad is set once the size-changed handler has paged a non-null MainList, so
                // the paging is not repeated here; if resizing happened before MainList was
                // assigned, it is done here instead.
                if (!IsLoad)
                {
                    await CalculatePaging();
                    await LoadList();
                }
                
            }
            finally
            {
                LoadingHide();
            }
        }

        private async void ListIcons_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LoadingShow();
            Presentation ppmp = null;
            Presentation newPresentation = null;
            CustomLayout pptLayout = null;
            Slide slide1 = null;
            try
            {
                // ContainerFromElement finds the ListBoxItem that holds the clicked element, so a
                // click on empty space gives a null item and nothing is inserted.
                var itemList =
                    ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as
                        ListBoxItem;
                var item = itemList?.Content as EntityView;
                // The ratio comes from the sender's Tag only when the sender is a Panel; otherwise
                // it is empty, and for a FileName of "Blue" the name becomes "Blue_.pptx".
                var ratio = (sender as Panel)?.Tag?.ToString() ?? "";
                if (item != null)
                {
                    var info = await OptionController.GetSettings();
                    // When the limit is exceeded, a modal form owned by the process's main window
                    // is shown and the method returns before any download or PowerPoint work.
                    if (await Option.IsExceed(ModelType.Theme))
                    {
                        var frm = new FormExceedLimit();
                        var helper = new WindowInteropHelper(frm);
                        helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                        frm.MainTitle = "Your " + Option.ExceedType + " Limit Has exceeded";
                        frm.ShowDialog();
                        return;
                    }
                    if (await Option.IsExceed(ModelType.Theme))
                    {
                        ShowMessage(Option.ExceedType + " Limit exceeded!");
                        return;
                    }
                    var factory = new AmazonFactory();
                    // Files are cached in the temp folder under the item and ratio name, so a file
                    // that already exists is reused without calling GetResource.
                    var temp = Option.VectorFolder + "//Temp//";
                    var name = item.FileName + "_" + ratio + ".pptx";
                    string file = Path.Combine(temp, name);
                    if (!File.Exists(file))
                    {
                        file = await factory.GetResource("mellefen/themes", name, info.Name, temp);
                    }
                    // A factory error is only logged; insertion still goes ahead whenever
                    // GetResource returned a path.
                    if (!string.IsNullOrEmpty(factory.Error))
                    {
                        var lController=new LogController();
                        var logLine = "Filenemae:" + name + ", Error:" + factory.Error;
                        await lController.Write(logLine);
                    }
                    if (file != null)
                    {
                            // The theme is opened read-only, as untitled, and without a window, so
                            // that it serves only as the copy source.
                            ppmp= Application.Presentations.Open(file, MsoTriState.msoTrue, MsoTriState.msoTrue, MsoTriState.msoFalse);
                            try
                            {
                                newPresentation = Application.Presentations.Add(MsoTriState.msoTrue);
                                // The last window is activated because ExecuteMso pastes into the
                                // active window, which must be the new presentation.
                                Application.Windows[Application.Windows.Count].Activate();
                                // The slide size is copied first, so the pasted slides keep the
                                // theme's dimensions.
                                newPresentation.PageSetup.SlideHeight = ppmp.PageSetup.SlideHeight;
                                newPresentation.PageSetup.SlideWidth = ppmp.PageSetup.SlideWidth;
                                pptLayout = newPresentation.SlideMaster.CustomLayouts[1];
                                // A placeholder slide on the first layout gives the new
                                // presentation a slide before the paste; it is deleted once the
                                // pasted slides are in.
                                slide1 = newPresentation.Slides.AddSlide(1, pptLayout);
                                // Slide indexes are 1-based, so a theme with 3 slides gives the
                                // range {1, 2, 3}.
                                var rangeList = new List<int>();
                                for (int i = 0; i < ppmp.Slides.Count; i++)
                                {
                                    rangeList.Add(i + 1);
                                }
                                // An empty theme returns here; the finally still closes the
                                // source, and the outer finally releases the COM objects and hides
                                // the loading panel.
                                if (rangeList.Count == 0) return;
                                ppmp.Slides.Range(rangeList.ToArray()).Copy();
                                // Pasting with source formatting keeps the theme's own design
                                // instead of adopting the new presentation's master.
                                Application.CommandBars.ExecuteMso("PasteSourceFormatting");
                            }
                            finally
                            {
                                // The source is closed only after the paste, because the copied
                                // range refers to it, and also when the copy or paste fails.
                                ppmp.Close();
                            }
                            if (newPresentation.Slides.Count > 0)
                            {
                                // The placeholder is selected and then deleted, leaving only the
                                // pasted slides, and the selection is cleared afterwards.
                                slide1.Select();
                                slide1.Delete();
                            }
                            Application.ActiveWindow.Selection.Unselect();
                            var lController=new LimitController();
                            // One use of type Theme is recorded locally, after a successful paste
                            // only.
                            await lController.InsertLocal("Theme");
                        }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, because an exception escaping an async void
                // handler would not be caught by the caller.
                Log.Log.Error(ex, "ListIcons_MouseLeftButtonUp");
            }
            finally
            {
                // Each COM reference is released even on failure, and the source presentation only
                // after the close in the inner finally.
                if (ppmp != null) Marshal.ReleaseComObject(ppmp);
                if (newPresentation != null) Marshal.ReleaseComObject(newPresentation);
                if (pptLayout != null) Marshal.ReleaseComObject(pptLayout);
                if (slide1 != null) Marshal.ReleaseComObject(slide1);
                LoadingHide();
            }
        }
        public void LoadingShow()
        {
            this.Dispatcher.Invoke(() =>
            {
                pnlLoading.Visibility = Visibility.Visible;
            });
        }

        public void LoadingHide()
        {
            this.Dispatcher.Invoke(() =>
            {
                pnlLoading.Visibility = Visibility.Hidden;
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

        /// <summary>
        /// The search reloads MainList from the local store, filtered by text and category, then
        /// returns to the first page.
        /// </summary>
        private async Task Search()
        {
            LoadingShow();
            try
            {
                var themeController = new ThemeController();
                MainList = await themeController.GetLocal(SearchText, CategoryId);
                await CalculatePaging();
                await LoadList();
            }
            finally
            {
                LoadingHide();
            }

        }

        private async void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {

            // Only Enter starts a search; marking it handled stops further processing of the key.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                await Search();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                PnlMessage.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Shows text in the message panel until btnOk hides it again.
        /// </summary>
        public void ShowMessage(string txt)
        {
            this.Dispatcher.Invoke(() =>
            {
                PnlMessage.Visibility = Visibility.Visible;
                TxtMessage.Text = txt;
            });
        }
        #endregion

        #region paging

        private List<PluginEntity> MainList { get; set; }
        private int PageIndex { get; set; }
        private int PageItemCount { get; set; }
        private int PageCount { get; set; }
        /// <summary>
        /// With PageCount 3, moving from index 1 to 2 reaches the last page and disables Next and
        /// Last.
        /// </summary>
        private async void PageBtnNext_OnClick(object sender, RoutedEventArgs e)
        {
            await this.Dispatcher.InvokeAsync(() =>
            {
                PageIndex++;
                if (PageIndex == PageCount - 1)
                {
                    PageBtnNext.IsEnabled = false;
                    PageBtnLast.IsEnabled = false;
                }

                PageBtnPrev.IsEnabled = true;
                PageBtnFirst.IsEnabled = true;
            });
            await LoadList();
        }
        /// <summary>
        /// Going back to index 0 disables Prev and First; Next and Last are always enabled again.
        /// </summary>
        private async void PageBtnPrev_OnClick(object sender, RoutedEventArgs e)
        {
            await this.Dispatcher.InvokeAsync(() =>
            {
                PageIndex--;
                if (PageIndex == 0)
                {
                    PageBtnPrev.IsEnabled = false;
                    PageBtnFirst.IsEnabled = false;
                }

                PageBtnNext.IsEnabled = true;
                PageBtnLast.IsEnabled = true;
            });
            await LoadList();
        }
        private async void PageBtnLast_OnClick(object sender, RoutedEventArgs e)
        {
            await this.Dispatcher.InvokeAsync(() =>
            {
                PageIndex = PageCount - 1;
                PageBtnNext.IsEnabled = false;
                PageBtnLast.IsEnabled = false;
                PageBtnPrev.IsEnabled = true;
                PageBtnFirst.IsEnabled = true;
            });
            await LoadList();
        }
        private async void PageBtnFirst_OnClick(object sender, RoutedEventArgs e)
        {
            await this.Dispatcher.InvokeAsync(() =>
            {
                PageIndex = 0;
                PageBtnPrev.IsEnabled = false;
                PageBtnFirst.IsEnabled = false;
                PageBtnNext.IsEnabled = true;
                PageBtnLast.IsEnabled = true;
            });
            await LoadList();
        }
        /// <summary>
        /// Sizes pages from the list's current layout; for example, a width of 210 gives an item
        /// width of 100, and 10 themes at 4 per page give a PageCount of 3.
        /// </summary>
        public async Task CalculatePaging()
        {
            await this.Dispatcher.InvokeAsync(() =>
            {
                PageIndex = 0;
                double h = ListIcons.ActualHeight;
                double w = ListIcons.ActualWidth;
                double ItemWidth = (w - 10) / 2;
                double ItemHeight = h / ItemWidth;
                // Items per page is the list height divided by the item width, truncated, and at
                // least 1. For example, a height of 450 with an item width of 100 gives 4.
                PageItemCount = Math.Max(1, (int)ItemHeight);
                PageCount = (int)Math.Ceiling((double)MainList.Count / PageItemCount);
                PageBtnPrev.IsEnabled = false;
                PageBtnFirst.IsEnabled = false;
                // Next and Last are enabled only when there is more than one page, and paging
                // always restarts at the first page.
                PageBtnNext.IsEnabled = PageCount > 1;
                PageBtnLast.IsEnabled = PageCount > 1;
            });
        }
        /// <summary>
        /// Shows the slice for the current page; for PageIndex 2 and 4 items per page, it skips 8
        /// and takes up to 4, so a last page may hold fewer.
        /// </summary>
        public async Task LoadList()
        {
            await this.Dispatcher.InvokeAsync(() =>
            {
                int iterator = PageIndex * PageItemCount;
                var elements = MainList.Skip(iterator).Take(PageItemCount).Select(c=>new EntityView(c,ModelType.Theme));
                IconList.Clear();
                foreach (var entityView in elements)
                {
                    IconList.Add(entityView);
                }
                ListIcons.Visibility = Visibility.Visible;
                // The page label is 1-based, so index 0 of 3 pages reads "1/3".
                PageText.Text = string.Format("{0}/{1}", PageIndex + 1, PageCount);
                ListIcons.Focus();
            });
        }
        private bool IsLoad { get; set; }
        /// <summary>
        /// A resize resets to the first page, because the number of items per page depends on the
        /// list's size.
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
