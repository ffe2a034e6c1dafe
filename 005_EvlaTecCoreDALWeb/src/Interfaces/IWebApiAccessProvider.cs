/*
 * Contract for executing either a prepared HttpRequestMessage or a GET path, each yielding the
 * response text in an OperationResult.
 */
using EvlaTec.Core.Models;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvlaTec.Core.DAL.Web.Interfaces
{
    public interface IWebApiAccessProvider
    {
        Task<OperationResult<string>> ExecuteAsync(HttpRequestMessage request);

        Task<OperationResult<string>> ExecuteGetRequestAsync(string apiRequest);
    }
}
