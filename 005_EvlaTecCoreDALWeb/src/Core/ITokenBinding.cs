/*
 * Contract for one async call that turns a web API entity id into a WebApiEntity wrapped in an
 * OperationResult.
 */
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.WebApi;
using System.Threading.Tasks;

namespace EvlaTec.Core.DAL.Web.Core
{
    public interface ITokenBinding
    {
        Task<OperationResult<WebApiEntity>> BindValidTokenAsync(int webApiEntityId);
    }
}
