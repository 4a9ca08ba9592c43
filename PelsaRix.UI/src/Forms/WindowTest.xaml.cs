/*
 * Code-behind for a plain WPF window that only loads its XAML layout and adds no fields, events or
 * logic.
 */
using System.Windows;
using System.Windows.Controls;
using PelsaRix.Data.Entity;

namespace PelsaRix.UI.Forms
{
    /// <summary>
    /// Interaction logic for WindowTest.xaml
    /// </summary>
    public partial class WindowTest : Window
    {
        public WindowTest()
        {
            InitializeComponent();
        }                
    }
}
