using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Newtonsoft.Json;
using VelvoLio.Common;
using VelvoLio.Controller.Functionality;
using VelvoLio.Interface;
using VelvoLio.Interfaces;
using VelvoLio.Models;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.DataManagement
{
    /// <summary>
    /// Transfer page: e-mails the selected data files, sites or templates to the address given.
    /// </summary>
    public class TransferPageViewModel : VMBase
    {
        private readonly List<CreateDeployTemplateModel> _templates;
        private readonly List<Site> _sites;
        private readonly List<string> _fileNames;
        private string _email;
        private string _subject;
        private string _message;

        public TransferPageViewModel(PageNames pageName, List<string> fileNames, List<CreateDeployTemplateModel> templateModel = null, List<Site> selectedSites = null)
        {
            _templates = templateModel;
            _sites = selectedSites;
            _fileNames = fileNames ?? new List<string>();
            AttachedFileNames = fileNames == null ? string.Empty : string.Join(Environment.NewLine, fileNames);
            TransferCommand = new Command(OnTransferExecuted);
            // The data pages show the loader before they open this page and leave it to this page to close.
            _ = Utils.Instance.StopLoader();
        }

        public string Email
        {
            get => _email;
            set { _email = value; OnPropertyChanged(); }
        }

        public string Subject
        {
            get => _subject;
            set { _subject = value; OnPropertyChanged(); }
        }

        public string Message
        {
            get => _message;
            set { _message = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// One name a line; empty hides the "Attached" label.
        /// </summary>
        public string AttachedFileNames { get; private set; }

        public ICommand TransferCommand { get; private set; }

        /// <summary>
        /// The e-mail carries the message, the names of the attached items and, for sites and
        /// templates, their saved details; the named files in "Data Management" are attached.
        /// </summary>
        private async void OnTransferExecuted()
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                UIMessageController.DisplayCustomAlert("Please enter an email id");
                return;
            }

            var body = Message ?? string.Empty;
            if (!string.IsNullOrEmpty(AttachedFileNames))
            {
                body += Environment.NewLine + Environment.NewLine + "Attached:" + Environment.NewLine + AttachedFileNames;
            }
            if (_sites != null && _sites.Count > 0)
            {
                body += Environment.NewLine + JsonConvert.SerializeObject(_sites, Formatting.Indented);
            }
            if (_templates != null && _templates.Count > 0)
            {
                body += Environment.NewLine + JsonConvert.SerializeObject(_templates, Formatting.Indented);
            }

            var email = new EmailMessage
            {
                Subject = Subject,
                Body = body,
                To = new List<string> { Email.Trim() }
            };
            foreach (var fileName in _fileNames)
            {
                var path = Path.Combine(DependencyService.Get<IExport>().RootFilePath("Data Management"), fileName);
                if (File.Exists(path))
                {
                    email.Attachments.Add(new EmailAttachment(path));
                }
            }
            try
            {
                await Xamarin.Essentials.Email.ComposeAsync(email);
            }
            catch (FeatureNotSupportedException)
            {
                DependencyService.Get<IMessage>().ShowToastMessage("Email is not supported on this device");
            }
        }
    }
}
