/*
 * An editor for the user's profile. On load it reads the saved settings for the user id, fetches
 * that user's profile and fills the text boxes. Saving sends only the first name, last name and
 * phone, then refreshes every field from the profile the server returns. Each text field is
 * wrapped in a property that goes through Dispatcher.Invoke, so code running after an await can
 * use it from any thread. A loading panel covers the form during each call and is hidden in
 * finally.
 */
using MahApps.Metro.Controls;
using PelsaRix.Data.Controller;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelsaRix.UI.Forms
{
    /// <summary>
    /// Interaction logic for FormProfile.xaml
    /// </summary>
    public partial class FormProfile : MetroWindow
    {
        /// <summary>
        /// Dispatcher.Invoke runs the accessor synchronously on the UI thread and returns its value
        /// to the caller.
        /// </summary>
        private string LoginName { get => Dispatcher.Invoke(() => TxtLogin.Text); set => Dispatcher.Invoke(() => TxtLogin.Text = value); }
        private string FirstName { get => Dispatcher.Invoke(() => TxtFirstName.Text); set => Dispatcher.Invoke(() => TxtFirstName.Text = value); }
        private string LastName { get => Dispatcher.Invoke(() => TxtLastName.Text); set => Dispatcher.Invoke(() => TxtLastName.Text = value); }
        private string Phone { get => Dispatcher.Invoke(() => TxtPhone.Text); set => Dispatcher.Invoke(() => TxtPhone.Text = value); }
        private string Email { get => Dispatcher.Invoke(() => TxtEmail.Text); set => Dispatcher.Invoke(() => TxtEmail.Text = value); }
        private string Address { get => Dispatcher.Invoke(() => TxtAddress.Text); set => Dispatcher.Invoke(() => TxtAddress.Text = value); }
        private string Error { get => Dispatcher.Invoke(() => TxtError.Text); set => Dispatcher.Invoke(() => TxtError.Text = value); }

        private ProfileController Controller { get; set; }
        private Option OptionController { get; set; }

        public FormProfile()
        {
            InitializeComponent();
            Controller = new ProfileController();
            OptionController = new Option();
        }

        private async void BtnSave_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty string shows the loading panel with no caption.
                LoadingShow("");
                var info = await OptionController.GetSettings();
                // Email, login and address are not sent, so they cannot be changed from this form.
                var profile =await Controller.Save(info.Id, FirstName, LastName, Phone);
                // A null result leaves the boxes holding what the user typed.
                if (profile != null)
                {
                    Email = profile.email;
                    FirstName = profile.name_f;
                    LastName = profile.name_l;
                    LoginName = profile.login;
                    Phone = profile.phone;
                    // For example, street "1 Main St", city "Springfield", state "IL", country
                    // "US" and zip "62701" give "1 Main St,Springfield IL, US 62701".
                    Address = profile.street + "," + profile.city + " "+profile.state + ", " + profile.country + " " + profile.zip;
                }
            }
            finally
            {
                // Running this in finally hides the panel even when the settings read or the save
                // throws.
                LoadingHide();
            }

        }

        private async void FormProfile_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadingShow("");
                var info = await OptionController.GetSettings();
                var profile = await Controller.Get(info.Id);
                Email = profile.email;
                FirstName = profile.name_f;
                LastName = profile.name_l;
                LoginName = profile.login;
                Phone = profile.phone;
                Address = profile.street + "," + profile.city + " " + profile.state + ", " + profile.country + " " + profile.zip;
            }
            finally
            {
                LoadingHide();
            }
        }
        public void LoadingShow(string txt = "")
        {
            Dispatcher.Invoke(new Action(() =>
            {
                LoadingPanel.Visibility = Visibility.Visible;
                LoadingText.Text = txt;

            }));
        }

        public void LoadingHide()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Hidden keeps the panel's layout space, whereas Collapsed would free it.
                LoadingPanel.Visibility = Visibility.Hidden;
            }));
        }
    }
}
