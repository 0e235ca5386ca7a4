/*
 * A selectable mounting option that raises OnMountingItemSelected each time IsSelected is
 * assigned, whether selecting or deselecting.
 */
using System;
using MvvmHelpers;

namespace VelvoLio.Shared.ViewModels.DeviceSetting
{
    public class MountingType : ObservableObject
    {
        public string Name { get; set; }

        private bool _isSelected;

        public event EventHandler OnMountingItemSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
                // This runs whatever SetProperty returns, so the event fires even when the value
                // did not change.
                UpdateSelectedItem();
            }
        }

        public void UpdateSelectedItem()
        {
            OnMountingItemSelected?.Invoke(this, EventArgs.Empty);
        }
    }
}
