/*
 * Holds the state that pages bind to: an observable collection of item view models and a sample
 * string property that raises change notifications. LoadData fills the collection with fixed
 * sample rows and sets IsDataLoaded, which callers check before loading again.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace miraTra.ViewModels
{
    public class MainVM : INotifyPropertyChanged
    {
        public MainVM()
        {
            this.Items = new ObservableCollection<ItemViewModel>();
        }

        /// <summary>
        /// 集合的 ItemViewModel 物件。
        /// </summary>
        public ObservableCollection<ItemViewModel> Items { get; private set; }
        private string _sampleProperty = "範例執行階段屬性值";
        /// <summary>
        /// 範例 ViewModel 屬性;這會在 ViewModel 內用來顯示。
        /// </summary>
        public string SampleProperty
        {
            get
            {
                return _sampleProperty;
            }
            set
            {
                // Only a real change raises PropertyChanged, so assigning the same string again
                // does not refresh any bindings.
                if (value != _sampleProperty)
                {
                    _sampleProperty = value;
                    NotifyPropertyChanged("SampleProperty");
                }
            }
        }

        public bool IsDataLoaded
        {
            get;
            private set;
        }

       

        /// <summary>
        /// 建立包含項目的資料集合。
        /// </summary>
        public void LoadData()
        {
            // 項目範例。
            Items.Add(new ItemViewModel() { LineOne = "執行階段一1", LineTwo = "Maecenas praesent accumsan bibendum"});
            Items.Add(new ItemViewModel() { LineOne = "執行階段一2", LineTwo = "bibendum"});
            Items.Add(new ItemViewModel() { LineOne = "執行階段一3", LineTwo = "Maecenas praesent accumsan bibendum"});
            Items.Add(new ItemViewModel() { LineOne = "執行階段一4", LineTwo = "Maecenas praesent accumsan bibendum"});

            // Set only after all rows are added, and nothing in this class sets it back to false,
            // so the check in App.Application_Activated loads the rows just once.
            this.IsDataLoaded = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // Checks for subscribers first, because invoking a delegate that has no handlers would
            // throw NullReferenceException.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
