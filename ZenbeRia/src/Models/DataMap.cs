/*
 * Pairs one JSON property name with one project property name as two bindable strings. Each setter
 * stores a differing value and then raises PropertyChanged, so bound views see the new pair.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZenbeRia.Models
{
    /// <summary>
    /// Represents a JSON property mapped to a Tekla attribute
    /// </summary>
    public class DataMap : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _PS_JSON_Property { get; set; } = string.Empty;
        private string _Project_Property { get; set; } = string.Empty;


        /// <summary>
        /// Does nothing when no handler is subscribed, so instances can be built and filled before
        /// any binding exists.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string PS_JSON_Property
        {
            get
            { return _PS_JSON_Property; }
            set
            {
                if (value != _PS_JSON_Property)
                {
                    // The field is written before the event is raised, so a handler that reads the
                    // property already gets the new value.
                    _PS_JSON_Property = value;
                    NotifyPropertyChanged(nameof(PS_JSON_Property));
                }
            }
        }

        public string Project_Property
        {
            get { return _Project_Property; }
            set
            {
                if (value != _Project_Property)
                {
                    _Project_Property = value;
                    NotifyPropertyChanged(nameof(Project_Property));
                }
            }
        }
    }
}
