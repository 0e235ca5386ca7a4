using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Overlay naming the connected sonde (DeviceTypeName of the live data context); Close hides it.
    /// </summary>
    public class SondeInformationPopUp : ContentView
    {
        public SondeInformationPopUp()
        {
            var name = new Label { HorizontalOptions = LayoutOptions.Center };
            name.SetBinding(Label.TextProperty, "DeviceTypeName");
            name.SetDynamicResource(StyleProperty, "TitleLabelStyle");
            var close = new Button { Text = "Close" };
            close.Clicked += (sender, e) => IsVisible = false;
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
            Content = new Frame
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(30),
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout { Children = { name, close } }
            };
        }
    }
}
