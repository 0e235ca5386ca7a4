using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Cell of a recorded data file: name, data set, site, start and end time.
    /// </summary>
    public class ManageDataCell : SelectableCellView
    {
        public static readonly BindableProperty FileNameProperty = CreateText(nameof(FileName), typeof(ManageDataCell));
        public static readonly BindableProperty DataSetProperty = CreateText(nameof(DataSet), typeof(ManageDataCell));
        public static readonly BindableProperty SiteProperty = CreateText(nameof(Site), typeof(ManageDataCell));
        public static readonly BindableProperty StartDateTimeProperty = CreateText(nameof(StartDateTime), typeof(ManageDataCell));
        public static readonly BindableProperty EndDateTimeProperty = CreateText(nameof(EndDateTime), typeof(ManageDataCell));

        public ManageDataCell()
        {
            AddLine(nameof(FileName));
            AddLine(nameof(DataSet), "Data set");
            AddLine(nameof(Site), "Site");
            AddLine(nameof(StartDateTime), "Start");
            AddLine(nameof(EndDateTime), "End");
        }

        public string FileName
        {
            get => (string)GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }

        public string DataSet
        {
            get => (string)GetValue(DataSetProperty);
            set => SetValue(DataSetProperty, value);
        }

        public string Site
        {
            get => (string)GetValue(SiteProperty);
            set => SetValue(SiteProperty, value);
        }

        public string StartDateTime
        {
            get => (string)GetValue(StartDateTimeProperty);
            set => SetValue(StartDateTimeProperty, value);
        }

        public string EndDateTime
        {
            get => (string)GetValue(EndDateTimeProperty);
            set => SetValue(EndDateTimeProperty, value);
        }
    }
}
