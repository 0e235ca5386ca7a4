using System.Collections;
using Xamarin.Forms;

namespace VelvoLio.Shared.CustomControls
{
    /// <summary>
    /// List whose rows can be dragged to a new place. The move is made in ItemsSource itself, so
    /// the order the view model saves is the order shown.
    /// </summary>
    public class DraggableListView : ListView
    {
        /// <summary>
        /// Moves the item at oldIndex to newIndex; indices outside the list do nothing.
        /// </summary>
        public void MoveItem(int oldIndex, int newIndex)
        {
            if (!(ItemsSource is IList items) || oldIndex < 0 || oldIndex >= items.Count || newIndex < 0 || newIndex >= items.Count)
            {
                return;
            }

            var item = items[oldIndex];
            items.RemoveAt(oldIndex);
            items.Insert(newIndex, item);
        }
    }
}
