/*
 * Wraps an inner list box so that reaching the top refreshes the bound entries and drawing the
 * last entry asks for more. The control only forwards list box events. Both paths read the
 * DataContext as IVMEntries and do nothing when it is not one, so the entries object decides what
 * Refresh and LoadMore do.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EvlaBex.Base.Models;

namespace EvlaBex.Phone.Controls
{
    public partial class InfiniteScroller : UserControl
    {
        #region Dependency Properties

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate",
                                        typeof(DataTemplate),
                                        typeof(InfiniteScroller),
                                        new PropertyMetadata(null));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                                        typeof(object),
                                        typeof(InfiniteScroller),
                                        new PropertyMetadata(null));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        #endregion

        public InfiniteScroller()
        {
            this.InitializeComponent();
        }

        private void Listbox_AtTop(object sender, EventArgs e)
        {
            AtTheTop();
        }

        private void Listbox_ItemDrawn(object sender, ItemDrawnArgs args)
        {
            // Nothing is bound yet, so there is no last item to detect.
            if (listbox.ItemsSource == null)
                return;

            var vmEntries = DataContext as IVMEntries;
            if (vmEntries == null)
                return;

            // With 20 entries, drawing the entry at index 19 triggers LoadMore. Index 0 is
            // excluded, so a list holding a single entry never asks for more.
            var index = vmEntries.IndexOf(args.DataItem);

            // Check if we're drawing the last item
            if (index > 0 && index == vmEntries.ItemsCount - 1)
            {
                AtTheBottom();
            }
        }

        private void AtTheTop()
        {
            var vmEntries = DataContext as IVMEntries;
            if (vmEntries != null)
                vmEntries.Refresh();
        }

        private void AtTheBottom()
        {
            var vmEntries = DataContext as IVMEntries;
            if (vmEntries != null)
                vmEntries.LoadMore();
        }
    }
}
