/*
 * Code-behind for a page that lists recorded data files and turns taps and top-bar actions into
 * calls on viewModel or into navigation. An entry's FilePath may hold several paths joined by
 * commas. Each open or transfer action splits it and checks that every file exists before it does
 * anything. It shows a loader, then pushes DataListViewPage or TransferPage through
 * Device.BeginInvokeOnMainThread. Selection mode decides whether a tap toggles an item or opens
 * it, and the View and Transfer actions leave selection mode and show the navigation bar again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Models;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.Pages;
using VelvoLio.Shared.Pages.Menu;
using VelvoLio.Shared.ViewModels;
using VelvoLio.Shared.ViewModels.DataManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace VelvoLio.Shared.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecordedDataPage : ContentPage
    {
		public RecordedDataPage()
		{
			InitializeComponent();
		}

		void OpenMainMenu_Tapped(object sender, EventArgs e)
		{
			// This assumes the page sits two levels below a BralevoMasterDetailPage. Otherwise mDetail
			// is null.
			var mDetail = (this.self.Parent.Parent as BralevoMasterDetailPage);
			// Setting IsPresented to true shows the menu pane of that master-detail parent.
			mDetail.IsPresented = true;
		}

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clears the progress indicator so it is not still shown when the page returns.
            viewModel.IsProgressVisible = false;
        }

		void Search_Clicked(System.Object sender, System.EventArgs e)
        {
			// Opens the search page only when there are recorded entries to search.
			if (viewModel.ListRecordedCount > 0) 
			{
				this.Navigation.PushAsync(new SearchRecordedPage());

			}
        }

        void CheckChanged(System.Object sender, System.EventArgs e)
        {
            viewModel.CheckSelectionChanged();
        }

        void ItemClicked(object sender, EventArgs e)
        {
            var grid = sender as Grid;
            var exoItem = grid.BindingContext as ExoFileModel;
            // In selection mode a tap only toggles the item, and CheckSelectionChanged refreshes
            // the selection state.
            if (viewModel.IsSelectionVisible)
            {
                exoItem.IsSelected = !exoItem.IsSelected;
                viewModel.CheckSelectionChanged();
            }
            else
            {
                var filePath = new List<string>();
                // A comma-separated FilePath is split into separate paths. If any one of them is
                // missing, the tap is ignored with no message.
                if(exoItem.FilePath.Contains(','))
                {
                    string[] Files = exoItem.FilePath.Split(',');
                    foreach (var item in Files)
                    {
                        if (!System.IO.File.Exists(item))
                        {
                            return;
                        }
                        filePath.Add(item);
                    }
                }
                else if (!System.IO.File.Exists(exoItem.FilePath))
                {
                    return;
                }
                else
                {
                   filePath.Add(exoItem.FilePath);
                }
                // Only one name is passed even when the entry expands to several paths.
                var fileName = new List<string>() { exoItem.FileName };
                // The task is not awaited, so the handler returns at once. The loader starts off
                // the UI thread and the push is marshalled back to the main thread.
                Task.Run(async () => 
                {
                    await Utils.Instance.StartLoader("Loading");
                    await Task.Delay(100);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            // ReorderData is cleared before DataListViewPage is built.
                            Utility.Instance.ReorderData = null;
                            await Navigation.PushAsync(new DataListViewPage(fileName, filePath));
                            await Utils.Instance.StopLoader();
                        }
                        catch(Exception)
                        {
                            await Utils.Instance.StopLoader();
                            UIMessageController.DisplayCustomAlert($"Unable to process file: {exoItem.FileName}. Please contact tech support if problem persist.");
                        }
                    });
                });
            }
        }

        async void SelectedTopBar_DeleteEvent(object sender, EventArgs e)
        {
            if (viewModel.SelectedCount > 0)
            {
                bool response = await DisplayAlert("ALERT", "Do you want to delete these files", "Yes", "No");
                if (response)
                {
                    viewModel.DeleteSelectedFiles();
                }
            }
        }

        async void SelectedTopBar_ViewEvent(object sender, EventArgs e)
        {
            // The paths from all selected entries go into one list. A single missing file in any
            // entry cancels the whole view with no message.
            var selectedItems = viewModel.ListDeviceFileData.Where(l => l.IsSelected).ToList();

			var filePath = new List<string>();
			foreach (var item in selectedItems)
			{
				if (item.FilePath.Contains(','))
				{
					string[] Files = item.FilePath.Split(',');
					foreach (var exofile in Files)
					{
						if (!System.IO.File.Exists(exofile))
						{
							return;
						}
						filePath.Add(exofile);
					}
				}
				else if (!System.IO.File.Exists(item.FilePath))
				{
					return;
				}
				else
				{
					filePath.Add(item.FilePath);
				}
			}

            var fileName = new List<string>();
            foreach (var item in selectedItems)
                fileName.Add(item.FileName);

			if (filePath?.Count > 0)
			{
				await Utils.Instance.StartLoader("Loading");

				await Task.Run(async () =>
				{
					await Task.Delay(100);
					Device.BeginInvokeOnMainThread(async () =>
					{
						try
						{
							Utility.Instance.ReorderData = null;
							await Navigation.PushAsync(new DataListViewPage(fileName, filePath));
							await Utils.Instance.StopLoader();
						}
						catch (Exception)
						{
							await Utils.Instance.StopLoader();
							// When several names were selected, the message is general; otherwise
							// it names the one selected file.
							if (fileName.Count > 1)
							{
								UIMessageController.DisplayCustomAlert("Unable to process one or more files. Please contact tech support if problem persist.");
							}
							else
							{
								UIMessageController.DisplayCustomAlert($"Unable to process file: {selectedItems[0].FileName}. Please contact tech support if problem persist.");
							}

						}
					});
				});

				// BeginInvokeOnMainThread only queues the push, so these lines can run before
				// DataListViewPage appears.
				viewModel.IsSelectionVisible = false;
				viewModel.ShowNavigationBar = true;
			}
		}

		async void SelectedTopBar_TransferEvent(object sender, EventArgs e)
		{
			var selectedItems = viewModel.ListDeviceFileData.Where(f => f.IsSelected).ToList();

			// This running total is in bytes. For example, two files of 1500 and 2500 bytes give
			// 4000, which is passed to IsMemoryAvailable.
			int transferFileSize = 0;

			var filePath = new List<string>();
			foreach (var item in selectedItems)
			{
				if (item.FilePath.Contains(','))
				{
					string[] Files = item.FilePath.Split(',');
					foreach (var exofile in Files)
					{
						if (!System.IO.File.Exists(exofile))
						{
							return;
						}

						FileInfo fileInfo = new FileInfo(exofile);

						if (fileInfo != null)
						{
							// Length is a long and is cast to int before it is added.
							transferFileSize += (int)fileInfo.Length;
						}

						filePath.Add(exofile);
					}
				}
				else if (!System.IO.File.Exists(item.FilePath))
				{
					return;
				}
				else
				{
					FileInfo fileInfo = new FileInfo(item.FilePath);

					if (fileInfo != null)
					{
						transferFileSize += (int)fileInfo.Length;
					}

					filePath.Add(item.FilePath);
				}
			}

			var fileNames = new List<string>();
			foreach (var item in selectedItems)
				fileNames.Add(item.FileName);

			if (filePath?.Count > 0)
			{
				await Utils.Instance.StartLoader("Loading");

				// The memory check runs after the loader starts. On failure the loader is stopped
				// and selection mode is left.
				if(!viewModel.IsMemoryAvailable(transferFileSize))
				{
					UIMessageController.DisplayCustomAlert("Low memory. Unable to transfer files. Please clear the memory.");
					await Utils.Instance.StopLoader();

                    viewModel.IsSelectionVisible = false;
                    viewModel.ShowNavigationBar = true;

                    return;
				}

				// The page name together with fileNames tells TransferPage where the transfer came
				// from; the two null arguments are passed as given.
				var pageName = VelvoLio.Common.PageNames.DATA_MANAGEMENT;

				await Task.Run(async () =>
				{
					await Task.Delay(100);
					Device.BeginInvokeOnMainThread(async () =>
					{
						await Navigation.PushAsync(new TransferPage(pageName, fileNames, null, null));
					});
				});

				viewModel.IsSelectionVisible = false;
				viewModel.ShowNavigationBar = true;
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// The handler is async void, so base.OnAppearing finishes before the view model's load
			// does.
			await viewModel.OnAppearingAsync();
		}
    }
}
