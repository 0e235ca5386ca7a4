using System.Collections.Generic;
using System.Threading.Tasks;
using VelvoLio.Common;
using VelvoLio.Models;
using static VelvoLio.Common.ApplicationConstants;

namespace VelvoLio.Controller
{
    /// <summary>
    /// Sends each command through the communication controller, which returns once the reply was
    /// handed over or the command's RepsonseWaitingTime ran out; a command with no reply gives null.
    /// </summary>
    public class CommandExecutor : ICommandExecutor
    {
        private readonly ICommunicationController communicationController;
        private readonly IList<ICommandInfo> commands;

        public CommandExecutor() : this(CommunicationController.Instance)
        {
        }

        /// <summary>
        /// The commands that ExecuteGetAsync() reads.
        /// </summary>
        public CommandExecutor(IList<ICommandInfo> commands) : this(CommunicationController.Instance)
        {
            this.commands = commands;
        }

        public CommandExecutor(ICommunicationController communicationController)
        {
            this.communicationController = communicationController ?? CommunicationController.Instance;
        }

        public Task<IList<GenericDataModel>> ExecuteGetAsync()
        {
            return ExecuteGetAsync(commands);
        }

        public async Task<IList<GenericDataModel>> ExecuteGetAsync(IList<ICommandInfo> commands)
        {
            var replies = new List<GenericDataModel>();
            foreach (ICommandInfo command in commands)
            {
                GenericDataModel reply = await ExecuteGetAsync(command);
                if (reply != null)
                {
                    replies.Add(reply);
                }
            }
            return replies;
        }

        public Task<GenericDataModel> ExecuteGetAsync(ICommandInfo command)
        {
            return Execute(command, 0);
        }

        public async Task ExecuteSetAsync(IList<ICommandInfo> commands)
        {
            foreach (ICommandInfo command in commands)
            {
                await Execute(command, (int)RequestResponseMode.Set);
            }
        }

        private async Task<GenericDataModel> Execute(ICommandInfo command, int commandType)
        {
            GenericDataModel reply = null;
            int[] deviceMeasurement = command.DeviceMeasurement == null ? null : new int[] { command.DeviceMeasurement[0], command.DeviceMeasurement[1] };
            await Task.Run(() => communicationController.CreateAndSendRequest<object>(command.Variable, deviceMeasurement, command.Data ?? new List<byte>(), (sender, e) => reply = e as GenericDataModel, command.DestinationAddress, commandType, command.RepsonseWaitingTime));
            return reply;
        }
    }
}
