/*
 * A WPF control hosted in PowerPoint that lists templates in pages and puts a chosen one into the
 * active presentation. On load it refreshes categories and templates through the controllers when
 * their stored date is missing or more than a day old, then reads the local lists and keeps the
 * templates in MainList. Search, a category change or the Enter key replace MainList with a
 * filtered local query. Each new list or size change runs CalculatePaging and then LoadList, which
 * fills IconList with one page; that order matters because LoadList reads the PageItemCount and
 * PageCount values that CalculatePaging sets. Two download handlers pick a 16x9 or 4x3 file from
 * the slide size, reuse a cached copy or fetch one, add its slides, and record the use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using PelsaRix.UI.Forms;
using PelsaRix.UI.Utilities;
using PelsaRix.Log;

namespace PelsaRix.UI.Controls
{
    /// <summary>
    /// Interaction logic for UserControlTemplate.xaml
    /// </summary>
    public partial class UserControlTemplate : UserControl
    {
        /// <summary>
        /// Instance used only for GetSettings; the limit check, exceed type and template folder
        /// come from static members of Option.
        /// </summary>
        private Option OptionController { get; set; }
        /// <summary>
        /// PowerPoint instance passed to the constructor; both download handlers read and change
        /// its ActivePresentation.
        /// </summary>
        private Microsoft.Office.Interop.PowerPoint.Application Application { get; set; }
        /// <summary>
        /// Bound once as ItemsSource of ListIcons in the constructor, so LoadList clears and
        /// refills this same instance rather than replacing it.
        /// </summary>
        private ObservableCollection<EntityView> IconList { get; set; }

        /// <summary>
        /// Reads and writes go through Dispatcher.Invoke, so callers off the UI thread can use it;
        /// Search passes it as the filter text.
        /// </summary>
        public string SearchText
        {
            get { return Dispatcher.Invoke(() => { return txtSearch.Text; }); }
            set { Dispatcher.Invoke(() => { txtSearch.Text = value; }); }
        }

        /// <summary>
        /// Gives the Id of the selected CategoryEntity, or 0 when nothing is selected or the item
        /// is not a CategoryEntity; 0 is also what the load path passes with a null text.
        /// </summary>
        public int CategoryId
        {
            get
            {
                return Dispatcher.Invoke(() =>
                {
                    CategoryEntity c = ComboCategory.SelectedItem as CategoryEntity;
                    if (c != null) return c.Id;
                    return 0;
                });
            }
        }

        /// <summary>
        /// The list stays hidden until the first LoadList makes it visible.
        /// </summary>
        public UserControlTemplate(Microsoft.Office.Interop.PowerPoint.Application app)
        {
            InitializeComponent();
            Application = app;
            OptionController = new Option();
            PageIndex = 0;
            ListIcons.Visibility = Visibility.Hidden;
            IconList = new ObservableCollection<EntityView>();
            ListIcons.ItemsSource = IconList;

        }

        /// <summary>
        /// Exceptions are not caught here; the finally block only makes sure the loading overlay is
        /// hidden again.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
            LoadingShow();
            try
            {
                DateController dController = new DateController();
                CategoryController cController = new CategoryController();
                DateTime? date = await dController.GetDate("Category");
                
                // Example: if the stored date is 10:00 yesterday, at 10:01 today Now is later than
                // date plus one day, so Get and Save run; at 09:59 the local data is used as is.
                if (date == null || DateTime.Now > date.Value.AddDays(1))
                {
                    await cController.Get();
                    await dController.Save("Category");
                }
                // Read after the possible refresh, so the combo shows the newest local categories.
                List<CategoryEntity> categories = await cController.GetLocal("Template");
                TemplateController templateController=new TemplateController();
                date = await dController.GetDate("Template");
                
                if (date == null|| DateTime.Now > date.Value.AddDays(1))
                {
                    await templateController.Get();
                    await dController.Save("Template");
                }
                // Must be set before CalculatePaging, which divides MainList.Count, and before any
                // size change can page the list.
                MainList = await templateController.GetLocal(null, 0);
                await Dispatcher.InvokeAsync(() =>
                {
                    ComboCategory.ItemsSource = categories;
                    // The combo's value and text map to the Id and Name of each CategoryEntity.
                    ComboCategory.SelectedValuePath = "Id";
                    ComboCategory.DisplayMemberPath = "Name";

                });
                // IsLoad is set once ListIcons_OnSizeChanged has paged MainList; that can only
                // happen after MainList is assigned above, and in that case a second paging pass
                // is skipped.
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

        /// <summary>
        /// Any category change reruns the search with the current text.
        /// </summary>
        private async void ComboCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await Search();
        }

        private async void BtnSearch_Click(object sender, MouseButtonEventArgs e)
        {
            await Search();
        }

        /// <summary>
        /// Shows the pnlLoading overlay through Dispatcher.Invoke so any thread can call it; every
        /// async handler pairs it with LoadingHide in a finally block.
        /// </summary>
        public void LoadingShow()
        {
            Dispatcher.Invoke(() =>
            {
                pnlLoading.Visibility = Visibility.Visible;
            });
        }

        public void LoadingHide()
        {
            Dispatcher.Invoke(() =>
            {
                pnlLoading.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Hides the panel that ShowMessage makes visible.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                PnlMessage.Visibility = Visibility.Hidden;
            });
        }

        public void ShowMessage(string txt)
        {
            Dispatcher.Invoke(() =>
            {
                PnlMessage.Visibility = Visibility.Visible;
                TxtMessage.Text = txt;
            });
        }

        private async void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Return starts a search; setting Handled stops further handling of that key.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                await Search();
            }
        }

        /// <summary>
        /// search templates
        /// </summary>
        /// <returns></returns>
        private async Task Search()
        {
            
            // CalculatePaging resets PageIndex to 0, so every search result starts on the first
            // page.
            LoadingShow();
            try
            {
                TemplateController templateController = new TemplateController();
                MainList = await templateController.GetLocal(SearchText, CategoryId);
                await CalculatePaging();
                await LoadList();
            }
            finally
            {
                LoadingHide();
            }

        }

        /// <summary>
        /// Download template and insert its slides
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnDownloadClient_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)//Client
        {
            LoadingShow();
            try
            {
                // ContainerFromElement finds the ListBoxItem around the clicked element; a click
                // outside an item gives null, and nothing is downloaded.
                ListBoxItem itemList = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
                EntityView item = itemList?.Content as EntityView;
                if (item != null)
                {
                    TblUser info = await OptionController.GetSettings();
                    // When the limit is exceeded, a modal dialog owned by the process main window
                    // is shown and the handler returns before any download; the finally block
                    // still hides the overlay.
                    if (await Option.IsExceed(ModelType.Template))
                    {
                        FormExceedLimit frm = new FormExceedLimit();
                        WindowInteropHelper helper = new WindowInteropHelper(frm);
                        helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                        frm.MainTitle = "Your " + Option.ExceedType + " Limit Has exceeded";
                        frm.ShowDialog();
                        return;
                    }
                    float height = Application.ActivePresentation.PageSetup.SlideHeight;
                    float width = Application.ActivePresentation.PageSetup.SlideWidth;
                    float fRatio = 0;
                    string ratio;
                    // Example: 960x540 gives 1.78, above 1.5, so 16x9; 720x540 gives 1.33, so 4x3;
                    // a square or portrait slide is treated as 16x9.
                    if (width > height)
                    {
                        fRatio = width / height;
                        if (fRatio > 1.5)
                            ratio = "16x9";
                        else
                            ratio = "4x3";
                    }
                    else
                    {
                        ratio = "16x9";
                    }

                    string temp = Option.TemplateFolder + "//Temp//";
                    // Example: FileName "abc" with ratio 16x9 gives "abc_16x9.pptx" in the Temp
                    // folder; if that file exists it is used without any download.
                    string name = item.FileName + "_" + ratio + ".pptx";
                    string file = Path.Combine(temp, name);

                    AmazonFactory factory=new AmazonFactory();
                    if (!File.Exists(file))
                    {
                        // The path returned here replaces file; slides are inserted below only
                        // when it is not null.
                        file = await factory.GetResource("mellefen/templates", name, info.Name, temp);
                    }
                    // The factory's error text is written to the log together with the requested
                    // file name.
                    if (!string.IsNullOrEmpty(factory.Error))
                    {
                        LogController lController=new LogController();
                        string logLine = "Filenemae:" + name + ", Error:" + factory.Error;
                        await lController.Write(logLine);
                    }
                    if (file != null)
                    {
                        int count = Application.ActivePresentation.Slides.Count;
                        // Index is the current slide count, so the template slides go after the
                        // last slide; with an empty presentation they start at the beginning.
                        Application.ActivePresentation.Slides.InsertFromFile(file, count, 1, -1);
                        LimitController lController = new LimitController();
                        // Use is recorded only after the insert, and this is what the limit check
                        // counts.
                        await lController.InsertLocal("Template");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the handler name and are not shown to the user.
                Log.Log.Error(ex, "BtnDownloadClient_OnMouseLeftButtonUp");
            }
            finally
            {
                LoadingHide();
            }
        }


        /// <summary>
        /// Download template and paste its slides with source formatting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnDownloadServer_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)//Server
        {
            LoadingShow();
            try
            {
                ListBoxItem itemList = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
                EntityView item = itemList?.Content as EntityView;
                if (item != null)
                {
                    TblUser info = await OptionController.GetSettings();
                    if (await Option.IsExceed(ModelType.Template))
                    {
                        FormExceedLimit frm = new FormExceedLimit();
                        WindowInteropHelper helper = new WindowInteropHelper(frm);
                        helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                        frm.MainTitle = "Your " + Option.ExceedType + " Limit Has exceeded";
                        frm.ShowDialog();
                        return;
                    }
                    float height = Application.ActivePresentation.PageSetup.SlideHeight;
                    float width = Application.ActivePresentation.PageSetup.SlideWidth;
                    float fRatio = 0;
                    string ratio;
                    if (width > height)
                    {
                        fRatio = width / height;
                        if (fRatio > 1.5)
                            ratio = "16x9";
                        else
                            ratio = "4x3";
                    }
                    else
                    {
                        ratio = "16x9";
                    }

                    string temp = Option.TemplateFolder + "//Temp//";
                    string name = item.FileName + "_" + ratio + ".pptx";
                    string file = Path.Combine(temp, name);
                    AmazonFactory factory = new AmazonFactory();
                    if (!File.Exists(file))
                    {
                        file = await factory.GetResource("mellefen/templates", name, info.Name, temp);
                    }
                    if (!string.IsNullOrEmpty(factory.Error))
                    {
                        LogController lController=new LogController();
                        string logLine = "Filenemae:" + name + ", Error:" + factory.Error;
                        await lController.Write(logLine);
                    }
                    if (file != null)
                    {
                        // Opened read-only, untitled and without a window, so the user sees no
                        // second presentation.
                        Presentation ppmp = Application.Presentations.Open(file, MsoTriState.msoTrue, MsoTriState.msoTrue, MsoTriState.msoFalse);
                        try
                        {
                            List<int> rangeList = new List<int>();
                            for (int i = 0; i < ppmp.Slides.Count; i++)
                            {
                                // Slide numbers are 1-based; a file with 3 slides gives {1, 2, 3}.
                                rangeList.Add(i + 1);
                            }
                            // An empty file returns here before Copy; the presentation opened above
                            // is closed either way.
                            if (rangeList.Count == 0) return;
                            // The copy goes to the clipboard and PasteSourceFormatting pastes into
                            // the active window, so whatever was on the clipboard is replaced.
                            ppmp.Slides.Range(rangeList.ToArray()).Copy();
                            Application.CommandBars.ExecuteMso("PasteSourceFormatting");
                        }
                        finally
                        {
                            // In a finally block so the hidden presentation is closed even when
                            // the copy or the paste throws.
                            ppmp.Close();
                        }
                        // Reached only for a file with slides, since the empty case returns inside
                        // the try.
                        LimitController lController = new LimitController();
                        await lController.InsertLocal("Template");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "BtnDownloadServer_OnMouseLeftButtonUp");
            }
            finally
            {
                LoadingHide();
            }




        }




        /// <summary>
        /// Full result set of the last load or search; pages are views over it.
        /// </summary>
        private List<PluginEntity> MainList { get; set; }
        /// <summary>
        /// Zero-based index of the page shown; PageText adds one.
        /// </summary>
        private int PageIndex { get; set; }
        private int PageItemCount { get; set; }
        private int PageCount { get; set; }

        /// <summary>
        /// Example: PageCount 3 and PageIndex 1 becomes 2, which equals PageCount - 1, so Next and
        /// Last are disabled; the index stays in range only through these enabled states.
        /// </summary>
        private async void PageBtnNext_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                PageIndex++;
                if (PageIndex == PageCount - 1)
                {
                    PageBtnNext.IsEnabled = PageBtnLast.IsEnabled = false;
                }
                PageBtnPrev.IsEnabled = PageBtnFirst.IsEnabled = true;

            });
            await LoadList();

        }

        /// <summary>
        /// Mirror of Next: reaching index 0 disables Prev and First, and any step back enables Next
        /// and Last.
        /// </summary>
        private async void PageBtnPrev_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                PageIndex--;
                if (PageIndex == 0)
                {
                    PageBtnPrev.IsEnabled = PageBtnFirst.IsEnabled = false;
                }
                PageBtnNext.IsEnabled = PageBtnLast.IsEnabled = true;


            });
            await LoadList();

        }

        /// <summary>
        /// Jumps to the final page and sets the buttons as if Next had reached it.
        /// </summary>
        private async void PageBtnLast_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                PageIndex = PageCount - 1;
                PageBtnNext.IsEnabled = PageBtnLast.IsEnabled = false;
                PageBtnPrev.IsEnabled = PageBtnFirst.IsEnabled = true;

            });
            await LoadList();

        }

        /// <summary>
        /// Jumps to page 0 with the same button states CalculatePaging sets.
        /// </summary>
        private async void PageBtnFirst_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                PageIndex = 0;
                PageBtnPrev.IsEnabled = PageBtnFirst.IsEnabled = false;
                PageBtnNext.IsEnabled = PageBtnLast.IsEnabled = true;

            });
            await LoadList();

        }

        /// <summary>
        /// Example: a 210 wide, 500 high list gives an item size of 100 and 5 items a page; 12
        /// templates give PageCount = ceil(12 / 5) = 3. An empty MainList gives PageCount 0, and
        /// Next and Last stay disabled.
        /// </summary>
        public async Task CalculatePaging()
        {
            await Dispatcher.InvokeAsync(() =>
            {
                PageIndex = 0;
                double height = ListIcons.ActualHeight;
                double width = ListIcons.ActualWidth;
                double itemSize = ((width - 10) / 2);
                double lineCount = height / itemSize;
                // A list shorter than one item still shows one item a page.
                PageItemCount = Math.Max(1, (int)lineCount);
                PageCount = (int)Math.Ceiling((double)MainList.Count / PageItemCount);
                PageBtnPrev.IsEnabled = PageBtnFirst.IsEnabled = false;
                PageBtnNext.IsEnabled = PageBtnLast.IsEnabled = PageCount > 1;

            });
        }

        /// <summary>
        /// Runs on the dispatcher because it changes the bound collection and controls.
        /// </summary>
        public async Task LoadList()
        {
            await Dispatcher.InvokeAsync(() =>
            {
                // Example: PageIndex 2 with 5 items a page skips 10 and takes at most 5, so 12
                // templates show items 11 and 12.
                int skipSize = PageIndex * PageItemCount;
                IEnumerable<EntityView> viewList = MainList.Skip(skipSize).Take(PageItemCount).Select(c => new EntityView(c,ModelType.Template));

                IconList.Clear();
                foreach (EntityView c in viewList)
                {
                    IconList.Add(c);
                }
                ListIcons.Visibility = Visibility.Visible;
                // Shows a 1-based page number over the page count, such as "3/3".
                PageText.Text = string.Format("{0}/{1}", PageIndex + 1, PageCount);
                ListIcons.Focus();


            });
        }

        /// <summary>
        /// Set after a size change has paged the list, so the load handler does not page it again.
        /// </summary>
        private bool IsLoad { get; set; }

        /// <summary>
        /// A resize recalculates the page size and goes back to the first page; it does nothing
        /// until MainList has been loaded.
        /// </summary>
        private async void ListIcons_OnSizeChanged(object sender, SizeChangedEventArgs e)//Pagin
        {
            if (MainList != null)
            {
                await CalculatePaging();
                await LoadList();
                IsLoad = true;
            }
        }
    }
}
