using System.Collections.Generic;

namespace Telsavex.Adom.ControlApp.Helpers
{
    internal class SimpleThreadSafeDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public void Add(TKey key, TValue value)
        {
            lock (dictionary)
            {
                dictionary[key] = value;
            }
        }

        public bool Remove(TKey key)
        {
            lock (dictionary)
            {
                return dictionary.Remove(key);
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (dictionary)
            {
                return dictionary.ContainsKey(key);
            }
        }
    }
}
