using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace VelvoLio.Shared.CustomControls
{
    /// <summary>
    /// Row of a DraggableListView: it can be dragged, and a row dropped on it takes its place.
    /// </summary>
    public class DraggableViewCell : ViewCell
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (View == null || View.GestureRecognizers.OfType<DragGestureRecognizer>().Any())
            {
                return;
            }

            var drag = new DragGestureRecognizer();
            drag.DragStarting += (sender, e) => e.Data.Properties["item"] = BindingContext;
            var drop = new DropGestureRecognizer();
            drop.Drop += (sender, e) =>
            {
                if (Parent is DraggableListView list && list.ItemsSource is IList items)
                {
                    list.MoveItem(items.IndexOf(e.Data.Properties["item"]), items.IndexOf(BindingContext));
                }
            };
            View.GestureRecognizers.Add(drag);
            View.GestureRecognizers.Add(drop);
        }
    }
}
