/*
 * Holds one selectable assembly entry, with its id, name and level and a selected flag, for
 * binding to a view. Each public property reads and writes a private auto-property. Only when a
 * setter receives a new value that differs does it raise PropertyChanged with that property's own
 * name, so bound controls refresh.
 */
using System.ComponentModel;

namespace ZenbeRia.Models
{
    public class AssemblyData : INotifyPropertyChanged
    {
        private bool _Selected { get; set; }
        private string _AssemblyId { get; set; }
        private string _AssemblyName { get; set; }
        private string _AssemblyLevel { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so the Selected setter
        /// raises the event for "Selected" without passing a string. Nothing is raised while no
        /// handler is attached.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool Selected
        {
            get => this._Selected;
            set
            {
                if (value != this._Selected)
                {
                    this._Selected = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string AssemblyId
        {
            get => this._AssemblyId;
            set
            {
                // Strings compare by content with !=, so assigning equal text again, or null over
                // null, raises no event.
                if (value != this._AssemblyId)
                {
                    this._AssemblyId = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string AssemblyName
        {
            get => this._AssemblyName;
            set
            {
                if (value != this._AssemblyName)
                {
                    this._AssemblyName = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string AssemblyLevel
        {
            get => this._AssemblyLevel;
            set
            {
                if (value != this._AssemblyLevel)
                {
                    this._AssemblyLevel = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
