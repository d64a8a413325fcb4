using System;
using System.Linq;

namespace Common.Support.RESTClient
{
    public static class UriExtensions
    {
        /// <summary>
        /// Append a new local path to a uri
        /// </summary>
        public static Uri Append(this Uri uri, params string[] paths)
        {
            return new Uri(paths.Aggregate(uri.AbsoluteUri, (current, path) => string.Format("{0}/{1}", current.TrimEnd('/'), path.TrimStart('/'))));
        }
    }
}
