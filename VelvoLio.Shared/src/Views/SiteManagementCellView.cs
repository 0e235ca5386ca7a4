using VelvoLio.Shared.Converters;
using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Cell of a site: picture, name, distance from here and creation date.
    /// </summary>
    public class SiteManagementCellView : SelectableCellView
    {
        public static readonly BindableProperty SiteNameProperty = CreateText(nameof(SiteName), typeof(SiteManagementCellView));
        public static readonly BindableProperty SiteLocationProperty = CreateText(nameof(SiteLocation), typeof(SiteManagementCellView));
        public static readonly BindableProperty SiteCreationDateProperty = CreateText(nameof(SiteCreationDate), typeof(SiteManagementCellView));
        public static readonly BindableProperty SitePictureProperty = CreateText(nameof(SitePicture), typeof(SiteManagementCellView));

        public SiteManagementCellView()
        {
            var picture = new Image { WidthRequest = 60, HeightRequest = 60 };
            picture.SetBinding(Image.SourceProperty, new Binding(nameof(SitePicture), source: this));
            ((StackLayout)Content).Children.Insert(0, picture);
            AddLine(nameof(SiteName));
            AddLine(nameof(SiteLocation), "Distance", new LocationDifferenceConverter());
            AddLine(nameof(SiteCreationDate), "Date");
        }

        public string SiteName
        {
            get => (string)GetValue(SiteNameProperty);
            set => SetValue(SiteNameProperty, value);
        }

        public string SiteLocation
        {
            get => (string)GetValue(SiteLocationProperty);
            set => SetValue(SiteLocationProperty, value);
        }

        public string SiteCreationDate
        {
            get => (string)GetValue(SiteCreationDateProperty);
            set => SetValue(SiteCreationDateProperty, value);
        }

        public string SitePicture
        {
            get => (string)GetValue(SitePictureProperty);
            set => SetValue(SitePictureProperty, value);
        }
    }
}
