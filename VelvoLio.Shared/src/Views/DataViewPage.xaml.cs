/*
 * Shows data from one or more files through a DataViewViewModel built from parallel lists of file
 * paths and names. From here the user can open a list view of the same files, go to a transfer
 * page after a storage check, or go back. Saving a new column order rebuilds this page with the
 * same files and removes the old one. Navigation runs on the main thread after a short delay on a
 * background task, while Utils shows a loading overlay.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.ViewModels.DataManagement;
using Xamarin.Forms;
using VelvoLio.Shared.Pages;
using System.IO;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;

namespace VelvoLio.Shared.Views
{
    public partial class DataViewPage : ContentPage
    {
        /// <summary>
        /// The view model is also the BindingContext, and the handlers read its FilePath and
        /// FileName lists.
        /// </summary>
        DataViewViewModel vm;        

        public DataViewPage(List<string> filePath, List<string> fileName)
        {

            InitializeComponent();
            BindingContext = vm = new DataViewViewModel(filePath, fileName);
        }

        void BackButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Shows the loader, then on the main thread resets the shared page index to 0 so the list
        /// page opens at its first page. If opening fails, the loader is stopped and an alert is
        /// shown. The alert names the file when there is only one and speaks of several files
        /// otherwise.
        /// </summary>
        async void ListViewIcon_Clicked(object sender, EventArgs e)
        {
            await Task.Run(async () =>
            {
                await Utils.Instance.StartLoader("Loading");
                await Task.Delay(100);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        Utility.Instance.currentPageIndex = 0;
                        await Navigation.PushAsync(new DataListViewPage(vm.FileName, vm.FilePath));
                    }
                    catch (Exception)
                    {
                        await Utils.Instance.StopLoader();
                        if (vm.FileName.Count > 1)
                        {
                            UIMessageController.DisplayCustomAlert("Unable to process one or more files. Please contact tech support if problem persist.");
                            return;
                        }

                        UIMessageController.DisplayCustomAlert("Unable to process file: " + vm.FileName[0] + ". Please contact tech support if problem persist.");
                    }
                });
            });
            // Takes this page off the stack, so going back from the list page skips it.
            Navigation.RemovePage(this);
        }

        async void Transfer_Clicked(object sender, EventArgs e)
        {
            List<string> selectedFileNames = vm.FileName.ToList();
            var csvFilePaths = vm.FilePath.ToList();
            int transferFileSize = 0;
            // Adds up the bytes of every file to transfer, and an entry may hold several paths
            // joined by commas. For example, "a.csv,b.csv" with files of 1000 and 2000 bytes gives
            // 3000. If any file is missing, the method returns with no loader or message.
            foreach (var item in csvFilePaths)
            {
                if(item.Contains(","))
                {
                    var splittedpath = item.Split(',');
                    foreach (var split in splittedpath)
                    {
                        if (!File.Exists(split))
                            return;

                        FileInfo filesize = new FileInfo(split);
                        if(filesize != null)
                        {
                            transferFileSize += (int)filesize.Length;
                        }
                    }
                }
                else
                {
                    if (!File.Exists(item))
                        return;

                    FileInfo filesize = new FileInfo(item);
                    if (filesize != null)
                    {
                        transferFileSize += (int)filesize.Length;
                    }

                }



            }

            await Utils.Instance.StartLoader("Loading");
            // The summed size is checked before navigating, and on failure nothing is pushed.
            if (!vm.IsMemoryAvailable(transferFileSize))
            {
                UIMessageController.DisplayCustomAlert("Low memory. Unable to transfer files. Please clear the memory.");
                await Utils.Instance.StopLoader();
                return;
            }

            PageNames pageName = PageNames.None;
            await Task.Run(async () =>
            {
                await Task.Delay(100);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(new TransferPage(pageName, selectedFileNames));
                });
            });
        }

        void OnSaveClick(object sender, EventArgs e)
        {
            // Disables the reorder bar so the save can't be started again while it runs.
            gdNavBarReorder.IsEnabled = false;
            Task.Run(async () =>
            {
                await Utils.Instance.StartLoader("Loading");
                vm.SaveNewColumnOrder(sender);
                await Task.Delay(500);
                var filePath = vm.FilePath;
                var fileName = vm.FileName;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // A fresh page with the same files shows the saved column order, and this page
                    // is then removed from the stack.
                    await Navigation.PushAsync(new DataViewPage(filePath, fileName));
                    await Utils.Instance.StopLoader();
                    Navigation.RemovePage(this);
                });
            });
        }
    }
}
