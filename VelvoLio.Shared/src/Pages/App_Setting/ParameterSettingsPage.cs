/*
 * Builds a settings page that lists each sensor set with its parameters, each shown with an on/off
 * switch. The constructor asks the page's view model for all sensor sets, then for each set's
 * parameters, then for each parameter's mapped units. It copies the results into plain SensorSet
 * and Parameter objects. These are wrapped in a local ViewModel and given to the view as its
 * binding context. DefaultTemplate draws each parameter row as a name label with a switch.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using VelvoLio.Shared.ViewModels.App_Setting;
using VelvoLio.Models.DatabaseModels;

namespace VelvoLio.Shared.Pages.App_Setting
{
    public class Section
    {
        public string Title { get; set; }
    }
    public class SensorSet
    {
        public string SensorSetName { get; set; }
        public IList<Parameter> ParametersList { get; set; }

    }
    public class Parameter
    {
        public string ParameterName {get;set;}
        public bool IsToggled {get;set;}
        public IList<string> UnitList { get; set; }
    }
    public class Unit
    {
        public String UnitName { get; set; }
        public Boolean IsSelected { get; set; }
        public string UnitType { get; set; }
    }

    public class ViewModel
    {
        /// <summary>
        /// The lowercase name must match the binding path string "sensorSetsList" exactly, or the
        /// view's items source stays empty.
        /// </summary>
        public IList<SensorSet> sensorSetsList { get; set; }
    }
    public class ParameterSettingsPage : ContentPage
    {
        ParameterSettingPageViewModel vm;

        public ParameterSettingsPage()
        {
            // The page keeps vm as its context, but the view gets its own context further down,
            // overriding the inherited one.
            BindingContext = vm = new ParameterSettingPageViewModel();
            Title = "Parameter";

            var view = new ParameterSettingView(new DataTemplate(typeof(DefaultTemplate)));

            view.SetBinding(ParameterSettingView.ItemsSourceProperty, "sensorSetsList"); // list of SensorSets
            // These template paths name SensorSet properties, so each section is expected to bind
            // to one SensorSet.
            view.Template.SetBinding(SensorSetSectionView.TitleProperty, "SensorSetName"); // SensorSet name 
            view.Template.SetBinding(SensorSetSectionView.ItemsSourceProperty, "ParametersList"); // list of parameter

            IList<VelvoLio.Models.DatabaseModels.SensorSet> listOfSensorSets = vm.GetAllSensorSet();

            IList<SensorSet> SensorSetsList = new List<SensorSet>();

            foreach (VelvoLio.Models.DatabaseModels.SensorSet sensorSet in listOfSensorSets)
            {
                IList<Parameter> parameterList = new List<Parameter>();
                // One query runs per sensor set, keyed by the set's name.
                IList<ParameterListModel> paramList = vm.GetSensorSetIDbySensorName(sensorSet.SensorSetName); // parameters

                foreach (ParameterListModel param in paramList)
                {
                    IList<string> unitsList = new List<string>();
                    // One more query runs per parameter; an empty result leaves UnitList empty
                    // rather than null.
                    IList<ParameterListModel> paramModel = vm.GetMappedUnitsfromParameterName(param.ParameterName); // Units of parameter

                    foreach (ParameterListModel paramm in paramModel)
                    {
                        unitsList.Add(paramm.SelectedUnit);
                    }

                    // Every parameter starts switched on, whatever was stored before.
                    parameterList.Add(new Parameter { ParameterName = param.ParameterName, IsToggled = true, UnitList = unitsList });

                }

                SensorSetsList.Add(new SensorSet { SensorSetName = sensorSet.SensorSetName, ParametersList = parameterList });
            }
            view.BindingContext = new ViewModel()
            {
                sensorSetsList = SensorSetsList
            };

            Content = view;
        }

    }
    public class DefaultTemplate : AbsoluteLayout
    {
        public DefaultTemplate()
        {
            Padding = 5;
            HeightRequest = 50;

            var label = new Label { HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.StartAndExpand };
            var toggle = new Switch { HorizontalOptions = LayoutOptions.End };
            var label2 = new Label() { HorizontalOptions = LayoutOptions.End };

            // With AbsoluteLayoutFlags.All, every rectangle value is proportional: x 0 and y 0.5
            // put the label at the left, vertically centred, half the row wide; x 1 pins the
            // switch to the right edge.
            Children.Add(label, new Rectangle(0, 0.5, 0.5, 1), AbsoluteLayoutFlags.All);
            Children.Add(toggle, new Rectangle(1, 0.5, 0.7, 1), AbsoluteLayoutFlags.All);

            label.SetBinding(Label.TextProperty, "ParameterName");
            toggle.SetBinding(Switch.IsToggledProperty, "IsToggled");
        }
    }
}
