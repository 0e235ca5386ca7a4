/*
 * Shows a scrolling vertical list of sections, one per entry of ItemsSource. Setting ItemsSource
 * to a different list clears the 16-unit-margin stack and builds a SensorSetSectionView for each
 * entry, with that entry as its binding context.
 */
using System.Collections;

using VelvoLio.Models.DatabaseModels;

using Xamarin.Forms;

namespace VelvoLio.Shared.Pages.App_Setting
{
    public class ParameterSettingView : ScrollView
    {
        public DataTemplate Template { get; set; }

        public DataTemplate SubTemplate { get; set; }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(SensorSetSectionView), default(IList), propertyChanged: PopulateList);

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        StackLayout _layout = new StackLayout { Margin = new Thickness(16) };

        public ParameterSettingView(DataTemplate itemTemplate)
        {
            SubTemplate = itemTemplate;

            // Each section gets the item template and a reference to this view.
            Template = new DataTemplate(() => { return new SensorSetSectionView(itemTemplate, this); });

            Content = _layout;
        }

        void PopulateList()
        {
            // Clearing first stops sections from an earlier list piling up.
            _layout.Children.Clear();

            foreach (object obj in ItemsSource)
            {
                View child = (View)Template.CreateContent();

                child.BindingContext = obj;
                _layout.Children.Add(child);
            }
        }

        static void PopulateList(BindableObject bindable, object oldValue, object newValue)
        {
            // The comparison is by reference, so setting the same list again does not rebuild it.
            if (oldValue == newValue)
            {
                return;
            }

            var custom = (ParameterSettingView)bindable;
            custom.PopulateList();
        }

    }
}
