using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Localization.MarkupExtensions
{
    /// <summary>
    /// XAML markup extension giving the resource text for a key: {i18n:Translate KEY} or
    /// {i18n:Translate Text=KEY}.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return TranslateHelper.Instance.GetLocalizedString(Text);
        }
    }
}
