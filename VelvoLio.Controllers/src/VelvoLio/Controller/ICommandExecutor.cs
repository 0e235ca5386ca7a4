using System.Collections.Generic;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Models;

namespace VelvoLio.Controller
{
    /// <summary>
    /// Awaitable reads and writes to the devices, one request at a time.
    /// </summary>
    public interface ICommandExecutor
    {
        /// <summary>
        /// The reply, or null when none came.
        /// </summary>
        Task<GenericDataModel> ExecuteGetAsync(ICommandInfo command);

        /// <summary>
        /// The replies that came, in request order; empty when none did.
        /// </summary>
        Task<IList<GenericDataModel>> ExecuteGetAsync(IList<ICommandInfo> commands);

        Task ExecuteSetAsync(IList<ICommandInfo> commands);
    }
}
