using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelvoLio.Common
{
    /// <summary>
    /// Base for models whose property changes are announced to listeners.
    /// </summary>
    public abstract class NotifyProperty : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
