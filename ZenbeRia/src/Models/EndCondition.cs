/*
 * Holds one end-condition entry: text values for condition, material and a minimum and maximum
 * size, two numbers for bevel angle and root gap, and a standard string. Every setter compares the
 * incoming value with the stored one, writes the field and then raises PropertyChanged with the
 * property's name. This lets a bound grid or form reflect edits as soon as they are made.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZenbeRia.Models
{
    public class EndCondition : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _Condition { get; set; } = string.Empty;

        private string _Material { get; set; } = string.Empty;
        /// <summary>
        /// Sizes are kept as text, so nothing here checks that they parse as numbers or that
        /// MinSize does not exceed MaxSize.
        /// </summary>
        private string _MinSize { get; set; } = string.Empty;
        private string _MaxSize { get; set; } = string.Empty;
        /// <summary>
        /// BevelAngle and RootGap start at 0.0 because they have no initializer, and no range is
        /// enforced on either.
        /// </summary>
        private double _BevelAngle { get; set; }

        private double _RootGap { get; set; }

        /// <summary>
        /// Standard is the only member with a non-empty default, so a fresh instance reports "in"
        /// until it is changed.
        /// </summary>
        private string _Standard { get; set; } = "in";

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Condition
        {
            get
            { return _Condition; }
            set
            {
                if (value != _Condition)
                {
                    _Condition = value;
                    NotifyPropertyChanged(nameof(Condition));
                }
            }
        }

        public string Material
        {
            get
            { return _Material; }
            set
            {
                if (value != _Material)
                {
                    _Material = value;
                    NotifyPropertyChanged(nameof(Material));
                }
            }
        }

        public string MinSize
        {
            get
            { return _MinSize; }
            set
            {
                if (value != _MinSize)
                {
                    _MinSize = value;
                    NotifyPropertyChanged(nameof(MinSize));
                }
            }
        }

        public string MaxSize
        {
            get
            { return _MaxSize; }
            set
            {
                if (value != _MaxSize)
                {
                    _MaxSize = value;
                    NotifyPropertyChanged(nameof(MaxSize));
                }
            }
        }

        public double BevelAngle
        {
            get { return _BevelAngle; }
            set
            {
                // Double comparison is exact: assigning 30.0 over 30.0 raises nothing. NaN never
                // equals itself, so assigning NaN raises the event on every assignment.
                if (value != _BevelAngle)
                {
                    _BevelAngle = value;
                    NotifyPropertyChanged(nameof(BevelAngle));
                }
            }

        }

        public double RootGap
        {
            get { return _RootGap; }
            set
            {
                if (value != _RootGap)
                {
                    _RootGap = value;
                    NotifyPropertyChanged(nameof(RootGap));
                }
            }

        }

        public string Standard
        {
            get { return _Standard; }
            set
            {
                if (value != _Standard)
                {
                    _Standard = value;
                    NotifyPropertyChanged(nameof(Standard));
                }
            }

        }

    }

}
