/*
 * Navigation page identifiers numbered implicitly from 0; the last three members are aliases
 * sharing the values of RecordedDataPage, DeploymentTemplatePage and SiteManagementLandingPage.
 */
namespace VelvoLio.Common
{
    public enum PageNames
    {
       RecordedDataPage,
       DeploymentTemplatePage,
       SiteManagementLandingPage,
       TransferBinPage,
       None,
       UploadPage,
       DownloadPage,
       UploadFileTransferPage,
       DownloadFileTransferPage,
       ManualTransferMode,
       DATA_MANAGEMENT = RecordedDataPage,
       DeploymentTemplate = DeploymentTemplatePage,
       TransferSelection = SiteManagementLandingPage
    }
}
