/*
 * Code-behind for a page that only loads its XAML layout and has no logic.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace miraTra.pages
{
    public partial class locationPrivacy : PhoneApplicationPage
    {
        public locationPrivacy()
        {
            InitializeComponent();
        }
    }
}
