/*
 * Caches one typed value that is stored in the application's isolated-storage settings under a
 * fixed key. The first read fetches the stored value; if the key is absent, it stores and returns
 * the default instead. Later reads return the cached copy until ForceRefresh clears it, and writes
 * update storage and the cache together.
 */
using System.IO.IsolatedStorage;

namespace miraTra.commonClass
{
    public class Setting<T>
    {
        private string name;
        private T value;
        private T defaultValue;
        private bool hasValue;

        public Setting(string name, T defaultValue)
        {
            this.name = name;
            this.defaultValue = defaultValue;
        }

        public T Value
        {
            get
            {
                if (!hasValue)
                {
                    // When the lookup fails, the default is written back under name, so after the
                    // first read the key exists in settings.
                    if (!IsolatedStorageSettings.ApplicationSettings.TryGetValue<T>(name, out value))
                    {
                        value = defaultValue;
                        IsolatedStorageSettings.ApplicationSettings[name] = value;
                    }
                    hasValue = true;
                }
                return value;
            }
            set
            {
                IsolatedStorageSettings.ApplicationSettings[name] = value;
                this.value = value;
                hasValue = true;
            }
        }

        public T DefaultValue
        {
            get
            {
                return defaultValue;
            }
        }

        public void ForceRefresh()
        {
            // Only marks the cache stale; the next Value read goes back to ApplicationSettings.
            hasValue = false;
        }
    }
}
