/*
 * Bindable mapping of one cloud property name to one project property name, both starting as empty
 * strings rather than null.
 */
using System;
using System.ComponentModel;

namespace ZenbeRia.Models
{
    public class CloudDataMap : INotifyPropertyChanged
    {
        private string _Cloud_Property { get; set; } = String.Empty;
        private string _Project_Property { get; set; } = String.Empty;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName could supply the caller's name, but both setters pass their name as a
        /// literal. Renaming a property therefore means updating its string too, or bindings on the
        /// new name stop refreshing.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public string Cloud_Property
        {
            get => this._Cloud_Property;
            set
            {
                // Notifies only on a change of content, so reassigning the same text is silent.
                if (value != this._Cloud_Property)
                {
                    this._Cloud_Property = value;
                    NotifyPropertyChanged("Cloud_Property");
                }
            }
        }
        public string Project_Property
        {
            get => this._Project_Property;
            set
            {
                if (value != this._Project_Property)
                {
                    this._Project_Property = value;
                    NotifyPropertyChanged("Project_Property");
                }
            }
        }

    }
}
