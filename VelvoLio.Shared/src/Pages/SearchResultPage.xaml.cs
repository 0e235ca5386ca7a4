/*
 * Code-behind for a page that lists found file records and lets the user open one, or select
 * several to view, delete or transfer. OnAppearing takes the view model from BindingContext, and
 * every handler depends on that having run first. Tapping a row either toggles its selection in
 * selection mode or opens it in DataListViewPage, while the top-bar handlers act on every item
 * whose IsSelected is set. A FilePath may hold several comma-joined paths; each handler splits it
 * and returns silently if any path is missing on disk. The next page is pushed from a Task.Run
 * block that posts the navigation back to the main thread, with the loader shown around it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controller.Functionality;
using VelvoLio.Interface;
using VelvoLio.Models;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.ViewModels.DataManagement;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResultPage : ContentPage
    {
        /// <summary>
        /// Set in OnAppearing from BindingContext, so it is null until the page first appears and
        /// any handler fired earlier would throw.
        /// </summary>
        SearchResultPageViewModel viewModel;
        public SearchResultPage()
        {
            InitializeComponent();
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void Search_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchRecordedPage());
            // Removing this page after the push puts the search page in its place on the stack, so
            // going back from the search page skips this result list.
            Navigation.RemovePage(this);
        }

        private void CheckChanged(object sender, EventArgs e)
        {
            viewModel.CheckSelectionChanged();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            viewModel = BindingContext as SearchResultPageViewModel;

            // While selection mode is on, the navigation bar stays hidden; the view and transfer
            // handlers turn it back on when they leave selection mode.
            if (viewModel.IsSelectionVisible)
            {
                viewModel.ShowNavigationBar = false;
            }

            // The progress indicator stays up for at least one second; the await hands control
            // back, so the page keeps rendering meanwhile.
            if (viewModel.IsProgressVisible)
            {
                await Task.Delay(1000);
                viewModel.IsProgressVisible = false;
            }
        }

        private void ItemClicked(object sender, EventArgs e)
        {
            // The tapped Grid's BindingContext is the row's ExoFileModel; a sender that is not a
            // Grid gives null here and the next line throws.
            var exoItem = (sender as Grid).BindingContext as ExoFileModel;
            if (viewModel.IsSelectionVisible)
            {
                exoItem.IsSelected = !exoItem.IsSelected;
                viewModel.CheckSelectionChanged();
            }
            else
            {
                List<string> filePath = new List<string>();
                // Example: "a.csv,b.csv" splits into two paths, and both must exist; if b.csv is
                // missing, the method returns with no message and nothing opens. Parts are not
                // trimmed, so "a.csv, b.csv" checks " b.csv".
                if (exoItem.FilePath.Contains(","))
                {

                    foreach (string s in exoItem.FilePath.Split(','))
                    {
                        if (!File.Exists(s))
                        {
                            return;
                        }
                        filePath.Add(s);
                    }
                }
                else
                {
                    if (!File.Exists(exoItem.FilePath))
                    {
                        return;
                    }
                    filePath.Add(exoItem.FilePath);
                }
                var fileName = new List<string>() { exoItem.FileName };
                // Task.Run is not awaited, so the handler returns at once. The loader starts off
                // the UI thread, and the push is posted back through BeginInvokeOnMainThread
                // because Xamarin.Forms navigation runs on the main thread.
                Task.Run(async () =>
                {
                    await Utils.Instance.StartLoader("Loading");
                    await Task.Delay(100);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            // ReorderData is reset to null before each DataListViewPage is built,
                            // in both places that open one.
                            Utility.Instance.ReorderData = null;
                            await Navigation.PushAsync(new DataListViewPage(fileName, filePath));
                            await Utils.Instance.StopLoader();
                        }
                        catch(Exception ex)
                        {
                            // The loader is stopped on both the success path and the failure path,
                            // so a failed push does not leave it on screen.
                            await Utils.Instance.StopLoader();
                            UIMessageController.DisplayCustomAlert($"Unable to process file: {exoItem.FileName}. Please contact tech support if problem persist.");
                        }
                    });
                });
            }
        }

        private async void SelectedTopBar_DeleteEvent(object sender, EventArgs e)
        {
            // With nothing selected, no prompt is shown and nothing is deleted.
            if (viewModel.SelectedCount > 0)
            {
                bool answer = await DisplayAlert("ALERT", $"Do you want to delete these files", "Yes", "No");
                if (answer)
                {
                    viewModel.DeleteSelectedFiles();
                }
            }
        }

        private async void SelectedTopBar_ViewEvent(object sender, EventArgs e)
        {
            // Items keep their order in ExoFileResultData. fileName gets one entry per item but
            // filePath gets one per path, so the two counts differ when an item holds comma-joined
            // paths.
            List<ExoFileModel> selectedItems = viewModel.ExoFileResultData.Where(l => l.IsSelected).ToList();
            List<string> filePath = new List<string>();
            foreach (var item in selectedItems)
            {
                if (item.FilePath.Contains(","))
                {
                    
                    foreach (string s in item.FilePath.Split(','))
                    {
                        if (!File.Exists(s))
                        {
                            return;
                        }
                        filePath.Add(s);
                    }
                }
                else
                {
                    if (!File.Exists(item.FilePath))
                    {
                        return;
                    }
                    filePath.Add(item.FilePath);
                }
            }
            var fileName = new List<string>();
            foreach (var item in selectedItems)
            {
                fileName.Add(item.FileName);
            }
            // filePath is never null here, so this only checks that some path was collected. With
            // no selection, nothing happens and selection mode stays on.
            if (filePath?.Count > 0)
            {
                await Utils.Instance.StartLoader("Loading");
                // The awaited Task.Run ends once the navigation is queued, not once the push
                // finishes, so the lines after it can run before the new page appears.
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
                        catch(Exception ex)
                        {
                            await Utils.Instance.StopLoader();
                            // The message depends on how many items were chosen: with one item,
                            // its name is shown.
                            if (fileName.Count > 1)
                            {
                                UIMessageController.DisplayCustomAlert($"Unable to process one or more files. Please contact tech support if problem persist.");
                            }
                            else
                            {
                                UIMessageController.DisplayCustomAlert($"Unable to process file: {selectedItems[0].FileName}. Please contact tech support if problem persist.");
                            }
                        }
                    });
                });

                viewModel.IsSelectionVisible = false;
                viewModel.ShowNavigationBar = true;
            }
        }

        private async void SelectedTopBar_TransferEvent(object sender, EventArgs e)
        {
            List<ExoFileModel> selectedItems = viewModel.ExoFileResultData.Where(f => f.IsSelected).ToList();
            // Bytes of every collected path are added up here, each length cast to int, and the
            // total is passed to IsMemoryAvailable.
            int transferFileSize = 0;
            List<string> filePath = new List<string>();
            foreach (var item in selectedItems)
            {
                if (item.FilePath.Contains(","))
                {
                    
                    foreach (string s in item.FilePath.Split(','))
                    {
                        if (!File.Exists(s))
                        {
                            return;
                        }
                        var info = new FileInfo(s);
                        if (info != null)
                        {
                            transferFileSize = transferFileSize + (int)info.Length;
                        }
                        filePath.Add(s);
                    }
                }
                else
                {
                    if (!File.Exists(item.FilePath))
                    {
                        return;
                    }
                    var info = new FileInfo(item.FilePath);
                    if (info != null)
                    {
                        transferFileSize = transferFileSize + (int)info.Length;
                    }
                    filePath.Add(item.FilePath);
                }
            }

            var fileNames = new List<string>();
            foreach (var item in selectedItems)
            {
                fileNames.Add(item.FileName);
            }
            if (filePath?.Count > 0)
            {
                await Utils.Instance.StartLoader("Loading");

                // The memory check runs before any navigation. On failure the user is alerted, the
                // loader is stopped and selection mode ends without opening anything.
                if (!viewModel.IsMemoryAvailable(transferFileSize))
                {
                    UIMessageController.DisplayCustomAlert("Low memory. Unable to transfer files. Please clear the memory.");
                    await Utils.Instance.StopLoader();
                    viewModel.IsSelectionVisible = false;
                    viewModel.ShowNavigationBar = true;
                    return;
                }

                // TransferPage gets only the file names in ManualTransferMode; the paths served
                // just for the existence and size checks.
                PageNames pageName = PageNames.ManualTransferMode;
                await Task.Run(async () =>
                {
                    await Task.Delay(100);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            await Navigation.PushAsync(new TransferPage(pageName, fileNames));
                        }
                        catch (Exception ex)
                        {
                            await Utils.Instance.StopLoader();
                            UIMessageController.DisplayCustomAlert("Unable to transfer files. Please contact tech support if problem persist.");
                        }
                    });
                });

                // This runs once the navigation has been queued, so selection mode ends on this
                // page whether or not the push succeeds.
                viewModel.IsSelectionVisible = false;
                viewModel.ShowNavigationBar = true;
            }
        }
    }
}
