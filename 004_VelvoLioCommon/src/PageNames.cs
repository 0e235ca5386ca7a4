namespace VelvoLio.Common
{
    /// <summary>
    /// No explicit values: numbers follow declaration order starting at 0.
    /// </summary>
    public enum PageNames
    {
       RecordedDataPage,
       DeploymentTemplatePage,
       SiteManagementLandingPage,
       TransferBinPage
    }
}
