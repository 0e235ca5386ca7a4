/*
 * A framed, read-only row that shows a title, a text value and optional left and right images, all
 * set through bindable properties. The constructor builds the XAML and makes the control the
 * binding context of its own content, so the inner elements bind to these properties. Changes to
 * the two image paths are pushed straight into named image elements as file image sources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelReadOnlyView : Frame
    {
        public LabelReadOnlyView()
        {
            InitializeComponent();

            // Only the inner Content gets this context, so bindings set on the control's own
            // properties from outside still resolve against the page's data; this must come after
            // InitializeComponent, which creates Content.
            Content.BindingContext = this;
        }
        /// <summary>
        /// Title defaults to an empty string and binds two-way unless a binding says otherwise.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
          BindableProperty.Create("Title", typeof(string), typeof(LabelReadOnlyView), string.Empty, BindingMode.TwoWay);
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public static readonly BindableProperty LabelTextProperty =
          BindableProperty.Create("LabelText", typeof(string), typeof(LabelReadOnlyView), string.Empty, BindingMode.TwoWay,
              propertyChanged: (b, o, n) => ((LabelReadOnlyView)b).LabelText = (string)n);
        public string LabelText
        {
            get
            {
                return (string)GetValue(LabelTextProperty);
            }
            set
            {
                SetValue(LabelTextProperty, value);
            }
        }
        /// <summary>
        /// Image holds a file path and binds one-way by default.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
          BindableProperty.Create("Image", typeof(string), typeof(LabelReadOnlyView), "", BindingMode.OneWay,
              propertyChanged: ImageSourcePropertyChanged);
        /// <summary>
        /// Runs on each change of Image and loads the new path as a file into the image element
        /// named image.
        /// </summary>
        private static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var _this = (LabelReadOnlyView)bindable;
            _this.image.Source = ImageSource.FromFile(newValue.ToString());
        }
        public string Image
        {
            get
            {
                return (string)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        public static readonly BindableProperty RightImageProperty =
          BindableProperty.Create("RightImage", typeof(string), typeof(LabelReadOnlyView), "", BindingMode.OneWay,
              propertyChanged: RightImageSourcePropertyChanged);
        /// <summary>
        /// Mirrors the left-image handler, loading RightImage's path into rightImage.
        /// </summary>
        private static void RightImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var _this = (LabelReadOnlyView)bindable;
            _this.rightImage.Source = ImageSource.FromFile(newValue.ToString());
        }
        public string RightImage
        {
            get
            {
                return (string)GetValue(RightImageProperty);
            }
            set
            {
                SetValue(RightImageProperty, value);
            }
        }
    }
}
