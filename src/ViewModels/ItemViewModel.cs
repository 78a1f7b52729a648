/*
 * Holds seven strings for one list row and tells bound listeners when one of them changes. Each
 * setter stores a new value only when it differs from the stored one, then raises PropertyChanged
 * through NotifyPropertyChanged with that property's own name, so a binding refreshes just that
 * line of the row.
 */
using System.ComponentModel;

namespace miraTra
{
    /// <summary>
    /// One row of a list. Each page puts its own texts, icon paths and tap keys in LineOne to LineSeven.
    /// </summary>
    public class ItemViewModel : INotifyPropertyChanged
    {
        private string _lineOne;
        public string LineOne
        {
            get
            {
                return _lineOne;
            }
            set
            {
                // The != compares string contents, not references, so assigning the same text
                // again, or null over null, stores nothing and raises no event; for example,
                // setting LineOne to "12" twice notifies listeners once. The six setters below
                // follow the same rule.
                if (value != _lineOne)
                {
                    _lineOne = value;
                    // The name passed must match the property's name exactly, since listeners use
                    // it to know which value to read again; LineTwo to LineSeven each pass their
                    // own name.
                    NotifyPropertyChanged("LineOne");
                }
            }
        }

        private string _lineTwo;
        public string LineTwo
        {
            get
            {
                return _lineTwo;
            }
            set
            {
                if (value != _lineTwo)
                {
                    _lineTwo = value;
                    NotifyPropertyChanged("LineTwo");
                }
            }
        }

        private string _lineThree;
        public string LineThree
        {
            get
            {
                return _lineThree;
            }
            set
            {
                if (value != _lineThree)
                {
                    _lineThree = value;
                    NotifyPropertyChanged("LineThree");
                }
            }
        }

        private string _lineFour;
        public string LineFour
        {
            get
            {
                return _lineFour;
            }
            set
            {
                if (value != _lineFour)
                {
                    _lineFour = value;
                    NotifyPropertyChanged("LineFour");
                }
            }
        }

        private string _lineFive;
        public string LineFive
        {
            get
            {
                return _lineFive;
            }
            set
            {
                if (value != _lineFive)
                {
                    _lineFive = value;
                    NotifyPropertyChanged("LineFive");
                }
            }
        }

        private string _lineSix;
        public string LineSix
        {
            get
            {
                return _lineSix;
            }
            set
            {
                if (value != _lineSix)
                {
                    _lineSix = value;
                    NotifyPropertyChanged("LineSix");
                }
            }
        }

        private string _lineSeven;
        public string LineSeven
        {
            get
            {
                return _lineSeven;
            }
            set
            {
                if (value != _lineSeven)
                {
                    _lineSeven = value;
                    NotifyPropertyChanged("LineSeven");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscriber the event field is null, so this check keeps every setter from
            // throwing; handlers run synchronously inside the setter, on whatever thread made the
            // assignment.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
