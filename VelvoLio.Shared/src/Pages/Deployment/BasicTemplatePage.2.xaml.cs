using VelvoLio.Models;
using VelvoLio.Shared.ViewModels.Deployment;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Deployment
{
    public partial class BasicTemplatePage : ContentPage
    {
    }
}
