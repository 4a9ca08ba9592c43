/*
 * Shows a paged grid of icons inside PowerPoint, lets the user filter it by search text and
 * category, and inserts a clicked icon into the active slide. On load, categories and icons are
 * refreshed from the server into local storage when their last saved date is missing or over a day
 * old, then read back locally. MainList holds the current filtered result; CalculatePaging sizes a
 * page from the list's actual size and resets to the first page, and LoadList then copies that
 * page into IconList, which is bound to the list. The page buttons move PageIndex and reload. A
 * click checks the usage limit, downloads the icon file if it is not cached, and either replaces
 * selected icons or adds a centred picture.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using MahApps.Metro.Controls;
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
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;
using DataType = PelsaRix.Data.Entity.ModelType;
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using PelsaRix.UI.Forms;
using PelsaRix.UI.Utilities;

namespace PelsaRix.UI.Controls
{
    /// <summary>
    /// Interaction logic for UserControlIcons.xaml
    /// </summary>
    public partial class UserControlIcons : UserControl
    {
        #region Property

        private Option OptionController { get; set; }
        /// <summary>
        /// The PowerPoint host application, read on every insertion for the active window,
        /// selection, slide and page setup.
        /// </summary>
        private Application Application { get; set; }
        /// <summary>
        /// Bound as the list's ItemsSource in the constructor; LoadList clears and refills this
        /// same instance so the list updates through collection change notifications.
        /// </summary>
        private ObservableCollection<EntityView> IconList { get; set; }

        /// <summary>
        /// Reads and writes go through Dispatcher.Invoke, so the property can be used from any
        /// thread; Search reads it as the text filter.
        /// </summary>
        public string SearchText
        {
            get
            {
                return Dispatcher.Invoke(() => txtSearch.Text);
            }
            set
            {
                Dispatcher.Invoke(() => txtSearch.Text = value);
            }
        }
        /// <summary>
        /// Returns 0 when nothing is selected or the item is not a CategoryEntity; Search passes
        /// the value straight to GetLocal.
        /// </summary>
        public int CategoryId
        {
            get
            {
                return Dispatcher.Invoke(() => {
                    var c = ComboCategory.SelectedItem as CategoryEntity;
                    if (c != null) return c.Id;
                    return 0;
                });
            }
        }

        #endregion

        #region Constructor

        public UserControlIcons(Application app)
        {
            InitializeComponent();

            Application = app;
            OptionController = new Option();

            PageIndex = 0;
            // The list stays hidden until LoadList first fills a page.
            ListIcons.Visibility = Visibility.Hidden;
            IconList = new ObservableCollection<EntityView>();
            ListIcons.ItemsSource = IconList;
        }

        #endregion

        #region Event Handler
        
        /// <summary>
        /// A refresh runs only when the stored date is missing or more than one day old: with a
        /// save at 09:00 Monday, a load at 08:00 Tuesday uses local data and one at 09:01 Tuesday
        /// downloads again. The date is saved only after the download awaits without throwing, so a
        /// failed download is retried on the next load.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadingShow();
            try
            {
                var dController = new DateController();
                var cController = new CategoryController();

                var d = await dController.GetDate("Category");
                if (!d.HasValue || DateTime.Now > d.Value.AddDays(1))
                {
                    //load category from server to local
                    await cController.Get();
                    await dController.Save("Category");
                }

                //load category from local
                var categories = await cController.GetLocal("Icon");

                var iconController = new IconController();
                 d = await dController.GetDate("Icon");
                if (!d.HasValue || DateTime.Now > d.Value.AddDays(1))
                {
                    //load icons from server
                    await iconController.Get(null);

                    await dController.Save("Icon");
                }

                //load all icons from local
                MainList = await iconController.GetLocal(null, 0);

                await Dispatcher.InvokeAsync(
                    delegate
                    {
                        ComboCategory.ItemsSource = categories;
                        ComboCategory.SelectedValuePath = "Id";
                        ComboCategory.DisplayMemberPath = "Name";
                    });

                // IsLoad is set after a size change has already paged a loaded list, so paging is
                // not repeated here; if the size change came before MainList existed, this call
                // does it.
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
            try
            {
                // Finds the ListBoxItem under the click from the original source; a click on empty
                // space gives null and the handler does nothing.
                var itemList = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
                var item = itemList?.Content as EntityView;
                if (item != null)
                {
                    // check settings
                    var info = await OptionController.GetSettings();

                    //check exceed limit
                    if (await Data.Controller.Option.IsExceed(DataType.Icon))
                    {
                        // The dialog's owner is the process main window handle, and returning here
                        // stops any download or insertion.
                        var form = new FormExceedLimit();
                        var helper = new WindowInteropHelper(form);
                        helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                        form.MainTitle = "Your " + Data.Controller.Option.ExceedType + " Limit Has exceeded";
                        form.ShowDialog();
                        return;
                    }
                    
                    var factory = new AmazonFactory();

                    var temp = Data.Controller.Option.IconFolder + @"//Temp//";
                    var name = item.FileName;
                    var file = Path.Combine(temp, name);

                    // A file already in the temp folder is reused; only a missing one is
                    // downloaded.
                    if (!File.Exists(file))
                    {
                        file = await factory.GetResource("mellefen/icons", name, info.Name, temp);
                    }

                    // A download error is only logged; insertion still goes ahead whenever a file
                    // path came back.
                    if (!string.IsNullOrEmpty(factory.Error))
                    {
                        var lController = new LogController();
                        var logLine = "Filenemae:" + name + ", Error:" + factory.Error;
                        await lController.Write(logLine);
                    }

                    // With no file path, nothing is inserted and no usage is recorded.
                    if (file != null)
                    {
                        Slide slide = Application.ActiveWindow.View.Slide;

                        var prs = Application.ActivePresentation;

                        var hasShapes = false;

                        IEnumerable<Shape> selectedShapes = null;

                        // Any exception while reading the selection leaves hasShapes false, so the
                        // icon is added centred instead.
                        try
                        {
                            if (Application.ActiveWindow?.Selection?.Type == PpSelectionType.ppSelectionShapes)
                            {
                                if (Application.ActiveWindow?.Selection?.ShapeRange != null)
                                {
                                    // Only selected shapes this panel created are replaced,
                                    // identified by the "Mellefen_Icons" name prefix. Other
                                    // selected shapes are ignored.
                                    selectedShapes =
                                        Application.ActiveWindow?.Selection?.ShapeRange?.Cast<Shape>()
                                            .Where(c => c.Name.StartsWith("Mellefen_Icons"));
                                    // Any() runs the deferred query once, and the foreach below
                                    // runs it again over the ShapeRange.
                                    hasShapes = selectedShapes.Any();
                                }
                            }
                        }
                        catch (Exception)
                        {
                            //Do nothing
                        }

                        if (hasShapes)
                        {
                            foreach (var shape in selectedShapes)
                            {
                                // Each replacement picture takes the old shape's left, top, width
                                // and height, so it lands exactly where the selected icon was.
                                var pic = slide.Shapes.AddPicture(file,
                                    MsoTriState.msoFalse,
                                    MsoTriState.msoTrue,
                                    shape.Left,
                                    shape.Top,
                                    shape.Width,
                                    shape.Height);
                                // The name prefix is what the selection filter above looks for, so
                                // this picture can itself be replaced later.
                                pic.Name = $"Mellefen_Icons_{DateTime.Now.ToFileTime()}";
                                pic.Title = shape.Title;

                                pic.Fill.BackColor = shape.Fill.BackColor;
                                pic.Fill.ForeColor = shape.Fill.ForeColor;

                                // The original is deleted only after its position, size, title and
                                // fill colours have been copied, and its COM reference is released
                                // afterwards.
                                shape.Delete();

                                Marshal.ReleaseComObject(shape);
                            }
                            Marshal.ReleaseComObject(prs);
                            Marshal.ReleaseComObject(slide);
                        }
                        else
                        {
                            // The picture is 250 by 250 points, so its corner is offset by half of
                            // that: on a 960 by 540 slide the left is 480 − 125 = 355 and the top
                            // is 270 − 125 = 145.
                            var sldHeight = prs.PageSetup.SlideHeight;
                            var sldWidth = prs.PageSetup.SlideWidth;

                            var w = sldWidth*0.5f - 125;
                            var h = sldHeight*0.5f - 125;

                            var pic = slide.Shapes.AddPicture(file,
                                MsoTriState.msoFalse,
                                MsoTriState.msoTrue,
                                w,
                                h,
                                250,
                                250);
                            pic.Name = $"Mellefen_Icons_{DateTime.Now.ToFileTime()}";

                            Marshal.ReleaseComObject(prs);
                            Marshal.ReleaseComObject(slide);
                        }
                        
                        // One insertion is recorded per click, even when several selected shapes
                        // were replaced.
                        var lController = new LimitController();
                        await lController.InsertLocal("Icon");
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, because an async void handler has no
                // caller to receive it.
                Log.Log.Error(ex , "ListIcons_MouseLeftButtonUp");
            }
            finally
            {
                LoadingHide();
            }
        }
        /// <summary>
        /// Both overlay methods marshal through Dispatcher.Invoke, so background continuations can
        /// call them.
        /// </summary>
        public void LoadingShow()
        {
            Dispatcher.Invoke(
                delegate
                {
                    pnlLoading.Visibility = Visibility.Visible;
                });
        }
        public void LoadingHide()
        {
            Dispatcher.Invoke(
                delegate
                {
                    pnlLoading.Visibility = Visibility.Hidden;
                });
        }
        
        #endregion

        #region Search Area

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
            // Only Return starts a search; marking the event handled stops further processing of
            // that key.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                await Search();
            }
        }
        /// <summary>
        /// Reloads MainList from local storage with the current text and category, then recomputes
        /// paging, which returns to the first page, before showing it.
        /// </summary>
        private async Task Search()
        {
            LoadingShow();
            try
            {
                var iconController = new IconController();
                MainList = await iconController.GetLocal(SearchText, CategoryId);

                await CalculatePaging();
                await LoadList();
            }
            finally
            {
                LoadingHide();
            }
        }

        #endregion
        
        #region Message Notfication Area
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(
                delegate
                {
                    PnlMessage.Visibility = Visibility.Hidden;
                });
        }
        /// <summary>
        /// Shows the message panel with the given text until the OK button hides it.
        /// </summary>
        public void ShowMessage(string txt)
        {
            Dispatcher.Invoke(
                delegate
                {
                    PnlMessage.Visibility = Visibility.Visible;
                    TxtMessage.Text = txt;
                });
        }
        #endregion

        #region Paging
        /// <summary>
        /// PageIndex is zero-based; PageCount is derived from MainList and PageItemCount in
        /// CalculatePaging.
        /// </summary>
        private int PageIndex { get; set; }
        private int PageItemCount { get; set; }
        private int PageCount { get; set; }

        /// <summary>
        /// Null until the first load completes, which the size-change handler checks before paging.
        /// </summary>
        private List<PluginEntity> MainList { get; set; }
        /// <summary>
        /// The handlers do no bounds checks; disabling Next and Last once PageIndex reaches
        /// PageCount − 1 is what keeps the index in range.
        /// </summary>
        private async void PageBtnNext_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(delegate
            {
                PageIndex++;
                if (PageIndex == PageCount -1)
                {
                    PageBtnLast.IsEnabled = PageBtnNext.IsEnabled = false;
                }
                PageBtnFirst.IsEnabled = PageBtnPrev.IsEnabled = true;
            });

            await LoadList();
        }
        /// <summary>
        /// Reaching index 0 disables First and Prev, which keeps the index from going negative.
        /// </summary>
        private async void PageBtnPrev_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(delegate
            {
                PageIndex--;
                if (PageIndex == 0)
                {
                    PageBtnFirst.IsEnabled = PageBtnPrev.IsEnabled = false;
                }
                PageBtnLast.IsEnabled = PageBtnNext.IsEnabled = true;
            });

            await LoadList();
        }
        /// <summary>
        /// Jumps to the last index, PageCount − 1.
        /// </summary>
        private async void PageBtnLast_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(delegate
            {
                PageIndex = PageCount - 1;
                PageBtnLast.IsEnabled = PageBtnNext.IsEnabled = false;
                PageBtnFirst.IsEnabled = PageBtnPrev.IsEnabled = true;
            });

            await LoadList();
        }
        private async void PageBtnFirst_OnClick(object sender, RoutedEventArgs e)
        {
            await Dispatcher.InvokeAsync(delegate
            {
                PageIndex = 0;
                PageBtnFirst.IsEnabled = PageBtnPrev.IsEnabled = false;
                PageBtnLast.IsEnabled = PageBtnNext.IsEnabled = true;
            });

            await LoadList();
        }
        /// <summary>
        /// The grid is five columns wide: cell size a = (w − 10) / 5 and rows b = (h − 5) / a. For
        /// a 510 by 405 list, a = 100 and b = 4, giving 20 icons per page, and 47 icons give
        /// ceil(47 / 20) = 3 pages. MainList must already be set.
        /// </summary>
        public async Task CalculatePaging()
        {
            await Dispatcher.InvokeAsync(delegate
            {
                PageIndex = 0;
                var h = ListIcons.ActualHeight;
                var w = ListIcons.ActualWidth;
                var a = (w - 10)/5;
                var b = (h - 5)/a;
                // A list with no height yet or too small for a row still shows one row.
                PageItemCount = Math.Max(1, (int) b)*5;
                PageCount = (int) Math.Ceiling((double) MainList.Count/PageItemCount);

                PageBtnPrev.IsEnabled = PageBtnFirst.IsEnabled = false;
                // Next and Last are enabled only when there is more than one page; an empty result
                // gives PageCount 0 with all four buttons off.
                PageBtnNext.IsEnabled = PageBtnLast.IsEnabled = PageCount > 1;
            });
        }
        /// <summary>
        /// Runs on the UI thread because it changes the bound collection and controls.
        /// </summary>
        public async Task LoadList()
        {
            await Dispatcher.InvokeAsync(delegate
            {
                // During a resize that keeps the same page size, the page already shown is left as
                // it is.
                if (IsResize && OldCount == PageItemCount)
                {

                }
                else
                {
                    // With PageIndex 2 and 20 per page, this skips 40 and takes up to 20, so 47
                    // icons show items 41 to 47 (seven icons).
                    var skip = PageIndex * PageItemCount;
                    var entities =
                        MainList.Skip(skip)
                            .Take(PageItemCount)
                            .Select(c => new EntityView(c, DataType.Icon));
                    IconList.Clear();
                    foreach (var item in entities)
                    {
                        IconList.Add(item);
                    }
                    ListIcons.Visibility = Visibility.Visible;
                    // The display is one-based, so the last of three pages reads 3/3.
                    PageText.Text = $"{PageIndex + 1}/{PageCount}";
                    ListIcons.Focus();
                }
                
            });
            
        }

        private bool IsLoad { get; set; }
        private bool IsResize { get; set; }
        private int OldCount { get; set; }
        /// <summary>
        /// The page size depends on the list's actual size, so any resize recomputes paging and
        /// reloads.
        /// </summary>
        private async void ListIcons_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (MainList != null)
            {
                IsResize = true;
                // PageItemCount is always at least 5, so −1 never matches it. That forces a reload
                // when the user was past page one, since CalculatePaging has just reset PageIndex
                // to 0.
                OldCount = PageIndex != 0 ? -1 : PageItemCount;
                await CalculatePaging();
                await LoadList();
                IsLoad = true;
                IsResize = false;
            }
        }
        #endregion
    }
}
