using VelvoLio.Common;
using VelvoLio.Models.Domain.Enums;
using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Strip coloured by a QC score: red for Bad, orange for OK, green for Good, none otherwise.
    /// </summary>
    public class QcBoxView : BoxView
    {
        public static readonly BindableProperty QCScoreProperty = BindableProperty.Create(nameof(QCScore), typeof(QCValue), typeof(QcBoxView), QCValue.Unknown,
            propertyChanged: (b, o, n) => ((QcBoxView)b).Color = Utility.Instance.GetQCScoreColor((QCValue)n));

        public QcBoxView()
        {
            Color = Utility.Instance.GetQCScoreColor(QCScore);
        }

        public QCValue QCScore
        {
            get => (QCValue)GetValue(QCScoreProperty);
            set => SetValue(QCScoreProperty, value);
        }
    }
}
