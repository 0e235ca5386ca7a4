using Xamarin.Forms;

namespace VelvoLio.Shared.Views
{
    /// <summary>
    /// Cell of a deployment template: name, logging interval, site and description.
    /// </summary>
    public class DeploymentTemplateCellView : SelectableCellView
    {
        public static readonly BindableProperty TemplateNameProperty = CreateText(nameof(TemplateName), typeof(DeploymentTemplateCellView));
        public static readonly BindableProperty IntervalTimeProperty = CreateText(nameof(IntervalTime), typeof(DeploymentTemplateCellView));
        public static readonly BindableProperty SiteProperty = CreateText(nameof(Site), typeof(DeploymentTemplateCellView));
        public static readonly BindableProperty TemplateDescProperty = CreateText(nameof(TemplateDesc), typeof(DeploymentTemplateCellView));

        public DeploymentTemplateCellView()
        {
            AddLine(nameof(TemplateName));
            AddLine(nameof(IntervalTime), "Interval");
            AddLine(nameof(Site), "Site");
            AddLine(nameof(TemplateDesc));
        }

        public string TemplateName
        {
            get => (string)GetValue(TemplateNameProperty);
            set => SetValue(TemplateNameProperty, value);
        }

        public string IntervalTime
        {
            get => (string)GetValue(IntervalTimeProperty);
            set => SetValue(IntervalTimeProperty, value);
        }

        public string Site
        {
            get => (string)GetValue(SiteProperty);
            set => SetValue(SiteProperty, value);
        }

        public string TemplateDesc
        {
            get => (string)GetValue(TemplateDescProperty);
            set => SetValue(TemplateDescProperty, value);
        }
    }
}
