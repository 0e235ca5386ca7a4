/*
 * A selectable reference temperature option that raises OnReferenceTempItemSelected each time
 * IsSelected is assigned, whether selecting or deselecting.
 */
using System;
using MvvmHelpers;

namespace VelvoLio.Shared.ViewModels.DeviceSetting
{
    public class ReferenceTemp : ObservableObject
    {
        public string Name { get; set; }

        private bool _isSelected;

        public event EventHandler OnReferenceTempItemSelected;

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
            OnReferenceTempItemSelected?.Invoke(this, EventArgs.Empty);
        }
    }
}
