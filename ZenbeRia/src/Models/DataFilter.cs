/*
 * Holds one filter entry as four bindable values: a property name, an operation, a comparison
 * value and an exclude flag. Each public setter writes a new value into its private backing member
 * and then raises PropertyChanged with that property's name, so bound views refresh. Assigning the
 * value already held raises nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZenbeRia.Models
{
    /// <summary>
    /// Represents a JSON property and its Filter
    /// </summary>
    public class DataFilter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing members start as empty strings and false, so a new instance never returns null
        /// unless a caller assigns null.
        /// </summary>
        private string _PS_JSON_Property { get; set; } = string.Empty;
        private string _Operation { get; set; } = string.Empty;
        private string _PropertyValue { get; set; } = string.Empty;
        private bool _Exclude { get; set; } = false;


        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. Every caller passes nameof
        /// explicitly, so the caller-name default is not relied on.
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
                // Strings compare by value here, so assigning an equal string raises nothing.
                // Assigning null over an empty value counts as a change and is stored.
                if (value != _PS_JSON_Property)
                {
                    _PS_JSON_Property = value;
                    NotifyPropertyChanged(nameof(PS_JSON_Property));
                }
            }
        }

        public string Operation
        {
            get { return _Operation; }
            set
            {
                if (value != _Operation)
                {
                    _Operation = value;
                    NotifyPropertyChanged(nameof(Operation));
                }
            }
        }

        public string PropertyValue
        {
            get { return _PropertyValue; }
            set
            {
                if (value != _PropertyValue)
                {
                    _PropertyValue = value;
                    NotifyPropertyChanged(nameof(PropertyValue));
                }
            }
        }

        public bool Exclude
        {
            get { return _Exclude; }
            set
            {
                if (value != _Exclude)
                {
                    _Exclude = value;
                    NotifyPropertyChanged(nameof(Exclude));
                }
            }
        }
    }
}
