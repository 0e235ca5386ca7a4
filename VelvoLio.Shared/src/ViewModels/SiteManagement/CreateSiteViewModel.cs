/*
 * Backs the page that creates or edits a site. Bindable fields for name, location, description,
 * image and five custom fields feed a save command that writes a Site record through the
 * DBController singleton. The parameterless constructor starts a background GPS lookup for a new
 * site, while the Site constructor switches to edit mode and copies an existing record into the
 * fields. Setting SiteName or SiteLocation re-runs validation, which enables or disables the save
 * button. Saving either updates the record matching SiteID or inserts a new one, then navigates to
 * the site management landing page. The picture command fills MediaImage and SelectedImageSource
 * from the camera or gallery.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using VelvoLio.Controller.Functionality;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Interface;
using VelvoLio.Localization;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Shared.Helpers;
using VelvoLio.Shared.Pages.Site_Management;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace VelvoLio.Shared.ViewModels.SiteManagement
{
    public class CreateSiteViewModel : VMBase
    {
        #region Private Fields
        private ICommand _editSiteCommand;
        private ICommand _saveSiteCommand;
        /// <summary>
        /// Holds the path of a picked or taken photo, or the key "Site_DefaultPicture"; it is
        /// stored as the record's SiteImage on save.
        /// </summary>
        private string _selectedImageSource;
        private int _siteID;
        private string _siteLocation;
        private string _siteName;
        private ICommand _uploadPictureCommand;
        private string customField1;
        private string customField2;
        private string customField3;
        private string customField4;
        private string customField5;
        private bool isSaveButtonEnabled;
        private ImageSource mediaImage;
        #endregion
        #region Public Properties
        /// <summary>
        /// The same singleton that DeleteSite reaches through DBController.Instance.
        /// </summary>
        private readonly DBController _dBController = DBController.Instance;
        /// <summary>
        /// These strings are set by the location lookup, or split from a stored "lat;lon"
        /// SiteLocation when a record is loaded.
        /// </summary>
        private string _siteLatitude;
        private string _siteLongitude;
        public CreateSiteViewModel()
        {
            // This is fire-and-forget, so SiteLocation and the coordinates may arrive after the
            // page has bound. Failures are swallowed inside GetCurrentLocation.
            _= Task.Run(async () =>
            
                await GetCurrentLocation()
            );

            // A short-date string in the current culture; a new site is saved with it as its
            // creation date.
            SiteCreationDate = DateTime.Today.ToShortDateString();
            SiteList = new List<Site>();
        }
        
        public CreateSiteViewModel(Site site)
        {
            // This must be set before FetchSiteDetails runs, because that method only assigns
            // MediaImage in edit mode. No location lookup starts here, so the stored location is
            // kept.
            IsEditMode = true;
            FetchSiteDetails(site);
        }
        
        /// <summary>
        /// Each of the five custom field setters turns on its visibility flag for a non-empty
        /// value. Null or empty leaves the flag as it was, and none of them raises a change
        /// notification.
        /// </summary>
        public string CustomField1
        {
            get => customField1;
            set
            {
                customField1 = value;
                if (value?.Length > 0)
                {
                    Field1Visibility = true;
                }
            }
        }

        public string CustomField2
        {
            get => customField2;
            set
            {
                customField2 = value;
                if (value?.Length > 0)
                {
                    Field2Visibility = true;
                }
            }
        }

        public string CustomField3
        {
            get => customField3;
            set
            {
                customField3 = value;
                if (value?.Length > 0)
                {
                    Field3Visibility = true;
                }
            }
        }

        public string CustomField4
        {
            get => customField4;
            set
            {
                customField4 = value;
                if (value?.Length > 0)
                {
                    Field4Visibility = true;
                }
            }
        }

        public string CustomField5
        {
            get => customField5;
            set
            {
                customField5 = value;
                if (value?.Length > 0)
                {
                    Field5Visibility = true;
                }
            }
        }

        /// <summary>
        /// The command is created once, on first access, and its action has an empty body.
        /// </summary>
        public ICommand EditSiteCommand => _editSiteCommand ?? (_editSiteCommand =
                                               new Command(() => ExecuteEditSiteCommand()));

        public bool Field1Visibility { get; set; }

        public bool Field2Visibility { get; set; }

        public bool Field3Visibility { get; set; }

        public bool Field4Visibility { get; set; }

        public bool Field5Visibility { get; set; }

        public bool IsEditMode { get; set; }

        /// <summary>
        /// ValidateFields drives this value on each change of name or location.
        /// </summary>
        public bool IsSaveButtonEnabled
        {
            get => isSaveButtonEnabled;
            set
            {
                isSaveButtonEnabled = value;
                OnPropertyChanged("IsSaveButtonEnabled");
            }
        }

        public ImageSource MediaImage
        {
            get => mediaImage;
            set
            {
                mediaImage = value;
                OnPropertyChanged("MediaImage");
            }
        }

        public ICommand SaveSiteCommand => _saveSiteCommand ?? (_saveSiteCommand =
                                               new Command(() => ExecuteSaveSiteCommand()));

        public string SelectedImageSource
        {
            get => _selectedImageSource;
            set
            {
                _selectedImageSource = value;
                OnPropertyChanged("SelectedImageSource");
            }
        }

        public Site Site { get; set; }

        /// <summary>
        /// In edit mode this shows the record's modified date when the record has one.
        /// </summary>
        public string SiteCreationDate { get; set; }

        public string SiteDescription { get; set; }

        public int SiteID
        {
            get => _siteID;
            set
            {
                _siteID = value;
                OnPropertyChanged("SiteID");
            }
        }

        /// <summary>
        /// This setter and the SiteName setter validate on every assignment but raise no change
        /// notification themselves; GetCurrentLocation raises it for SiteLocation.
        /// </summary>
        public string SiteLocation
        {
            get => _siteLocation;
            set
            {
                _siteLocation = value;
                ValidateFields();
            }
        }
        /// <summary>
        /// Joins the coordinate strings as "lat;lon", the same layout FetchSiteDetails splits. It
        /// returns null if either part is missing.
        /// </summary>
        public string SITELOCATION {
            get { 
                if(SiteLatitude != null && SiteLongitude != null)
                {
                    return $"{SiteLatitude};{SiteLongitude}";
                }
                return null;
                    }
        }

        public string SiteLatitude
        {
            get => _siteLatitude;
            set
            {
                _siteLatitude = value;
                OnPropertyChanged("SiteLatitude");
            }
        }

        public string SiteLongitude
        {
            get => _siteLongitude;
            set
            {
                _siteLongitude = value;
                OnPropertyChanged("SiteLongitude");
            }
        }

        public string SiteName
        {
            get => _siteName;
            set
            {
                _siteName = value;
                ValidateFields();
            }
        }

        public ICommand UploadPictureCommand => _uploadPictureCommand ?? (_uploadPictureCommand =
                                                    new Command(() => ExecuteUpoadPictureCommand()));

        /// <summary>
        /// Holds the single Site built at save time, which is handed to SaveNewSite.
        /// </summary>
        private List<Site> SiteList { get; set; }

        #endregion

        #region  Public Methods
        /// <summary>
        /// Only Android is checked. When the platform settings service reports GPS off, an alert
        /// offers to turn it on, and UserSelectHandler handles the answer. On other platforms
        /// nothing happens.
        /// </summary>
        public async Task VerifyGPSstatus()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                if (!DependencyService.Get<ISettingsService>().IsGpsRunning())
                {
                    UIMessageController.DisplayAlert(TranslateHelper.Instance.GetLocalizedString("Permission_LOCATIONTITLE"),
                        TranslateHelper.Instance.GetLocalizedString("Permission_LOCATIONREQUEST"),
                        TranslateHelper.Instance.GetLocalizedString("Misc_ACCEPT"),
                        TranslateHelper.Instance.GetLocalizedString("Misc_CANCEL"),
                        UserSelectHandler);
                }
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Navigation happens only when the delete reports success; on false the page stays and no
        /// message is shown.
        /// </summary>
        internal async Task DeleteSite(Site site)
        {
            if (DBController.Instance.DeleteSite(site))
            {
                await PushPageToMasterDetailAsync(new SiteManagementLandingPage());
            }
        }
        #endregion

        #region Private Methods

        private void ExecuteEditSiteCommand()
        {
        }

        private async void ExecuteSaveSiteCommand()
        {
            // The trimmed name is assigned back, so validation and the duplicate checks below use
            // it.
            SiteName = SiteName.Trim();
            
            // A missing location (null, or the page's "Unknown Location" written back by its entry)
            // is fetched again before saving, but the site is still saved without one if that
            // lookup finds nothing.
            if (SiteLocation == null || SiteLocation == "Unknown Location")
            {
                // Awaited, so a location that is found is already in SiteLocation when the record
                // is built.
                await Task.Run(async () => await GetCurrentLocation());
            }

            // Built before the mode is known. Only the insert path uses it; edit mode copies the
            // fields onto the stored record instead.
            SiteList= new List<Site>()
                {
                    new Site
                    {
                        SiteName = SiteName.Trim(),
                        SiteLocation = SiteLocation,
                        SiteCreationDate = SiteCreationDate,
                        SiteModifiedDate = DateTime.Today.ToShortDateString(),
                        SiteImage = SelectedImageSource,
                        SiteDescription = SiteDescription,
                        CustomField1 = CustomField1,
                        CustomField2 = CustomField2,
                        CustomField3 = CustomField3,
                        CustomField4 = CustomField4,
                        CustomField5 = CustomField5
                    }
                };

            // Edit mode updates the edited record unless another site already has the name; outside
            // edit mode a new name is inserted and an existing name is rejected.
            bool siteNameRecordExist = _dBController.IsSiteNameExists(SiteName);
            // Case-insensitive match over all sites. Example: editing ID 4 while ID 7 is named
            // "north yard" and the new name is "North Yard" gives sameNameSite ID 7. The update
            // branch is then skipped, and the IsSiteNameExists result decides what follows.
            var sameNameSite = _dBController.GetSites().Find(o => string.Equals(o.SiteName, SiteName, StringComparison.OrdinalIgnoreCase));

            if (IsEditMode && (sameNameSite == null || sameNameSite.ID == SiteID))
            {
                UpdateSiteDetails();
            }
            else if (!siteNameRecordExist)
            {
                SaveNewSite(SiteList);
            }
            else if (siteNameRecordExist)
            {
                UIMessageController.DisplayCustomAlert($" site already exist.");
            }
            else
            {
                UIMessageController.DisplayCustomAlert($"Error occured.");
            }
        }

        private async void ExecuteUpoadPictureCommand()
        {
            // Passes the cancel text and an empty destruction label. The result is null when the
            // sheet is dismissed without a choice.
            string action = await Application.Current.MainPage.DisplayActionSheet(
                                   TranslateHelper.Instance.GetLocalizedString("Site_UPLOADSITEIMAGE"),
                                   TranslateHelper.Instance.GetLocalizedString("Misc_CANCEL"), "",
                                   new string[]
                                   {
                                       TranslateHelper.Instance.GetLocalizedString("Site_REMOVEPICTURE"),
                                       TranslateHelper.Instance.GetLocalizedString("Misc_CAMERA"),
                                       TranslateHelper.Instance.GetLocalizedString("Misc_GALLERY")
                                   });
            // Matching is on the same localized labels that the action sheet shows.
            if (action != null)
            {
                switch (action)
                {
                    case string s when s == TranslateHelper.Instance.GetLocalizedString("Misc_CANCEL"):
                        return;
                    case string s when s == TranslateHelper.Instance.GetLocalizedString("Site_REMOVEPICTURE"):
                        MediaImage = null;
                        // Resets to the default image key that FetchSiteDetails also uses when a
                        // record has no image.
                        SelectedImageSource = "Site_DefaultPicture";
                        return;
                    case string s when s == TranslateHelper.Instance.GetLocalizedString("Misc_CAMERA"):
                        await TakePictureasync();
                        return;
                    case string s when s == TranslateHelper.Instance.GetLocalizedString("Misc_GALLERY"):
                        await PickPictureasync();
                        break;
                }
            }
        }

        /// <summary>
        /// Assigning SiteName and SiteLocation here runs ValidateFields, so the save button state
        /// reflects the loaded record.
        /// </summary>
        private void FetchSiteDetails(Site site)
        {
            if (site != null)
            {
                SiteID = site.ID;
                SiteName = site?.SiteName;
                SiteDescription = site?.SiteDescription;                
                SiteLocation = site?.SiteLocation;
                if(!string.IsNullOrEmpty(SiteLocation) && SiteLocation != "Unknown Location")
                {
                    // Expects the "lat;lon" layout written by GetCurrentLocation. For example,
                    // "51.507218;-0.127586" gives latitude "51.507218" and longitude "-0.127586".
                    string[] latlon = SiteLocation.Split(';');
                    SiteLatitude = latlon[0];
                    SiteLongitude = latlon[1];
                }                
                if(site.SiteImage == null)
                {
                    // Writes the default key onto the passed-in Site object itself, not only onto
                    // the view model.
                    site.SiteImage = "Site_DefaultPicture";
                }

                SelectedImageSource = site?.SiteImage;

                if (IsEditMode)
                {
                    // The image string converts implicitly to a file-based ImageSource.
                    MediaImage = site?.SiteImage;
                }
                
                if (site.SiteModifiedDate != null)
                {
                    // When present, the modified date replaces the creation date shown on the
                    // page.
                    SiteCreationDate = site.SiteModifiedDate;
                }

                CustomField1 = site?.CustomField1;
                CustomField2 = site?.CustomField2;
                CustomField3 = site?.CustomField3;
                CustomField4 = site?.CustomField4;
                CustomField5 = site?.CustomField5;
            }
        }

        /// <summary>
        /// Copies the whole media stream into memory and Base64-encodes it. Any failure shows the
        /// exception message as a toast and yields an empty string.
        /// </summary>
        private async Task<string> GetBase64String(MediaFile imageLocation)
        {
            string base64ImageString = string.Empty;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                await imageLocation.GetStream().CopyToAsync(memoryStream);
                base64ImageString = Convert.ToBase64String(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
               
                DependencyService.Get<IMessage>().ShowToastMessage(ex.Message);

            }
            return string.IsNullOrEmpty(base64ImageString) ? string.Empty : base64ImageString;
        }

        private async Task GetCurrentLocation()
        {
            // Every exception is swallowed, so callers never see a failure; the location simply
            // stays as it was.
            try
            {
                var permissionStatus= await PermissionHelper.Instance.CheckAndRequestPermission(Permission.Location);
                // The GPS check runs whatever the permission result is, so on Android the
                // enable-GPS prompt can appear even when permission was not granted.
                await VerifyGPSstatus();
                if (permissionStatus == PermissionStatus.Granted)
                {
                    // This uses the last known position rather than a fresh fix. It is null when
                    // the device has none, and then the fields stay unchanged.
                    var location = await Geolocation.GetLastKnownLocationAsync();

                    if (location != null)
                    {
                        // Invariant culture keeps '.' as the decimal separator so the text fits
                        // VerifySiteLocation's pattern. For example, 51.5072178 and -0.1275862
                        // give "51.507218;-0.127586". The setter validates, and the notification
                        // then refreshes the bound entry.
                        SiteLocation = Math.Round(location.Latitude, 6).ToString(CultureInfo.InvariantCulture) + ";" + Math.Round(location.Longitude, 6).ToString(CultureInfo.InvariantCulture);
                        OnPropertyChanged("SiteLocation");
                        // These two use the current culture, and longitude keeps seven decimals,
                        // so their text can differ from the parts of SiteLocation.
                        SiteLatitude = Math.Round(location.Latitude, 6).ToString();
                        SiteLongitude = Math.Round(location.Longitude, 7).ToString();
                    }
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
                // Unable to get location
            }
        }

        /// <summary>
        /// Picks a gallery photo scaled to the plugin's Medium size. Cancelling clears MediaImage
        /// but keeps SelectedImageSource, so a later save keeps the earlier path or key.
        /// </summary>
        private async Task PickPictureasync()
        {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await
                Application.Current.MainPage.DisplayAlert("Not supported", "Your device does not currently support this functionality", "Ok");
                return;
            }

            var pickMediaOptions=new PickMediaOptions()
            {
                PhotoSize = PhotoSize.Medium,
            };
            var selectedImageFile = await CrossMedia.Current.PickPhotoAsync(pickMediaOptions);
            
            if (selectedImageFile == null)
            {
                MediaImage = null;
                return;
            }
            // The factory reopens the file stream each time the image is loaded.
            MediaImage = ImageSource.FromStream(() => selectedImageFile.GetStream());
            SelectedImageSource = selectedImageFile?.Path;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. A failure shows only a generic toast,
        /// and no navigation happens.
        /// </summary>
        private async void SaveNewSite(List<Site> sites)
        {
            try
            {
                _dBController.SaveSite(sites);

                await PushPageToMasterDetailAsync(new SiteManagementLandingPage());

                // The message names the first site in the list.
                UIMessageController.DisplayCustomAlert($"{sites[0]?.SiteName} site added successfully.");

            }
            catch (Exception)
            {
                
                DependencyService.Get<IMessage>().ShowToastMessage("SQLITe exception");

            }
        }

        /// <summary>
        /// Takes a front-camera photo and saves it to the device album under the fixed directory
        /// name. Width or height is capped at 2000 pixels, and compression quality is 75. Plugin
        /// failures are shown as a toast.
        /// </summary>
        private async Task TakePictureasync()
        {
            try
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert("Not supported", "Your device does not currently support this functionality", "Ok");
                    return;
                }
                
                var selectedImageFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "Bralevo",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = CameraDevice.Front,
                    Name = $"Bralevo{Guid.NewGuid().ToString().Trim()}.png"
                });
                if (selectedImageFile == null)
                {
                    MediaImage = null;
                    return;
                }
                // The factory takes the stream and then disposes the media file.
                MediaImage = ImageSource.FromStream(() =>
                {var stream = selectedImageFile.GetStream();
                    selectedImageFile.Dispose();
                    return stream;
                });
                SelectedImageSource = selectedImageFile?.Path;
            }
            catch (Exception e)
            {
               
                DependencyService.Get<IMessage>().ShowToastMessage(e.Message);


            }
        }

        /// <summary>
        /// Looks up the record by the ID of the site being edited, so a rename updates that record.
        /// </summary>
        private async void UpdateSiteDetails()
        {
            try
            {
                // Loads all sites to find the one with the edited site's ID.
                var updateSite = _dBController.GetSites().Find(o => o.ID == SiteID);

                // If no record has SiteID, nothing is saved and no message appears.
                if (updateSite!=null)
                {
                    updateSite.SiteName = SiteName;
                    updateSite.SiteLocation = SiteLocation;
                    // The stored creation date is left untouched; only the modified date moves to
                    // today.
                    updateSite.SiteModifiedDate = DateTime.Today.ToShortDateString();
                    updateSite.SiteImage = SelectedImageSource;
                    updateSite.SiteDescription = SiteDescription;
                    updateSite.CustomField1 = CustomField1;
                    updateSite.CustomField2 = CustomField2;
                    updateSite.CustomField3 = CustomField3;
                    updateSite.CustomField4 = CustomField4;
                    updateSite.CustomField5 = CustomField5;  


                    _dBController.UpdateSite(updateSite);
                    
                    await PushPageToMasterDetailAsync(new SiteManagementLandingPage());

                    UIMessageController.DisplayCustomAlert($"{SiteName} site updated successfully.");
                }
                
            }
            catch (Exception e)
            {
                DependencyService.Get<IMessage>().ShowToastMessage(e.Message);

            }
        }

        /// <summary>
        /// Receives the user's answer to the GPS alert. Only a positive answer asks the platform
        /// service to open the GPS setting.
        /// </summary>
        private void UserSelectHandler(bool result)
        {
            if (result)
            {
                DependencyService.Get<ISettingsService>().EnableGPSsetting();
            }

        }

        /// <summary>
        /// The save button needs both a valid name and an acceptable location.
        /// </summary>
        private void ValidateFields()
        {
            if (VerifySiteName(SiteName) && VerifySiteLocation(SiteLocation))
            {
                IsSaveButtonEnabled = true;
            }
            else
            {
                IsSaveButtonEnabled = false;
            }
        }

        /// <summary>
        /// An empty value or "Unknown Location" passes, so a site can be saved without coordinates.
        /// Otherwise the text must be a latitude from -90 to 90, a semicolon and optional spaces,
        /// then a longitude from -180 to 180, each with an optional sign and decimals. For example,
        /// "51.507218; -0.127586" passes and "91;10" fails. A match taking over 250 ms counts as
        /// invalid.
        /// </summary>
        private bool VerifySiteLocation(string strIn)
        {
            if(string.IsNullOrEmpty(strIn) || strIn == "Unknown Location")
            {
                return true;
            }
            try
            {
                if (Regex.IsMatch(strIn, @"^[-+]?([1-8]?\d(\.\d+)?|90(\.0+)?);\s*[-+]?(180(\.0+)?|((1[0-7]\d)|([1-9]?\d))(\.\d+)?)$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                {
                    return true;
                }

                return false;
            }
            catch (RegexMatchTimeoutException e)
            {
                return false;
            }
        }

        /// <summary>
        /// Null or empty fails. The name must be words of letters, digits, '_' or '-' joined by
        /// single spaces: "North Yard-2" passes, while "North  Yard" or " North" fails. A timeout
        /// counts as invalid.
        /// </summary>
        private bool VerifySiteName(string strIn)
        {
            if(string.IsNullOrEmpty(strIn))
            {
                return false;
            }
            try
            {
                if (Regex.IsMatch(strIn, @"^[a-zA-Z0-9_-]+( [a-zA-Z0-9_-]+)*$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                {
                    return true;
                }

                return false;
            }
            catch (RegexMatchTimeoutException e)
            {
                return false;
            }
        }

        #endregion
    }
}
