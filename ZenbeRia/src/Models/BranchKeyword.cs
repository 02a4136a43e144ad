/*
 * Bindable pair of a keyword string and an Extend flag. Each raises PropertyChanged with its own
 * name only when its setter receives a different value.
 */
using System;
using System.ComponentModel;

namespace ZenbeRia.Models
{
    public class BranchKeyword : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty string rather than null, so the keyword can be read before any
        /// assignment; Extend starts false.
        /// </summary>
        private string _Keyword { get; set; } = String.Empty;
        private bool _Extend { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Keyword
        {
            get => this._Keyword;
            set
            {
                if (value != this._Keyword)
                {
                    this._Keyword = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool Extend
        {
            get => this._Extend;
            set
            {
                // Setting Extend to its current value sends no notification.
                if (value != this._Extend)
                {
                    this._Extend = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
