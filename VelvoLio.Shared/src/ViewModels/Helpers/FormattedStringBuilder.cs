using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.Helpers
{
    /// <summary>
    /// Builds a FormattedString span by span, each styled by a key of the application resources.
    /// </summary>
    public class FormattedStringBuilder
    {
        private readonly FormattedString formattedString = new FormattedString();

        public FormattedStringBuilder Span(string text, string styleKey)
        {
            formattedString.Spans.Add(new Span
            {
                Text = text,
                Style = (Style)Application.Current.Resources[styleKey]
            });
            return this;
        }

        public FormattedString Build()
        {
            return formattedString;
        }
    }
}
