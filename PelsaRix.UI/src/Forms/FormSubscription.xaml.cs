/*
 * Code-behind for a window that shows the saved user's id, the subscription expiry date and the
 * plan name. It also shows daily and monthly use against the plan's caps for four content kinds:
 * template, theme, icon and vector. On load it reads the user from Option.GetSettings, the plan
 * from the static Option.GetLimit and each kind's local counters from LimitController.GetLocal,
 * then fills the text fields. Every field property goes through Dispatcher.Invoke, so it can be
 * used from any thread and blocks until the UI thread has done the work. Two buttons pass web
 * addresses to Process.Start.
 */
using MahApps.Metro.Controls;
using System;
using System.Diagnostics;
using System.Windows;
using PelsaRix.Data.Controller;
using System.Net.NetworkInformation;
using PelsaRix.Data.Entity;
using System.Globalization;

namespace PelsaRix.UI.Forms
{
    /// <summary>
    /// Interaction logic for FormSubscription.xaml
    /// </summary>
    public partial class FormSubscription : MetroWindow
    {
        #region [ Custom Properities ]

        /// <summary>
        /// Each property below wraps one text box's Text in a synchronous Dispatcher.Invoke, which
        /// runs inline when already on the UI thread.
        /// </summary>
        private string UserId
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtUserId.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtUserId.Text = value);
            }
        }
        private string SubType
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtType.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtType.Text = value);
            }
        }
        private string SubDate
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtDate.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtDate.Text = value);
            }
        }
        private string TemplateDayLimit
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtTemplateDay.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtTemplateDay.Text = value);
            }
        }
        private string TemplateMonthLimit
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtTemplateMonth.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtTemplateMonth.Text = value);
            }
        }
        private string ThemeDayLimit
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtThemeDay.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtThemeDay.Text = value);
            }
        }
        private string ThemeMonthLimit
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtThemeMonth.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtThemeMonth.Text = value);
            }
        }
        private string IconDayLimit
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtIconDay.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtIconDay.Text = value);
            }
        }
        private string IconMonthLimit
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtIconMonth.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtIconMonth.Text = value);
            }
        }
        private string VectorDayLimit
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtVectorDay.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtVectorDay.Text = value);
            }
        }
        private string VectorMonthLimit
        {
            get
            {
                return Dispatcher.Invoke(() => this.TxtVectorMonth.Text);
            }
            set
            {
                Dispatcher.Invoke(() => this.TxtVectorMonth.Text = value);
            }
        } 
        #endregion
        public FormSubscription()
        {
            InitializeComponent();
        }
        #region [ Events ] 
        private async void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The panel is shown before the try so the finally always has something to hide; there
            // is no catch, so a failing lookup leaves the later fields unchanged.
            LoadingShow();
            try
            {
                Option option = new Option();
                TblUser info = await option.GetSettings();
                LimitEntity sLimit = await Option.GetLimit();

                // Concatenating with an empty string turns the id into its text form.
                UserId = info.Id + "";
                // Formats as four-digit year, two-digit month and two-digit day joined by dashes;
                // the fixed en-US culture keeps the Gregorian calendar and Latin digits whatever
                // the user's culture is.
                SubDate = info.SubscriptionDate.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
                SubType = sLimit.Name;

                // The plan supplies the caps while each GetLocal call supplies the counted use for
                // one kind, so the key passed must match the sLimit member read just after it.
                LimitController controller = new LimitController();
                LimitDbEntity limit = await controller.GetLocal("Template");
                // A cap of -1 shows "Unlimited"; otherwise the text is used/cap, with 0 used when
                // no local record exists, e.g. DailyCount 3 with daily 10 gives 3/10, and no
                // record gives 0/10.
                TemplateDayLimit = sLimit.Template.daily == -1 ? "Unlimited" : $"{ limit?.DailyCount ?? 0}/{sLimit.Template.daily}";
                TemplateMonthLimit = sLimit.Template.monthly == -1 ? "Unlimited" : $"{ limit?.MonthlyCount ?? 0}/{sLimit.Template.monthly}";

                // The limit variable is reused, so each pair of fields reads only the record
                // fetched just before it.
                limit = await controller.GetLocal("Theme");
                ThemeDayLimit = sLimit.Themes.daily == -1 ? "Unlimited" : $"{ limit?.DailyCount ?? 0}/{sLimit.Themes.daily}";
                ThemeMonthLimit = sLimit.Themes.monthly == -1 ? "Unlimited" : $"{ limit?.MonthlyCount ?? 0}/{sLimit.Themes.monthly}";

                limit = await controller.GetLocal("Icon");
                IconDayLimit = sLimit.Icons.daily == -1 ? "Unlimited" : $"{ limit?.DailyCount ?? 0}/{sLimit.Icons.daily}";
                IconMonthLimit = sLimit.Icons.monthly == -1 ? "Unlimited" : $"{ limit?.MonthlyCount ?? 0}/{sLimit.Icons.monthly}";

                limit = await controller.GetLocal("Vector");
                VectorDayLimit = sLimit.Vector.daily == -1 ? "Unlimited" : $"{ limit?.DailyCount ?? 0}/{sLimit.Vector.daily}";
                VectorMonthLimit = sLimit.Vector.monthly == -1 ? "Unlimited" : $"{ limit?.MonthlyCount ?? 0}/{sLimit.Vector.monthly}";
            }
            finally
            {
                LoadingHide();
            }
        }
        /// <summary>
        /// Passes the account sign-up address to Process.Start.
        /// </summary>
        private void BtnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.vendor.example/account/signup");
        } 
        #endregion
        #region [ Methods ] 
        /// <summary>
        /// Both loading methods marshal to the UI thread and only toggle the panel's visibility; no
        /// caption is set here.
        /// </summary>
        public void LoadingShow()
        {
            Dispatcher.Invoke(() =>
            {
                this.pnlLoading.Visibility = Visibility.Visible;
            });
        }
        public void LoadingHide()
        {
            Dispatcher.Invoke(() =>
            {
                this.pnlLoading.Visibility = Visibility.Hidden;
            });
        } 
        #endregion
        #region [ Events ] 
        /// <summary>
        /// Despite its name, this handler opens the account payment-history address and does not
        /// close the window.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.vendor.example/account/member/payment-history");
        } 
        #endregion
    }
}
