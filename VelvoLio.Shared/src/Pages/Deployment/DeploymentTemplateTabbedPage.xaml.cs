/*
 * Builds a tabbed page bound to one BasicTemplateViewModel made from the optional template model
 * and the view and edit flags; in view mode it replaces the toolbar with a single edit button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelvoLio.Shared.ViewModels;
using VelvoLio.Shared.ViewModels.Deployment;
using VelvoLio.Models;

namespace VelvoLio.Shared.Pages.Deployment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeploymentTemplateTabbedPage : TabbedPage
    {
        BasicTemplateViewModel vm;
        public DeploymentTemplateTabbedPage(CreateDeployTemplateModel TemplateModel = null,bool IsViewMode = false,bool IsEditMode =false)
        {
            InitializeComponent();
            // The view model is kept in vm so the edit button below can use its command.
            BindingContext = vm = new BasicTemplateViewModel(TemplateModel,IsViewMode,IsEditMode);
            if(IsViewMode)
            {
                // Removes any toolbar items declared in XAML, so view mode shows only the edit
                // button.
                this.ToolbarItems.Clear();
                var btnSave = new ToolbarItem { AutomationId = "toolbarEditTemplate" };
                btnSave.IconImageSource = "icon_deployment_edit.png";
                btnSave.Command = vm.EditTemplateCommand;
                btnSave.Order = ToolbarItemOrder.Primary;
                ToolbarItems.Add(btnSave);
            }
        }
    }
}
