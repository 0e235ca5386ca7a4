/*
 * Shows a list of deployment templates bound to a DeploymentTemplateListViewModel, and sends each
 * tap either to a selection toggle or to opening the template in view mode. The constructor builds
 * the view model from optional filter arguments and adds toolbar items. Page handlers delete or
 * transfer the selected templates. Navigation waits through a short background delay and is then
 * posted back to the main thread. The view model's IsLoading, IsSelectionVisible and
 * ShowNavigationBar flags are state shared between these handlers and the page lifecycle methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models;
using VelvoLio.Shared.ViewModels.Deployment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace VelvoLio.Shared.Pages.Deployment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeploymentTemplateList : ContentPage
    {
        private DeploymentTemplateListViewModel vm;
        /// <summary>
        /// Initializes a new instance of the <see cref="T:VelvoLio.Shared.Pages.Deployment.DeploymentTemplateList"/> class.
        /// </summary>
        /// <param name="IsFilterMode">If set to <c>true</c> is filter mode.</param>
        /// <param name="TemplateName">Template name.</param>
        /// <param name="SiteName">Site name.</param>
        /// <param name="FilePrefix">File prefix.</param>
        public DeploymentTemplateList(bool IsFilterMode = false,
                                      string TemplateName = null, 
                                      string SiteName = null,
                                      string FilePrefix = null)
        {
            InitializeComponent();
			BindingContext = vm = new DeploymentTemplateListViewModel(IsFilterMode, 
			                                                          TemplateName, 
			                                                          SiteName, FilePrefix);
            // Clearing first keeps the create item at index 0 and the search item, when added, at
            // index 1, which DeleteTemplateEvent relies on when it removes by position.
            ToolbarItems.Clear();
            var toolbarItem = new ToolbarItem
            {
                AutomationId = "toolbarCreateTemplate",
                Text = "Create Template",
                Command = this.vm.CreateTemplateCommand,
                Order = ToolbarItemOrder.Secondary
            };
            ToolbarItems.Add(toolbarItem);

            // Filter mode keeps search available even when the filtered list is empty.
            if (vm.IsTemplateAvailable || IsFilterMode)
            {
                var toolbarFilter = new ToolbarItem
                {
                    AutomationId = "toolbarSearchTemplate",
                    Text = "Search",
                    Command = this.vm.SearchTemplateCommand,
                    Order = ToolbarItemOrder.Secondary
                };
                ToolbarItems.Add(toolbarFilter);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The navigation bar stays hidden while selection is active; TransferTemplateEvent
            // turns it back on.
            if (vm.IsSelectionVisible)
            {
                vm.ShowNavigationBar = false;
            }

            // The alert is posted to the main thread because OnAppearing is synchronous and cannot
            // await it directly.
            if(vm.ListDeploymentTemplate == null || vm.ListDeploymentTemplate.Count == 0)
            {
				Device.BeginInvokeOnMainThread(async () =>
				{
					await DisplayAlert("ALERT", "No templates available at this time.", "OK");
				});
            }
        }

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// Resets the loading flag set by ItemClicked, so the page is not left looking busy
			// when the user returns from the pushed page.
			vm.IsLoading = false;
		}

        /// <summary>
        /// Items the clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void ItemClicked(object sender, EventArgs e)
        {
            // The handler expects a Grid sender whose BindingContext is the template row.
            CreateDeployTemplateModel templateItem = (sender as Grid).BindingContext as CreateDeployTemplateModel;
            if (vm.IsSelectionVisible)
            {
                // In selection mode a tap only toggles the row and refreshes the selection state;
                // it never navigates.
                templateItem.IsSelected = !templateItem.IsSelected;
                vm.CheckSelectionChanged();
                return;
            }

			vm.IsLoading = true;

			bool isViewMode = true;

			// The 100 ms delay on a background task gives the IsLoading change a chance to render
			// before the push, which must run on the main thread.
			Task.Run(async () =>
			{
					await Task.Delay(100);

			Device.BeginInvokeOnMainThread(async () => 
			{
					await Navigation.PushAsync(new DeploymentTemplateTabbedPage(templateItem, isViewMode));
			});
			});

        }

        /// <summary>
        /// Checks the changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void CheckChanged(object sender, EventArgs e)
        {
            vm.CheckSelectionChanged();
        }

        /// <summary>
        /// Deletes the template event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void DeleteTemplateEvent(object sender, EventArgs e)
        {
            // Deletion needs at least one selected item and a "Yes" answer.
            if (vm.SelectedCount > 0)
            {
                if (await DisplayAlert("ALERT", "Do you want to delete these files", "Yes", "No"))
                {
                    vm.DeleteSelectedFiles();
                }
            }

            // Once no templates remain, the search item at index 1 is removed; the Count check
            // stops a second removal.
            if (!vm.IsTemplateAvailable && ToolbarItems.Count > 1)
            {
                ToolbarItems.RemoveAt(1);
            }
        }

        /// <summary>
        /// Transfers the template event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void TransferTemplateEvent(object sender, EventArgs e)
        {
            var selectedItems = vm.ListDeploymentTemplate.Where(f => f.IsSelected).ToList();
            var fileNames = new List<string>();

            foreach (var items in selectedItems)
            {
                // Each selected template maps to its name plus ".cxml", so "Site1" becomes
                // "Site1.cxml".
                fileNames.Add(items.TemplateName + ".cxml");
            }

            var pageName = PageNames.DeploymentTemplate;

			await Task.Run(async () =>
			{
					await Task.Delay(100);

			Device.BeginInvokeOnMainThread(async () =>
			{
					// With no selection, a toast is shown instead of navigating.
					if (selectedItems.Count > 0)
					{
							await Navigation.PushAsync(new TransferPage(pageName, fileNames, selectedItems));
					}
					else
					{
						DependencyService.Get<IMessage>().ShowToastMessage("Please select at least one item");
					}
			});
			});

			// Awaiting Task.Run only waits until the navigation is posted, so these flags may
			// reset before the push runs; they reset even when nothing was selected.
			vm.IsSelectionVisible = false;
			vm.ShowNavigationBar = true;
		}

	}
}
