/*
 * Code-behind for a XAML-defined page that derives from BasePage and only builds its compiled
 * markup when constructed.
 */
using VelvoLio.CalibrationInterface;
using VelvoLio.Localization;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Shared.ViewModels.Calibration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Calibration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrateParameterDetailPage : BasePage
    {
        public CalibrateParameterDetailPage()
        {
            // Builds the controls from the compiled XAML; named XAML elements stay null until this
            // call returns.
            InitializeComponent();
        }
    }
}
