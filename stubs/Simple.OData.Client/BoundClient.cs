// Stand-in for the OData client library: a typed query. The fluent calls build the resource path (entity set,
// keys, navigations) and the query options ($filter, $expand, $orderby); a find sends GET to the service and reads
// the JSON answer (a collection's "value" array, else the entry) into T, following "@odata.nextLink" pages when asked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    /// <summary>
    /// Unlike the library, which reads the service's $metadata to check entity set, property and
    /// key names and types, this stub never asks for metadata: it joins the names it is given into
    /// the path unchecked, and the only request it sends is the GET of a find.
    /// </summary>
    internal class BoundClient<T> : IBoundClient<T> where T : class
    {
        private readonly ODataClientSettings m_settings;
        private readonly string m_path;
        private string m_filter;
        private readonly List<string> m_expand = new List<string>();
        private string m_orderBy;
        private string m_propertiesMember;

        public BoundClient(ODataClientSettings settings, string path)
        {
            m_settings = settings;
            m_path = path;
        }

        public IBoundClient<T> Key(object key)
        {
            return new BoundClient<T>(m_settings, m_path + "(" + ODataExpression.Literal(key) + ")");
        }

        public IBoundClient<U> NavigateTo<U>(Expression<Func<T, IEnumerable<U>>> expression) where U : class
        {
            return NavigateTo<U>(ODataExpression.MemberName(expression.Body));
        }

        public IBoundClient<U> NavigateTo<U>(string linkName) where U : class
        {
            return new BoundClient<U>(m_settings, m_path + "/" + linkName);
        }

        public IBoundClient<U> As<U>(string derivedCollectionName = null) where U : class
        {
            return new BoundClient<U>(m_settings, string.IsNullOrEmpty(derivedCollectionName) ? m_path : m_path + "/" + derivedCollectionName);
        }

        public IBoundClient<T> Filter(Expression<Func<T, bool>> expression)
        {
            var filter = ODataExpression.Write(expression);
            m_filter = m_filter == null ? filter : "(" + m_filter + ") and (" + filter + ")";
            return this;
        }

        public IBoundClient<T> Expand(Expression<Func<T, object>> expression)
        {
            m_expand.Add(ODataExpression.MemberName(expression.Body));
            return this;
        }

        public IBoundClient<T> OrderBy(string columns)
        {
            m_orderBy = columns;
            return this;
        }

        public IBoundClient<T> WithProperties(Expression<Func<T, IDictionary<string, object>>> expression)
        {
            m_propertiesMember = ODataExpression.MemberName(expression.Body);
            return this;
        }

        public Task<IEnumerable<T>> FindEntriesAsync()
        {
            return FindEntriesAsync(null, null);
        }

        public Task<IEnumerable<T>> FindEntriesAsync(ODataFeedAnnotations annotations)
        {
            return FindEntriesAsync(null, annotations);
        }

        public async Task<IEnumerable<T>> FindEntriesAsync(Uri annotatedUri, ODataFeedAnnotations annotations)
        {
            var answer = await GetAsync(annotatedUri ?? RequestUri).ConfigureAwait(false);
            if (annotations != null)
            {
                var next = (string)answer["@odata.nextLink"];
                annotations.NextPageLink = next == null ? null : new Uri(BaseUri, next);
            }
            return ((JArray)answer["value"] ?? new JArray()).OfType<JObject>().Select(Materialize).ToList();
        }

        public async Task<T> FindEntryAsync()
        {
            var answer = await GetAsync(RequestUri).ConfigureAwait(false);
            var values = answer["value"] as JArray;
            if (values == null)
            {
                return Materialize(answer);
            }
            return values.OfType<JObject>().Select(Materialize).FirstOrDefault();
        }

        /// <summary>The query's address: the service's root, the resource path and the query options.</summary>
        public Uri RequestUri
        {
            get
            {
                var options = new List<string>();
                if (m_filter != null)
                {
                    options.Add("$filter=" + Uri.EscapeDataString(m_filter));
                }
                if (m_expand.Count > 0)
                {
                    options.Add("$expand=" + string.Join(",", m_expand));
                }
                if (m_orderBy != null)
                {
                    options.Add("$orderby=" + Uri.EscapeDataString(m_orderBy));
                }
                return new Uri(BaseUri, m_path + (options.Count > 0 ? "?" + string.Join("&", options) : string.Empty));
            }
        }

        private Uri BaseUri
        {
            get
            {
                var root = m_settings.BaseUri.AbsoluteUri;
                return new Uri(root.EndsWith("/") ? root : root + "/");
            }
        }

        private async Task<JObject> GetAsync(Uri uri)
        {
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
            {
                request.Headers.Accept.ParseAdd("application/json");
                // The settings' Credentials are never applied here, unlike the library, which
                // passes them to its HTTP handler; here only BeforeRequest can add authentication
                // to a request.
                m_settings.BeforeRequest?.Invoke(request);
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        // A failed status throws HttpRequestException, with the code, reason and
                        // body in its message, where the library throws its own
                        // WebRequestException.
                        throw new HttpRequestException(string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2}", (int)response.StatusCode, response.ReasonPhrase, text));
                    }
                    return JObject.Parse(text);
                }
            }
        }

        /// <summary>Reads an entry into T; with WithProperties, the entry's properties that T has no member for go into that dictionary.</summary>
        private T Materialize(JObject entry)
        {
            var result = entry.ToObject<T>();
            if (m_propertiesMember == null)
            {
                return result;
            }
            var member = typeof(T).GetProperty(m_propertiesMember);
            var bag = member.GetValue(result) as IDictionary<string, object>;
            if (bag == null)
            {
                bag = new Dictionary<string, object>();
                member.SetValue(result, bag);
            }
            foreach (var property in entry.Properties())
            {
                if (property.Name.StartsWith("@") || typeof(T).GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null)
                {
                    continue;
                }
                bag[property.Name] = property.Value is JValue value ? value.Value : property.Value;
            }
            return result;
        }
    }
}
