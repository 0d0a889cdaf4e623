// Stand-in for the OData client library: a typed query being built (a resource path, then query options) and run.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Simple.OData.Client
{
    public interface IBoundClient<T> where T : class
    {
        IBoundClient<T> Key(object key);

        IBoundClient<U> NavigateTo<U>(Expression<Func<T, IEnumerable<U>>> expression) where U : class;

        IBoundClient<U> NavigateTo<U>(string linkName) where U : class;

        /// <summary>Reads the entries as the derived type U (named by derivedCollectionName, if given, as a type cast segment).</summary>
        IBoundClient<U> As<U>(string derivedCollectionName = null) where U : class;

        IBoundClient<T> Filter(Expression<Func<T, bool>> expression);

        IBoundClient<T> Expand(Expression<Func<T, object>> expression);

        IBoundClient<T> OrderBy(string columns);

        /// <summary>The properties of an entry that T has no member for go into this dictionary.</summary>
        IBoundClient<T> WithProperties(Expression<Func<T, IDictionary<string, object>>> expression);

        Task<IEnumerable<T>> FindEntriesAsync();

        Task<IEnumerable<T>> FindEntriesAsync(ODataFeedAnnotations annotations);

        Task<IEnumerable<T>> FindEntriesAsync(Uri annotatedUri, ODataFeedAnnotations annotations);

        Task<T> FindEntryAsync();
    }
}
