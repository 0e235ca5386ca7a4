using System.Collections;
using Xamarin.Forms;

namespace VelvoLio.Shared.Pages.App_Setting
{
    /// <summary>
    /// One sensor set of a ParameterSettingView: its title, then one row per item made from the
    /// item template.
    /// </summary>
    public class SensorSetSectionView : StackLayout
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(SensorSetSectionView), string.Empty);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(SensorSetSectionView), default(IList),
            propertyChanged: (b, o, n) => ((SensorSetSectionView)b).PopulateItems());

        private readonly DataTemplate itemTemplate;
        private readonly StackLayout items = new StackLayout();

        public SensorSetSectionView(DataTemplate itemTemplate, ParameterSettingView parent)
        {
            this.itemTemplate = itemTemplate;
            var title = new Label();
            title.SetBinding(Label.TextProperty, new Binding("Title", source: this));
            title.SetDynamicResource(StyleProperty, "MediumHeaderLabelStyle");
            Children.Add(title);
            Children.Add(items);
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private void PopulateItems()
        {
            items.Children.Clear();
            foreach (object item in ItemsSource ?? new ArrayList())
            {
                var row = (View)itemTemplate.CreateContent();
                row.BindingContext = item;
                items.Children.Add(row);
            }
        }
    }
}
