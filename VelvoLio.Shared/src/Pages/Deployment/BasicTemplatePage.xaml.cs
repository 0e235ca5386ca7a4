/*
 * Builds the BASIC template page entirely in code and binds every control to an inherited binding
 * context by property name. Two pairs of views share the root grid's cells and alternate on
 * IsViewModeVisible. When it is false, the editable form in row 0 and the Cancel/Save bar in row 1
 * show. When it is true, the read-only summary in row 0 and the "Apply to the Sonde" bar in row 1
 * show. A translucent busy overlay bound to IsLoading covers both rows. Shared factory helpers
 * build the interval block, the filled frames and the dropdown fields, and all colours and fonts
 * are resolved through GetResource.
 */
using VelvoLio.Common;
using VelvoLio.Shared.Converters;
using VelvoLio.Shared.Views;
using Rg.Plugins.Popup.Extensions;
using System;
 
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.Deployment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasicTemplatePage : ContentPage
    {
        /// <summary>
        /// Holds this page. CreateIntervalPicker uses it as an explicit binding source, so it must
        /// be assigned before any picker is built.
        /// </summary>
        private BasicTemplatePage BasicTemplate;
        /// <summary>
        /// Busy overlay spanning both root rows. Its visibility follows IsLoading.
        /// </summary>
        private Grid gdProg;
        private ActivityIndicator prog;

        /// <summary>
        /// Calls the private InitializeComponent below, which builds the whole layout in code.
        /// </summary>
        public BasicTemplatePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancel button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Passes the runtime type name, so a subclass would report its own name rather than
            // "BasicTemplatePage". The tabbed page is shown only after the connection page has
            // been stopped.
            App.StopActiveConnectionPage(this.GetType().Name);
            App.ShowTabbedPage();
        }

        /// <summary>
        /// Builds the page layout
        /// </summary>
        private void InitializeComponent()
        {
            BasicTemplate = this;

            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);

            var rowHeight = new OnPlatform<GridLength>();
#pragma warning disable CS0618
            rowHeight.Android = new GridLength(65);
#pragma warning restore CS0618
            Resources = new ResourceDictionary();
            Resources.Add("RowHeight", rowHeight);
            Title = "BASIC";

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

            rootGrid.Children.Add(CreateEditView(rowHeight));
            rootGrid.Children.Add(CreateReadOnlyView());
            rootGrid.Children.Add(CreateEditButtons());
            rootGrid.Children.Add(CreateApplyButton());

            gdProg = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.GhostWhite,
                Opacity = 0.8
            };
            Grid.SetRow(gdProg, 0);
            Grid.SetRowSpan(gdProg, 2);
            gdProg.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", BindingMode.TwoWay));

            var progStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            prog = new ActivityIndicator
            {
                BackgroundColor = Color.Transparent,
                IsRunning = true,
                IsEnabled = true,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            prog.SetDynamicResource(ActivityIndicator.ColorProperty, "PrimaryColor");
            progStack.Children.Add(prog);
            gdProg.Children.Add(progStack);
            rootGrid.Children.Add(gdProg);

            ((INameScope)nameScope).RegisterName("BasicTemplate", this);
            ((INameScope)nameScope).RegisterName("gdProg", gdProg);
            ((INameScope)nameScope).RegisterName("prog", prog);

            Content = rootGrid;
        }

        /// <summary>
        /// Looks up a resource on the page first, then on the application
        /// </summary>
        private object GetResource(string key)
        {
            // Page resources are checked first. In practice only "RowHeight" lives there; colour
            // and font keys fall through to the application dictionary.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            var resource = Application.Current.Resources[key];
            // The font keys hold OnPlatform values, which XAML would resolve for the running
            // platform; a plain cast to string cannot.
            return resource is OnPlatform<string> platformValue ? (string)platformValue : resource;
        }

        /// <summary>
        /// Sets only row, column and column span; row span keeps its default. Example:
        /// PlaceInGrid(v, 2, columnSpan: 2) puts v in row 2, column 0, across both columns.
        /// </summary>
        private static void PlaceInGrid(View view, int row, int column = 0, int columnSpan = 1)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnSpan);
        }

        /// <summary>
        /// Editable form shown when IsViewModeVisible is false, via the inverse converter. Rows 0–4
        /// use the platform row height and row 5 is Auto so the description editor can grow.
        /// </summary>
        private ScrollView CreateEditView(OnPlatform<GridLength> rowHeight)
        {
            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 0);
            scrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsViewModeVisible", converter: new InverseBoolConverter()));

            var grid = new Grid { ColumnSpacing = 30, RowSpacing = 15, Padding = new Thickness(10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Only Android has a value in rowHeight. The OnPlatform value is converted for the
            // running platform each time it is assigned to a row height.
            for (int i = 0; i < 5; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = rowHeight });
            }
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var templateEntry = new LabelEntryView { AutomationId = "lblEntryTemplate" };
            templateEntry.SetValue(LabelEntryView.TitleProperty, "Template name *");
            templateEntry.SetBinding(LabelEntryView.EntryTextProperty, new Binding("TemplateName", BindingMode.TwoWay));
            // Max lengths are set as strings. The template name allows 32, the prefix 17 and the
            // description 252.
            templateEntry.SetValue(LabelEntryView.MaxLengthProperty, "32");
            templateEntry.SetValue(LabelEntryView.PlaceholderProperty, "Template");
            PlaceInGrid(templateEntry, 0, columnSpan: 2);
            grid.Children.Add(templateEntry);

            var intervalGrid = CreateIntervalGrid("Logging interval time *");
            // Columns 0–3 hold hours, minutes, seconds and milliseconds. Minutes and seconds share
            // MinuteSecondList but write to separate selected properties.
            intervalGrid.Children.Add(CreateIntervalPicker("Hrs.", "H", "HourList", "SelectedHour", 0));
            intervalGrid.Children.Add(CreateIntervalPicker("Min", "M", "MinuteSecondList", "SelectedMinute", 1));
            intervalGrid.Children.Add(CreateIntervalPicker("Sec", "S", "MinuteSecondList", "SelectedSecond", 2));
            intervalGrid.Children.Add(CreateIntervalPicker("mSec", "mS", "MilliSecondList", "SelectedMilliSecond", 3));
            grid.Children.Add(CreateFilledFrame(intervalGrid, 1));

            var prefixEntry = new LabelEntryView { AutomationId = "lblEntryFileNamePrefix" };
            prefixEntry.SetValue(LabelEntryView.TitleProperty, "File name prefix");
            prefixEntry.SetBinding(LabelEntryView.EntryTextProperty, new Binding("FileNamePrefix", BindingMode.TwoWay));
            prefixEntry.SetValue(LabelEntryView.MaxLengthProperty, "17");
            prefixEntry.SetValue(LabelEntryView.PlaceholderProperty, "Prefix");
            PlaceInGrid(prefixEntry, 2, columnSpan: 2);
            grid.Children.Add(prefixEntry);

            // Rows 3 and 4 use the same dropdown layout. Each binds its text and the command run
            // when its dropdown icon is tapped.
            grid.Children.Add(CreateDropdownField("Site name", "entrySiteName", "SiteName", "Site Name", "SiteNameDropdownCommand", 3));
            grid.Children.Add(CreateDropdownField("User name", "entryUserId", "UserName", "User Name", "UserNameDropdownCommand", 4));

            var descriptionEditor = new LabelEditorView { AutomationId = "lblEditorTemplateDesc" };
            descriptionEditor.SetValue(LabelEditorView.TitleProperty, "Template description");
            descriptionEditor.SetBinding(LabelEditorView.EditorTextProperty, new Binding("TemplateDesc", BindingMode.TwoWay));
            descriptionEditor.SetValue(LabelEditorView.MaxLengthProperty, "252");
            descriptionEditor.SetValue(LabelEditorView.PlaceholderProperty, "Description");
            PlaceInGrid(descriptionEditor, 5, columnSpan: 2);
            grid.Children.Add(descriptionEditor);

            scrollView.Content = grid;
            return scrollView;
        }

        /// <summary>
        /// Read-only counterpart of CreateEditView with the same rows and bound properties, so both
        /// modes show each value in the same place. All six rows are Auto because plain labels need
        /// no fixed height.
        /// </summary>
        private ScrollView CreateReadOnlyView()
        {
            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 0);
            scrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsViewModeVisible"));

            var grid = new Grid { ColumnSpacing = 30, RowSpacing = 15, Padding = new Thickness(10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int i = 0; i < 6; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            grid.Children.Add(CreateReadOnlyField("lblTemplate", "Template name", "TemplateName", 0));

            var intervalGrid = CreateIntervalGrid("Logging interval time");
            intervalGrid.Children.Add(CreateIntervalValue("SelectedHour", 0));
            intervalGrid.Children.Add(CreateIntervalValue("SelectedMinute", 1));
            intervalGrid.Children.Add(CreateIntervalValue("SelectedSecond", 2));
            intervalGrid.Children.Add(CreateIntervalValue("SelectedMilliSecond", 3));
            grid.Children.Add(CreateFilledFrame(intervalGrid, 1));

            grid.Children.Add(CreateReadOnlyField("lblFileNamePrefix", "File name prefix", "FileNamePrefix", 2));
            grid.Children.Add(CreateReadOnlyField("lblSiteName", "Site name", "SiteName", 3));
            grid.Children.Add(CreateReadOnlyField("lblUserName", "User name", "UserName", 4));
            grid.Children.Add(CreateReadOnlyField("lblTemplateDesc", "Template description", "TemplateDesc", 5));

            scrollView.Content = grid;
            return scrollView;
        }

        /// <summary>
        /// Bottom bar for edit mode, placed in the root grid's 60-unit row 1. It is hidden in view
        /// mode, where CreateApplyButton's frame takes the same cell.
        /// </summary>
        private Frame CreateEditButtons()
        {
            var buttonGrid = new Grid
            {
                ColumnSpacing = 20,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var cancelButton = new Button
            {
                Text = "Cancel",
                BorderColor = (Color)GetResource("PrimaryColor"),
                BorderWidth = 1,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                CornerRadius = 3,
                TextColor = (Color)GetResource("PrimaryColor")
            };
            // Cancel uses a direct event handler, while Save runs the view-model command.
            cancelButton.Clicked += CancelButton_Clicked;
            Grid.SetColumn(cancelButton, 0);
            buttonGrid.Children.Add(cancelButton);

            var saveButton = new Button
            {
                Text = "Save",
                BackgroundColor = (Color)GetResource("PrimaryColor"),
                CornerRadius = 3,
                HorizontalOptions = LayoutOptions.Fill,
                BorderWidth = 1,
                TextColor = Color.White
            };
            saveButton.SetBinding(Button.CommandProperty, new Binding("SaveBasicButtonCommand"));
            // Save is clickable only while IsSaveBasicEnabled is true.
            saveButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsSaveBasicEnabled"));
            Grid.SetColumn(saveButton, 1);
            buttonGrid.Children.Add(saveButton);

            var frame = new Frame
            {
                BorderColor = (Color)GetResource("FilledColor"),
                BackgroundColor = Color.White,
                Padding = new Thickness(20, 10),
                Content = buttonGrid
            };
            Grid.SetRow(frame, 1);
            frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsViewModeVisible", converter: new InverseBoolConverter()));
            return frame;
        }

        /// <summary>
        /// View-mode bottom bar with a single button. The button is enabled only while
        /// IsSondeAvailable is true.
        /// </summary>
        private Frame CreateApplyButton()
        {
            var buttonGrid = new Grid
            {
                ColumnSpacing = 20,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var applyButton = new Button
            {
                Text = "Apply to the Sonde",
                BorderWidth = 1,
                BackgroundColor = (Color)GetResource("PrimaryColor"),
                HorizontalOptions = LayoutOptions.Fill,
                CornerRadius = 3,
                TextColor = Color.White
            };
            applyButton.SetBinding(Button.CommandProperty, new Binding("ApplyToSondeCommand"));
            applyButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsSondeAvailable"));
            buttonGrid.Children.Add(applyButton);

            var frame = new Frame
            {
                BorderColor = (Color)GetResource("FilledColor"),
                BackgroundColor = Color.White,
                Padding = new Thickness(20, 10),
                Content = buttonGrid
            };
            Grid.SetRow(frame, 1);
            frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsViewModeVisible"));
            return frame;
        }

        /// <summary>
        /// Wraps content in a 65-unit-high frame filled with FilledColor, spanning both columns of
        /// the given row. The interval block and both dropdown fields use it, which gives them the
        /// same height.
        /// </summary>
        private Frame CreateFilledFrame(View content, int row)
        {
            var frame = new Frame
            {
                BackgroundColor = (Color)GetResource("FilledColor"),
                Padding = new Thickness(0),
                CornerRadius = 3f,
                HeightRequest = 65,
                BorderColor = (Color)GetResource("FilledColor"),
                Content = content
            };
            PlaceInGrid(frame, row, columnSpan: 2);
            return frame;
        }

        /// <summary>
        /// Creates the shared interval layout: a title row (Auto) over a 38-unit value row. Callers
        /// add the four values into columns 0–3 of row 1.
        /// </summary>
        private Grid CreateIntervalGrid(string title)
        {
            var grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                RowSpacing = 0,
                Padding = new Thickness(5, 5, 5, 0)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(38) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            // The star weights total 8.5. Hours, minutes and seconds each get 2/8.5 (about 23.5%)
            // of the width, and milliseconds gets 2.5/8.5 (about 29.4%).
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });

            var titleLabel = new Label
            {
                Text = title,
                FontFamily = (string)GetResource("RegularFont"),
                TextColor = (Color)GetResource("PrimaryColor")
            };
            PlaceInGrid(titleLabel, 0, columnSpan: 4);
            grid.Children.Add(titleLabel);
            return grid;
        }

        /// <summary>
        /// Builds one interval picker in row 1 of the interval grid. Its list comes from itemsPath
        /// on the inherited context.
        /// </summary>
        private PickerTextView CreateIntervalPicker(string title, string labelText, string itemsPath, string selectedPath, int column)
        {
            var picker = new PickerTextView();
            picker.SetValue(PickerTextView.TitleProperty, title);
            picker.SetValue(PickerTextView.LabelTextProperty, labelText);
            picker.SetBinding(PickerTextView.ItemsSourceProperty, new Binding(itemsPath));
            // The selection path is routed through the page's own BindingContext, so the selected
            // value is read and written on the page's context even if the picker's own
            // BindingContext differs. This is why BasicTemplate must already be set.
            picker.SetBinding(PickerTextView.SelectedItemProperty, new Binding("BindingContext." + selectedPath, BindingMode.TwoWay, source: BasicTemplate));
            PlaceInGrid(picker, 1, column);
            return picker;
        }

        /// <summary>
        /// Read-only interval value, aligned to the bottom of the 38-unit row so it sits level with
        /// the other values.
        /// </summary>
        private Label CreateIntervalValue(string path, int column)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.End,
                FontFamily = (string)GetResource("RegularFont"),
                TextColor = (Color)GetResource("LabelTextColor")
            };
            label.SetBinding(Label.TextProperty, new Binding(path, BindingMode.TwoWay));
            PlaceInGrid(label, 1, column);
            return label;
        }

        /// <summary>
        /// Builds a labelled text entry with a tappable dropdown icon and an underline, then wraps
        /// it in a filled frame at the given row. Rows are 20 (title), 28 (entry) and 3
        /// (underline). With the 5-unit top padding this totals 56, which fits inside the 65-unit
        /// frame.
        /// </summary>
        private Frame CreateDropdownField(string title, string automationId, string textPath, string placeholder, string commandPath, int row)
        {
            var fieldGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(5, 5, 5, 0)
            };
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(28) });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });
            fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The 20-unit second column holds only the dropdown icon, and the entry takes the
            // rest.
            fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

            var titleLabel = new Label
            {
                Text = title,
                FontFamily = (string)GetResource("RegularFont"),
                TextColor = (Color)GetResource("PrimaryColor")
            };
            PlaceInGrid(titleLabel, 0, columnSpan: 2);
            fieldGrid.Children.Add(titleLabel);

            var entry = new Entry
            {
                AutomationId = automationId,
                Placeholder = placeholder,
                FontFamily = (string)GetResource("LightItalicFont"),
                MaxLength = 32,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Margin = new Thickness(0, 0, 0, -20)
            };
            entry.SetBinding(Entry.TextProperty, new Binding(textPath, BindingMode.TwoWay));
            entry.SetDynamicResource(Entry.PlaceholderColorProperty, "PlaceholderColor");
            PlaceInGrid(entry, 1);
            fieldGrid.Children.Add(entry);

            var dropdownTap = new TapGestureRecognizer();
            // The tap recognizer is attached to the frame around the image, so tapping the icon
            // runs the bound command. The entry itself has no tap handler.
            dropdownTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
            var dropdownFrame = new Frame
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0),
                Content = new Image
                {
                    AutomationId = "imageDropdown",
                    Source = "dropdown",
                    VerticalOptions = LayoutOptions.EndAndExpand
                }
            };
            dropdownFrame.GestureRecognizers.Add(dropdownTap);
            PlaceInGrid(dropdownFrame, 1, 1);
            fieldGrid.Children.Add(dropdownFrame);

            var underline = new BoxView
            {
                BackgroundColor = (Color)GetResource("PrimaryColor"),
                Margin = new Thickness(-5, 0),
                HeightRequest = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            PlaceInGrid(underline, 2, columnSpan: 2);
            fieldGrid.Children.Add(underline);

            return CreateFilledFrame(fieldGrid, row);
        }

        /// <summary>
        /// Creates one titled read-only value spanning both columns of the given row. It binds to
        /// the same property name its edit-mode counterpart uses.
        /// </summary>
        private LabelReadOnlyView CreateReadOnlyField(string automationId, string title, string path, int row)
        {
            var field = new LabelReadOnlyView { AutomationId = automationId };
            field.SetValue(LabelReadOnlyView.TitleProperty, title);
            field.SetBinding(LabelReadOnlyView.LabelTextProperty, new Binding(path, BindingMode.TwoWay));
            PlaceInGrid(field, row, columnSpan: 2);
            return field;
        }
 
    }
}
