/*
 * Wraps a single keyword string so it can be edited in a bound list. Changing it to a different
 * value raises PropertyChanged for Keyword, while reassigning the same text raises nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZenbeRia.Models
{
    public class TeeKeyword : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        private string _Keyword { get; set; } = string.Empty;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Keyword
        {
            get { return _Keyword; }
            set
            {
                if (value != _Keyword)
                {
                    _Keyword = value;
                    NotifyPropertyChanged(nameof(Keyword));
                }
            }
        }
    }
}
