/*
 * Dictionary wrapper whose reads never fail. Reading a missing key stores a new TValue and returns
 * it, so later reads give that same instance.
 */
using System.Collections.Generic;
using System.Linq;

public class DictionaryAutoCreateIfNotExist<TKey, TValue> where TValue : new()
{
    Dictionary<TKey,TValue> dict = new Dictionary<TKey, TValue>();

    /// <summary>
    /// keys and values return snapshot lists, so the dictionary can change while they are being
    /// iterated, but Iterator hands out the live dictionary.
    /// </summary>
    public IEnumerable<TKey> keys =>dict.Keys.ToList();

    public IEnumerable<TValue> values => dict.Values.ToList();

    public IEnumerable<KeyValuePair<TKey,TValue>> Iterator()
    {
        return dict;
    }

    public TValue Get(TKey key)
    {
        TValue ans;
        if(dict.TryGetValue(key, out ans))
        {
            return ans;
        }
        ans = new TValue();
        dict[key] = ans;
        return ans;
    }

    public TValue this[TKey key]
    {
        get
        {
            return Get(key);
        }
        set
        {
            dict[key] = value;
        }
    }
}
