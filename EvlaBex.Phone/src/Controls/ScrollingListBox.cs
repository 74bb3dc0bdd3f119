/*
 * Extends ListBox with two events: AtTop, raised when a touch manipulation ends while the
 * template's scroll viewer sits exactly at offset 0, and ItemDrawn, raised with the data item each
 * time a container is prepared for it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvlaBex.Phone.Controls
{
    public class ItemDrawnArgs : EventArgs
    {
        public object DataItem { get; private set; }

        public ItemDrawnArgs(object dataItem)
        {
            DataItem = dataItem;
        }
    }

    /// <summary>
    /// A list box that tells when a scroll ends at its top, and when each item is drawn.
    /// </summary>
    public class ScrollingListBox : ListBox
    {
        /// <summary>
        /// Starting each event with an empty handler lets it be raised without a null check.
        /// </summary>
        public event EventHandler AtTop = delegate { };
        public event EventHandler<ItemDrawnArgs> ItemDrawn = delegate { };

        public ScrollingListBox()
        {
            ManipulationCompleted += (s, e) =>
            {
                var scroller = GetTemplateChild("ScrollViewer") as ScrollViewer;
                if (scroller != null && scroller.VerticalOffset == 0)
                    AtTop(this, EventArgs.Empty);
            };
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ItemDrawn(this, new ItemDrawnArgs(item));
        }
    }
}
