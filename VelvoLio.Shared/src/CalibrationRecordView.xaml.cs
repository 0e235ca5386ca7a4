/*
 * Builds a page that reads the calibration record as text through a platform-supplied export
 * service and shows it unchanged.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Interfaces;

namespace VelvoLio.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationRecordView : ContentPage
    {
        public CalibrationRecordView()
        {
            // Must run before the record element is assigned, since it creates the page's named
            // XAML elements.
            InitializeComponent();

            string json = DependencyService.Get<IExport>().ReadCalibrationRecord();

            record.Text = json;
        }
    }
}
