/*
 * Code-behind for a page that lists one or more files. The constructor builds a DataListViewModel
 * from matching name and path lists and binds it to the page. The click handlers read those lists
 * back through vm to open a grid view, save the column order or start a transfer. GridIcon_Clicked
 * and Transfer_Clicked show a loader, wait briefly on a background task, then push the next page
 * from the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.ViewModels;
using VelvoLio.Shared.ViewModels.DataManagement;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataListViewPage
    {
        /// <summary>
        /// The same instance is the BindingContext, and every handler reads its FileName and
        /// FilePath lists.
        /// </summary>
        private DataListViewModel vm;
        public DataListViewPage(List<string> FileName, List<string> FilePath)
        {
            InitializeComponent();

            // Assigning both in one statement keeps vm and the BindingContext pointing at the same
            // view model.
            BindingContext = vm = new DataListViewModel(FileName, FilePath);
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void GridIcon_Clicked(object sender, EventArgs e)
        {
            // The loader is started and a 100 ms wait runs off the UI thread, then navigation is
            // posted back to the main thread.
            await Task.Run(async() =>
            {
                await Utils.Instance.StartLoader("Loading");
                await Task.Delay(100);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // The shared page index is set to 0 before the data view is pushed.
                        Utility.Instance.currentPageIndex = 0;
                        await Navigation.PushAsync(new Views.DataViewPage(vm.FilePath, vm.FileName));

                        await Utils.Instance.StopLoader();
                    }
                    catch (Exception)
                    {
                        await Utils.Instance.StopLoader();

                        // With several files the alert names none of them; with exactly one, it
                        // names FileName[0].
                        if (vm.FileName.Count > 1)
                        {
                            UIMessageController.DisplayCustomAlert("Unable to process one or more files. Please contact tech support if problem persist.");
                            return;
                        }

                        UIMessageController.DisplayCustomAlert($"Unable to process file: {vm.FileName[0]}. Please contact tech support if problem persist.");
                    }
                });
            });
            // This runs once the background task ends, which happens as soon as the main-thread
            // callback has been queued.
            Navigation.RemovePage(this);

        }

        private async void OnSaveClick(object sender, EventArgs e)
        {
            await Utils.Instance.StartLoader("Loading");
            await vm.SaveNewColumnOrder();
        }

        private async void Transfer_Clicked(object sender, EventArgs e)
        {
               // ToList copies the lists, so the names handed to TransferPage are a snapshot taken
               // at click time.
               List<string> selectedFileNames = vm.FileName.ToList();
               List<string> selectedFilePaths = vm.FilePath.ToList();

               // Running total in bytes of every selected file, with each length cast to int,
               // checked against available memory below.
               int transferFileSize = 0;

               foreach(var path in selectedFilePaths)
               {
                // One path entry can hold several comma-separated paths, each sized on its own;
                // for example "a.csv,b.csv" at 10 and 20 bytes adds 30.
                if (path.Contains(","))
                {
                    var listPath = path.Split(',');
                    foreach (var fPath in listPath)
                    {
                        // A missing file ends the handler with no alert and before the loader
                        // starts, so nothing is transferred.
                        if (!System.IO.File.Exists(fPath)) 
                        {
                            return; 
                        }


                        System.IO.FileInfo fInfo = new System.IO.FileInfo(fPath);
                        if (fInfo != null) transferFileSize += (int)fInfo.Length;
                    }
                }
                else
                {
                    if (!System.IO.File.Exists(path)) 
                    { 
                        return; 
                    }
                    System.IO.FileInfo fInfo = new System.IO.FileInfo(path);
                    if (fInfo != null) transferFileSize += (int)fInfo.Length;
                }
                   
               }

               await Utils.Instance.StartLoader("Loading");

            // If memory is short, the alert is shown and the loader is stopped before returning,
            // so no transfer page is opened.
            if(!vm.IsMemoryAvailable(transferFileSize))
            {
                UIMessageController.DisplayCustomAlert("Low memory. Unable to transfer files. Please clear the memory.");
                await Utils.Instance.StopLoader();
                return;
            }

            // As in GridIcon_Clicked, a 100 ms background wait comes before the push is posted to
            // the main thread.
            await Task.Run(async () =>
            {
                await Task.Delay(100);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(new TransferPage(PageNames.None, selectedFileNames));
                });
            });
        }

        private void OpenPopupMenu(object sender, EventArgs e)
        {

        }
    }
}
