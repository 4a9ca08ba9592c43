/*
 * Code-behind for a sign-in window that checks the name and password fields, calls
 * AccountController.Login, and sorts the result into one of three outcomes: an error message, an
 * upgrade prompt when the subscription is missing or expired, or a completed sign-in. A completed
 * sign-in logs the event, writes the account login to Option.js under Option.BaseFolder, saves a
 * TblUser built from the account through the Option instance, and closes the window. The logout
 * path clears the saved settings and resets the form. ShowLogout swaps the buttons for that path,
 * and UI changes are wrapped in Dispatcher.Invoke.
 */
using MahApps.Metro.Controls;
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using PelsaRix.Log;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;

namespace PelsaRix.UI.Forms
{
    /// <summary>
    /// Interaction logic for FormLogin.xaml
    /// </summary>
    public partial class FormLogin : MetroWindow
    {
        #region [ Properities ]
        public string Username
        {
            get
            {
                return this.TxtName.Text;
            }
            set
            {
                this.TxtName.Text = value;
            }
        }
        public string Password
        {
            get
            {
                return this.TxtPassword.Password;
            }
            set
            {
                this.TxtPassword.Password = value;
            }
        }
        /// <summary>
        /// Reads and writes the error text block's Text; setting it replaces the block's inlines,
        /// so clearing it also removes an upgrade hyperlink left by an earlier attempt.
        /// </summary>
        public string Error
        {
            get
            {
                return this.TxtError.Text;
            }
            set
            {
                this.TxtError.Text = value;
            }
        }
        /// <summary>
        /// Public flag set to true by the logout handler and never reset in this class.
        /// </summary>
        public bool IsLogout { get; set; }
        /// <summary>
        /// One settings store shared by the save after sign-in and the clear on logout.
        /// </summary>
        private Option OptionController { get; set; }
        #endregion
        #region [ C'str ]
        public FormLogin()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            OptionController = new Option();
        }
        #endregion
        #region [ Event ]
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.vendor.example/account/signup/");
        }
        #endregion
        #region [ Methods ]
        public void ShowLogout()
        {
            this.BtnLogin.Visibility = Visibility.Hidden;
            this.BtnLogOut.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Runs synchronously on the UI thread; the text defaults to empty, so a bare call shows
        /// the panel with no caption.
        /// </summary>
        public void LoadingShow(string txt = "")
        {
            Dispatcher.Invoke(() =>
            {
                LoadingPanel.Visibility = Visibility.Visible;
                LoadingText.Text = txt;
            });
        }
        public void LoadingHide()
        {
            Dispatcher.Invoke(() =>
            {
                LoadingPanel.Visibility = Visibility.Hidden;
            });
        }
        /// <summary>
        /// Toggles the name, password and login button together and also turns the error text red,
        /// so any message shown afterwards appears in red.
        /// </summary>
        public void ChangeEnable(bool isEnable)
        {
            Dispatcher.Invoke(() =>
            {
                this.TxtName.IsEnabled = this.TxtPassword.IsEnabled = this.BtnLogin.IsEnabled = isEnable;
                this.TxtError.Foreground = new SolidColorBrush(Colors.Red);
            });
        }
        #endregion

        private async void BtnLogin_OnClick(object sender, RoutedEventArgs e)
        {
            // Clears the previous message first; each empty field then appends its own line, so
            // two empty fields give two lines.
            Error = "";
            if (string.IsNullOrEmpty(Username))
                Error += "Username field is requierd\n";
            if (string.IsNullOrEmpty(Password))
                Error += "Password field is requierd\n";

            // Validation failures return before the try, so the loading panel is never shown for
            // them.
            if (Error.Length > 0)
                return;
            try
            {
                LoadingShow();
                this.ChangeEnable(false);
                LogController log = new LogController();                
                AccountController controller = new AccountController();
                Account account = await controller.Login(Username, Password);
                // A non-empty Error on the controller marks a failed login, and the returned
                // account is not read on that path.
                if (!string.IsNullOrEmpty(controller.Error))
                {
                    this.Error = controller.Error;
                    await log.Write(Username + " Logged with Error - " + this.Error);
                    this.ChangeEnable(true);
                    return;
                }
                // A null subscription or an expiry earlier than now both lead to the upgrade
                // prompt; the fields are re-enabled but nothing is saved.
                if (account.subscriptions == null || account.subscriptions.ExDate < DateTime.Now)
                {
                    await log.Write(Username + " User login successful -But Membership access not there");
                    this.Dispatcher.Invoke(() =>
                    {
                        // Rebuilds the message as inlines: text, a hyperlink wired to
                        // Hyperlink_Click, then more text, replacing whatever Error held.
                        this.TxtError.Inlines.Clear();
                        this.TxtError.Inlines.Add(new Run("Upgrade your account to "));

                        Hyperlink link = new Hyperlink(new Run("Annual"))
                        {
                            NavigateUri = new Uri("https://www.vendor.example/account/signup/")
                        };
                        link.Click += Hyperlink_Click;
                        this.TxtError.Inlines.Add(link);

                        this.TxtError.Inlines.Add(new Run(" Unlimited and enjoy using the Addon"));

                        this.ChangeEnable(true);
                    });
                    return;
                }
                else
                {
                    await log.Write(Username + " User login successful");

                    string optionFile = Path.Combine(Option.BaseFolder, "Option.js");
                    // Overwrites Option.js with the account login name as its whole content.
                    File.WriteAllText(optionFile, account.login);

                    // The typed password is stored with the account fields; the subscription read
                    // here was checked non-null above.
                    TblUser user = new TblUser()
                    {
                        FirstName = account.name_f,
                        LastName = account.name_l,
                        LoginName = account.login,
                        Name = account.name,
                        Email = account.email,
                        Password = Password,
                        SubscriptionDate = account.subscriptions.ExDate,
                        SubscriptionId = account.subscriptions.SubscriptionId,
                        Id = account.user_id
                    };
                    await OptionController.Save(user);

                    this.LoadingShow($"login successful {Environment.NewLine} plugin loading...");
                    this.ChangeEnable(true);
                    // The finally block still runs after Close and hides the loading panel.
                    this.Close();
                }
            }
            finally
            {
                // Runs on every exit from the try, including the early returns and any exception
                // from the awaited calls, which then leaves this async void handler.
                LoadingHide();
            }
        }

        private async void BtnLogOut_OnClick(object sender, RoutedEventArgs e)
        {
            this.IsLogout = true;
            // IsLogout is already true before the clear is awaited, so it stays set even if
            // clearing fails.
            await OptionController.Clear();
            this.Dispatcher.Invoke(() =>
            {
                this.Username = this.Password = this.Error = "";
                this.BtnLogin.Visibility = Visibility.Visible;
                this.BtnLogOut.Visibility = Visibility.Hidden;
                this.TxtName.IsEnabled = this.TxtPassword.IsEnabled = this.BtnLogin.IsEnabled = true;
            });

        }


        /// <summary>
        /// Hands the link's absolute URI to Process.Start and marks the event handled so the
        /// hyperlink does not navigate by itself.
        /// </summary>
        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
