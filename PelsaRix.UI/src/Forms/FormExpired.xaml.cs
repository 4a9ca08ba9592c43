/*
 * A window telling the user their access has expired, with a renew button that opens the account
 * signup page.
 */
using MahApps.Metro.Controls;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace PelsaRix.UI.Forms
{
    /// <summary>
    /// Interaction logic for FormExpired.xaml
    /// </summary>
    public partial class FormExpired : MetroWindow
    {
        public FormExpired()
        {
            InitializeComponent();
        }

        private void BtnRenew_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start(@"https://www.presentation-vendor.example/account/signup");
        }
    }
}
