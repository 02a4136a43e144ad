/*
 * Describes one rule as a property name, an operation, a comparison value and a count, all
 * bindable through PropertyChanged. Each setter raises the event only after storing a value that
 * differs from the current one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZenbeRia.Models
{
    public class StrutRule : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _Property { get; set; } = string.Empty;
        private string _Operation { get; set; } = string.Empty;
        private string _PropertyValue { get; set; } = string.Empty;
        /// <summary>
        /// The count starts at 1, not 0, so a newly added rule already carries one. No lower or
        /// upper bound is enforced, so zero or negative values are accepted.
        /// </summary>
        private int _StrutCount { get; set; } = 1;


        /// <summary>
        /// Skips raising the event when nothing is subscribed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Property
        {
            get { return _Property; }
            set
            {
                if (value != _Property)
                {
                    _Property = value;
                    NotifyPropertyChanged(nameof(Property));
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

        /// <summary>
        /// The public name differs from its backing member. The event carries "Count", which is the
        /// name bindings must use.
        /// </summary>
        public int Count
        {
            get { return _StrutCount; }
            set
            {
                if (value != _StrutCount)
                {
                    _StrutCount = value;
                    NotifyPropertyChanged(nameof(Count));
                }
            }
        }

    }


}
