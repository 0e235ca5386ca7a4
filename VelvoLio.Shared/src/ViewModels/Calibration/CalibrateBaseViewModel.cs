namespace VelvoLio.Shared.ViewModels.Calibration
{
    /// <summary>
    /// Common base of the calibration pages' view models; loading state and the appearing hook
    /// come from VMBase.
    /// </summary>
    public class CalibrateBaseViewModel : VMBase
    {
    }
}
