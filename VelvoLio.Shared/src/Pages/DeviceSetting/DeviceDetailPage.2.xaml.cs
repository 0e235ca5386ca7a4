/*
 * Builds in code the list-row template for selectable items, each row showing a Name label beside
 * a check box bound to IsSelected. The template creates a fresh cell per row, and the label style
 * is looked up in the page's resources first, then the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using VelvoLio.Common;
using VelvoLio.Models;
using VelvoLio.Shared.CustomControls;
using VelvoLio.Shared.ViewModels;
using VelvoLio.Shared.Views;
using Xamarin.Essentials;

namespace VelvoLio.Shared.Pages.DeviceSetting
{
    public partial class DeviceDetailPage : ContentPage
	{
        private DataTemplate CreateSelectableItemTemplate()
        {
            // The method group makes each row build its own cell and controls.
            return new DataTemplate(CreateSelectableItemCell);
        }

        private ViewCell CreateSelectableItemCell()
        {
            var cell = new ViewCell();
            // A name scope per cell lets every row register "radioSelected" without clashing.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "Name");
            // If no resource has this key, FindStyle returns null and the label keeps its default
            // look.
            nameLabel.Style = FindStyle("listItemPrimaryStyle");

            var nameLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5, 10, 10),
                Spacing = 0
            };
            nameLayout.Children.Add(nameLabel);

            var radioSelected = new CustomCheckBox
            {
                StyleId = "radioSelected",
                AutomationId = "radioSelected"
            };
            ((INameScope)nameScope).RegisterName("radioSelected", radioSelected);
            radioSelected.SetBinding(CustomCheckBox.CheckedProperty, "IsSelected");

            var checkLayout = new StackLayout
            {
                Padding = new Thickness(0, 5, 10, 10)
            };
            checkLayout.Children.Add(radioSelected);

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            rowLayout.Children.Add(nameLayout);
            rowLayout.Children.Add(checkLayout);

            cell.View = rowLayout;
            return cell;
        }

        private Style FindStyle(string key)
        {
            // Page resources win when both levels define the key; a found value that is not a
            // Style returns null instead of falling back to the application.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
