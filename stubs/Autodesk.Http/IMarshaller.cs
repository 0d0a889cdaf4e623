// Stand-in for the maker's REST client library: turns one form of a call's data into another.
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Http
{
    public interface IMarshaller<in TIn, TOut>
    {
        Task<TOut> MarshalAsync(IRestClientContext context, TIn input, CancellationToken ct);
    }
}
