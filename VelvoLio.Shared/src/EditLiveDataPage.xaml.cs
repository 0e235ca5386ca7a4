/*
 * Code-behind for a page where live-data parameters are shown, hidden, given units and saved. Each
 * handler reads its view model from BindingContext, finds the tapped parameter in EditListLiveData
 * by ParameterCode and acts on that entry. On leaving, the page sends IsSave through
 * MessagingCenter and then resets it, so the save button must set IsSave before it pops the page.
 */
using System;
using System.Linq;
using VelvoLio.Shared.CustomControls;
using VelvoLio.Shared.ViewModels.Dashboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditLiveDataPage : ContentPage
    {
        public EditLiveDataPage()
        {
            InitializeComponent();
        }

        async void OnBackButtonPressed(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            EditLiveDataPageViewModel viewModel = (this.BindingContext as EditLiveDataPageViewModel);
            // Listeners learn whether the user saved; resetting afterwards makes a later exit
            // without saving report false.
            MessagingCenter.Send<string, bool>("LiveDataParametersEdited", "LiveDataParametersEdited", viewModel.IsSave);
            viewModel.IsSave = false;
        }

        void OnEnableItem_Tapped(object sender, EventArgs e)
        {
            EditLiveDataPageViewModel viewModel = (this.BindingContext as EditLiveDataPageViewModel);
            // The tapped image must sit exactly two levels below its DraggableViewCell for this
            // cast to find the row.
            var image = (sender as Image).Parent.Parent as DraggableViewCell;
            var parameter = image.BindingContext as Models.DatabaseModels.ParametersModel;
            // The Select flips IsVisible against the tapped row's current value, and only the
            // first match is changed because FirstOrDefault stops the enumeration there.
            var toUpdateParameter = viewModel.EditListLiveData.Where((item) => item.ParameterCode == parameter.ParameterCode).Select(s =>
              {
                  s.IsVisible = !parameter.IsVisible;
                  return s;
              }).FirstOrDefault();

            int index = viewModel.EditListLiveData.IndexOf(toUpdateParameter);

            // IndexOf returns -1 when nothing matched, which this check skips.
            if (index >= 0 && index < viewModel.EditListLiveData.Count)
            {
                viewModel.EditListLiveData[index] = toUpdateParameter;
            }
        }

        private void OnUnitChanged_Tapped(Object sender, EventArgs e)
        {
            var viewModel = (this.BindingContext as EditLiveDataPageViewModel);
            var image = (sender as Image)?.Parent?.Parent;
            var parameter = image?.BindingContext as Models.DatabaseModels.ParametersModel;
            if (parameter?.AvailableUnits?.Count > 0)
            {
                var toUpdateParameter = viewModel.EditListLiveData.Where((item) => item.ParameterCode == parameter.ParameterCode).FirstOrDefault();
                int index = viewModel.EditListLiveData.IndexOf(toUpdateParameter);
                viewModel.ShowUnits(index);
                // Each unit gets 38 units of height, so three units give a picker height of 114.
                pickerUnits.HeightRequest = parameter.AvailableUnits.Count * 38;
                pickerUnits.Focus();
            }
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            EditLiveDataPageViewModel viewModel = (this.BindingContext as EditLiveDataPageViewModel);
            // IsSave is set before PopAsync so OnDisappearing reports true.
            viewModel.IsSave = true;
            Shared.ViewModels.DataModels.ApplicationState.Instance.PreviousPage = Shared.ViewModels.DataModels.ApplicationPage.EditParameters;

            viewModel.OnSaveClick();


            await Navigation.PopAsync();
        }


        void Oncancel_Tapped(object sender, System.EventArgs e)
        {
            (this.BindingContext as EditLiveDataPageViewModel).IsMenuVisible = false;
        }
    }
}
