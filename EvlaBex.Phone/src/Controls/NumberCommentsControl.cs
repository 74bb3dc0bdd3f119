/*
 * Code-behind for a user control that only loads its markup and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvlaBex.Phone.Controls
{
    public partial class NumberCommentsControl : UserControl
    {
        public NumberCommentsControl()
        {
            InitializeComponent();
        }
    }
}
