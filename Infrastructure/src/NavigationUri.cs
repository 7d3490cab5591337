using System;
using System.Collections.Generic;

namespace QualaRix.Infrastructure
{
    /// <summary>
    /// A view name to navigate to, with objects handed to the view; navigation passes this same
    /// instance to the view's OnNavigatedTo.
    /// </summary>
    public class NavigationUri : Uri
    {
        private readonly Dictionary<object, object> parameters = new Dictionary<object, object>();

        public NavigationUri(string uriString, UriKind uriKind) : base(uriString, uriKind)
        {
        }

        public void AddParameter(string key, object value)
        {
            parameters[key] = value;
        }

        public bool ContainsParameter(string key)
        {
            return parameters.ContainsKey(key);
        }

        public TValue GetParamater<TKey, TValue>(TKey key)
        {
            object value;
            return parameters.TryGetValue(key, out value) ? (TValue)value : default(TValue);
        }
    }
}
