/*
 * A settings page for one sensor that lets the user turn its parameters on or off and choose each
 * parameter's unit. Each change goes to a ParameterSettingPageViewModel and is then copied onto
 * the matching items of its ParametersList. Both handlers find the affected row's
 * ParameterListModel through the BindingContext of the tapped control's parent. When the page
 * closes and the view model reports a connected device, live-data parameters are re-initialized
 * for the current device network.
 */
using System.Linq;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared.ViewModels.App_Setting;
using VelvoLio.Shared.ViewModels.DataModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.App_Setting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class IntermediatePage : ContentPage
    {
        ParameterSettingPageViewModel vm;
        public IntermediatePage(string sensorName)
        {
            InitializeComponent();
            Title = sensorName;
            BindingContext = vm = new ParameterSettingPageViewModel(sensorName);
        }

        /// <summary>
        /// Sets neither vm nor BindingContext; only the sensorName constructor creates the view
        /// model.
        /// </summary>
        public IntermediatePage()
        {
            InitializeComponent();
        }

        async void OnUnitChanged_Tapped(object sender, System.EventArgs e)
        {
            // The tapped StackLayout sits inside a Grid whose BindingContext is the row's
            // parameter.
            var tappedLabel = (sender as StackLayout)?.Parent as Grid;
            var parameter = tappedLabel?.BindingContext as ParameterListModel;

            if (e != null)
            {
                var allUnits = vm.GetAllUnitsfromParameterName(parameter.ParameterCode);
                if(allUnits.Count > 0)
                {
                    // The sheet returns the chosen unit name, or "Cancel" when cancelled; the
                    // empty check also covers a dismissal with no choice.
                    string selectedUnit = await DisplayActionSheet("Select Unit", "Cancel", null, allUnits.Select(unit => unit.Name).ToArray());
                    if (!string.IsNullOrEmpty(selectedUnit) && selectedUnit != "Cancel")
                    {
                        vm.UpdateUnitSelection(parameter.ParameterCode, selectedUnit);

                        // Items whose code matches get the new unit, so bound labels show it.
                        foreach (var item in vm.ParametersList)
                        {
                            if (item.ParameterCode == parameter?.ParameterCode)
                                item.SelectedUnit = selectedUnit;
                        }
                    }
                }
            }
        }
        private void ParameterSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            var selectedItem = (sender as Switch)?.Parent;
            var selectedParameter = selectedItem.BindingContext as ParameterListModel;

            if (e != null)
            {
                // Any exception while applying the toggle is caught and ignored.
                try
                {
                    if (e.Value)
                    {
                        var parameterCode = selectedParameter.ParameterCode;
                        // The unit chooser is enabled only when the parameter has more than one
                        // unit, and this handler never sets it back to false.
                        if (vm.GetAllUnitsfromParameterName(parameterCode).Count > 1)
                        {
                            selectedParameter.IsMultipleUnitAvailable = true;
                        }
                    }

                    vm.UpdateParameterStatus(selectedParameter.ParameterCode, e.Value);

                    foreach (var item in vm.ParametersList)
                    {
                        if (item.ParameterCode == selectedParameter.ParameterCode)
                            item.IsVisible = e.Value;
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Live-data parameters are initialized only while a device is connected.
            if (vm.IsDeviceConnected)
            {
                //check for param initilization 
                LiveDataController.Instance.InitializeParametersForLiveData(ApplicationState.Instance.DeviceNetwork);
            }
        }
    }
}
