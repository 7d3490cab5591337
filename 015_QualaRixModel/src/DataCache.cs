/*
 * Keeps one process-wide dictionary, keyed by DataCacheKey, for each type argument T, because a
 * static field in a generic class exists once per closed type. All access goes through static add,
 * remove, get and clear methods. Adding an existing key overwrites its value. Reading a missing
 * key returns default(T), so a miss and a stored default look the same.
 */
using System.Collections.Generic;

namespace QualaRix.Model
{
    /// <summary>
    /// {T}为value值
    /// </summary>
    public class DataCache<T>
    {
        /// <summary>
        /// 数据缓存
        /// </summary>
        public static Dictionary<DataCacheKey, T> _cache = new Dictionary<DataCacheKey, T>();

        /// <summary>
        /// 将数据保存到数据缓存中
        /// </summary>
        public static void AddCache(DataCacheKey key, T value)
        {
            // The ContainsKey check sends a new key to Add and an existing key to the indexer, so
            // a repeated key replaces the value instead of throwing.
            if (!_cache.ContainsKey(key))
            {
                _cache.Add(key, value);
            }
            else
            {
                _cache[key] = value;
            }
        }

        /// <summary>
        /// 移除保存的数据缓存中的值
        /// </summary>
        public static void RemoveCache(DataCacheKey key)
        {
            if (_cache.ContainsKey(key))
            {
                _cache.Remove(key);
            }
        }

        /// <summary>
        /// 根据keyword获取某个数据缓存中的值
        /// </summary>
        public static T GetCache(DataCacheKey key)
        {
            if (_cache == null || _cache.Count == 0)
            {
                return default(T);
            }
            if (_cache.ContainsKey(key))
            {
                return _cache[key];
            }
            return default(T);
        }

        /// <summary>
        /// 返回缓存中所有的键值对数据
        /// </summary>
        public static Dictionary<DataCacheKey, T> GetAllCache()
        {
            // Returns the live dictionary itself, so changes made through the result change the
            // cache.
            return _cache;
        }

        /// <summary>
        /// 移除所有缓存数据
        /// </summary>
        public static void RemoveAll()
        {
            _cache.Clear();
        }
    }
}
