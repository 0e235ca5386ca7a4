using System;
using System.Linq;
using VelvoLio.Droid;
using VelvoLio.Shared.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("BralevoMobile")]
[assembly: ExportEffect(typeof(AndroidLongPressedEffect), "LongPressedEffect")]

namespace VelvoLio.Droid
{
    /// <summary>
    /// The platform side of LongPressedEffect: a click on the element's view raises the effect's
    /// ClickEvent with the element and runs ItemTappedCommand; a long click runs Command.
    /// </summary>
    public class AndroidLongPressedEffect : PlatformEffect
    {
        private Android.Views.View view;

        protected override void OnAttached()
        {
            view = Control ?? Container;
            view.Click += OnClick;
            view.LongClick += OnLongClick;
        }

        protected override void OnDetached()
        {
            view.Click -= OnClick;
            view.LongClick -= OnLongClick;
            view = null;
        }

        private void OnClick(object sender, EventArgs e)
        {
            Element.Effects.OfType<LongPressedEffect>().FirstOrDefault()?.OnClickAction(Element, e);
            LongPressedEffect.GetItemTappedCommand(Element)?.Execute(LongPressedEffect.GetItemTappedCommandParameter(Element));
        }

        private void OnLongClick(object sender, Android.Views.View.LongClickEventArgs e)
        {
            LongPressedEffect.GetCommand(Element)?.Execute(LongPressedEffect.GetCommandParameter(Element));
            e.Handled = true;
        }
    }
}
