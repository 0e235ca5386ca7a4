/*
 * Enumerates four application pages plus None, which takes the default underlying value 4.
 */
using Newtonsoft.Json;

namespace VelvoLio.Shared.ViewModels.DataModels
{
    /// <summary>
    /// Application page.
    /// </summary>
    public enum ApplicationPage
    {
        LandingPage,
        LiveData,
        EditParameters,
        SetInterval,
        None
    }
}
