/*
 * Stores a second level of named values under each DataCacheKey, as one Dictionary<string, T> per
 * key. The outer dictionary is the same object as DataCache<Dictionary<string, T>>._cache, so
 * entries made here are also visible through DataCache with that type argument. Adding creates the
 * inner dictionary on the first use of a key and overwrites an existing valueKey. A missing key or
 * valueKey reads as default(T).
 */
using System.Collections.Generic;

namespace QualaRix.Model
{
    public class DataCollectionCache<T>
    {
        /// <summary>
        /// 数据缓存
        /// </summary>
        private static Dictionary<DataCacheKey, Dictionary<string, T>> _cache = DataCache<Dictionary<string, T>>._cache;

        //执行同步锁
        private static object lockSaveCache = new object();

        /// <summary>
        /// 将数据保存到数据缓存中
        /// </summary>
        public static void AddCollectionCache(DataCacheKey key, T value, string valueKey)
        {
            // A new inner dictionary is made on every call, but it is kept only when the key is
            // new; otherwise the stored dictionary replaces it.
            Dictionary<string, T> dic = new Dictionary<string, T>();
            // The get and remove methods take lockSaveCache too, so none of them meets a dictionary
            // halfway through a change.
            lock (lockSaveCache)
            {
                if (!_cache.ContainsKey(key))
                {
                    dic.Add(valueKey, value);
                    _cache.Add(key, dic);
                }
                else
                {
                    dic = _cache[key];
                    if (dic.ContainsKey(valueKey))
                    {
                        dic[valueKey] = value;
                    }
                    else
                    {
                        dic.Add(valueKey, value);
                    }
                    // The inner dictionary was already changed in place, so writing it back leaves
                    // the outer entry pointing at the same object.
                    _cache[key] = dic;
                }
            }
        }

        /// <summary>
        /// 根据keyword获取某个数据缓存中的值
        /// </summary>
        public static T GetCollectionCache(DataCacheKey key, string valueKey)
        {
            lock (lockSaveCache)
            if (_cache.ContainsKey(key))
            {
                Dictionary<string, T> dic = _cache[key];
                if (dic.ContainsKey(valueKey))
                {
                    try
                    {
                        T result = dic[valueKey];
                        return result;
                    }
                    catch
                    {
                        return default(T);
                    }
                }
                else
                {
                    return default(T);
                }
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// 移除保存的数据缓存中的值
        /// </summary>
        public static void RemoveCollectionCache(DataCacheKey key, string valueKey)
        {
            lock (lockSaveCache)
            if (_cache.ContainsKey(key))
            {
                Dictionary<string, T> dic = _cache[key];
                if (dic.ContainsKey(valueKey))
                {
                    // Only the inner entry is removed; the outer key stays even when its inner
                    // dictionary becomes empty.
                    dic.Remove(valueKey);
                }
            }
        }


        /// <summary>
        /// 移除所有缓存数据
        /// </summary>
        public static void RemoveAll()
        {
            lock (lockSaveCache)
            _cache.Clear();
        }
    }
}
