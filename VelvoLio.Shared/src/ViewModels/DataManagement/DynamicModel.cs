using System.Collections.Generic;
using MvvmHelpers;

namespace VelvoLio.Shared.ViewModels.DataManagement
{
    /// <summary>
    /// One grid row: its cells keyed by column header, bound as "Values[header]".
    /// </summary>
    public class DynamicModel : ObservableObject
    {
        private Dictionary<string, object> values;

        public Dictionary<string, object> Values
        {
            get => values;
            set => SetProperty(ref values, value);
        }

        /// <summary>
        /// A dictionary raises no change of its own, so the whole Values path is refreshed.
        /// </summary>
        public void RefreshGroupProperty(string key)
        {
            OnPropertyChanged(nameof(Values));
        }
    }
}
