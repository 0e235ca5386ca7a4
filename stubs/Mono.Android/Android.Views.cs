// Stand-in for Android.Views.View and ViewGroup: a view's click and long-click listeners, and PerformClick and
// PerformLongClick, which call them as Android does when the user taps or long-presses the view; a group's children.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        /// <summary>Calls the click listener; true when there is one.</summary>
        public bool PerformClick()
        {
            var click = Click;
            click?.Invoke(this, EventArgs.Empty);
            return click != null;
        }

        /// <summary>Calls the long-click listener; true when it handled the long click.</summary>
        public bool PerformLongClick()
        {
            var longClick = LongClick;
            var args = new LongClickEventArgs(true);
            longClick?.Invoke(this, args);
            return longClick != null && args.Handled;
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public int ChildCount => children.Count;

        public View GetChildAt(int index)
        {
            return children[index];
        }

        public void AddView(View child)
        {
            children.Add(child);
        }

        public void RemoveAllViews()
        {
            children.Clear();
        }
    }
}
