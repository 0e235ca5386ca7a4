/*
 * Repeatedly sends two set commands to each given device on a background task until told to stop,
 * using one shared state field as the only signal between the caller and the worker. Start moves
 * the state from None or Canceled to Running and launches the worker, which sends one round of
 * commands, waits about 25 seconds, and loops while the state stays Running. Stop sets
 * CancelRequested and polls for up to 3 seconds for the worker to answer with Canceled, which Stop
 * then turns into None. The worker checks for CancelRequested before each send and every 500 ms
 * while waiting.
 */
using VelvoLio.CalibrationInterface;
using VelvoLio.Common;
using VelvoLio.Controller;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelvoLio.CalibrationEngine
{
    /// <summary>
    /// This class will try to set averaging count to 1 
    /// This is a worker class which will be called by CalibrationExecutor
    /// </summary>
    internal class AveragingModeExecutor
    {
        private ICommunicationController communicationController;
        private ICommandExecutor commandExecutor;
        /// <summary>
        /// Shared by the caller's thread (Start, Stop) and the worker task; Stop moves Running to
        /// CancelRequested, the worker moves CancelRequested to Cancelling or Canceled and
        /// Cancelling to Canceled, and Stop moves Canceled back to None.
        /// </summary>
        private AveragingModeExecutorState averagingModeExecutorState = AveragingModeExecutorState.None;

        public AveragingModeExecutor(ICommunicationController communicationController, ICommandExecutor commandExecutor)
        {
            this.communicationController = communicationController;
            this.commandExecutor = commandExecutor;
        }

        /// <summary>
        /// Only allowed from None or Canceled, so one executor runs at most one worker at a time. Start
        /// after a completed Stop is allowed again, because Stop resets the state to None.
        /// </summary>
        public void Start(IList<IDeviceDetail> devices)
        {
            if (averagingModeExecutorState != AveragingModeExecutorState.None
                && averagingModeExecutorState != AveragingModeExecutorState.Canceled)
            {
                throw new Exception("Process already started");
            }
            // Set before the worker is launched so the worker's while condition is already true on
            // its first check.
            averagingModeExecutorState = AveragingModeExecutorState.Running;
            StartThreadForAveragingMode(devices);
        }

        public async Task<bool> Stop()
        {
            // Nothing was started, so there is nothing to stop.
            if (averagingModeExecutorState == AveragingModeExecutorState.None)
            {
                return false;
            }
            // The worker already finished after an earlier request; resetting to None lets Start
            // run again.
            if (averagingModeExecutorState == AveragingModeExecutorState.Canceled)
            {
                averagingModeExecutorState = AveragingModeExecutorState.None;
                return true;
            }
            // The worker sees this request either before its next send or at its next 500 ms check
            // while waiting.
            averagingModeExecutorState = AveragingModeExecutorState.CancelRequested;

            bool response = false;
            await Task.Run(() =>
            {
                // 30 checks of 100 ms give the worker about 3 seconds; if Canceled is not seen by
                // then, false is returned and the worker may still set Canceled later, which a
                // later Stop resets to None.
                for (int i = 0; i < 30; i++)
                {
                    if (averagingModeExecutorState == AveragingModeExecutorState.Canceled)
                    {
                        averagingModeExecutorState = AveragingModeExecutorState.None;
                        response = true;
                        break;
                    }
                    Thread.Sleep(100);
                }
            });
            return response;
        }

        
        private void StartThreadForAveragingMode(IList<IDeviceDetail> devices)
        {
            // Commands are built once on the caller's thread, so a null device list throws from
            // Start and every round resends the same list.
            var commands = GetCommands(devices);
            Task.Run(async () =>
            {
                while (averagingModeExecutorState == AveragingModeExecutorState.Running)
                {
                    try
                    {
                        await RunCommands(commands);
                    }
                    catch (Exception)
                    {
                        // A failed send ends this round only; the next round tries again.
                    }
                    // RunCommands sets Cancelling when a cancel request cut the round short; this
                    // turns it into the Canceled that Stop waits for.
                    if (averagingModeExecutorState == AveragingModeExecutorState.Cancelling)
                    {
                        averagingModeExecutorState = AveragingModeExecutorState.Canceled;
                        break;
                    }
                    // 50 sleeps of 500 ms make a pause of about 25 seconds between rounds, cut
                    // short at the next check once a cancel is requested; after Canceled the outer
                    // while ends because the state is no longer Running.
                    for (int i = 0; i < 50; i++)
                    {
                        Thread.Sleep(500);
                        if (averagingModeExecutorState == AveragingModeExecutorState.CancelRequested)
                        {
                            averagingModeExecutorState = AveragingModeExecutorState.Canceled;
                            break;
                        }
                    }
                }

            });
        }

        /// <summary>
        /// Builds two set commands per device, both sending the single byte 0x01 to the device's
        /// YSIPAddress under different variables; for example 3 devices give 6 commands, device 1
        /// AveragingMode, device 1 EnvironmentStimulus, then the same pair for devices 2 and 3. An
        /// empty list gives no commands, so each round sends nothing.
        /// </summary>
        private IList<ICommandInfo> GetCommands(IList<IDeviceDetail> deviceDetails)
        {
            if (deviceDetails == null)
            {
                throw new ArgumentNullException("Input is null : deviceDetails");
            }
            List<ICommandInfo> commands = new List<ICommandInfo>();

            foreach (var item in deviceDetails)
            {
                ICommandInfo averagingCommnadUnitS1 = new CommandInfo
                {
                    Data = new List<byte>() { 0x01 },
                    DestinationAddress = item.YSIPAddress,
                    DeviceMeasurement = new byte[2],
                    Variable = Constants.AveragingMode
                };
                commands.Add(averagingCommnadUnitS1);
                ICommandInfo averagingCommnadUnitS2 = new CommandInfo
                {
                    Data = new List<byte>() { 0x01 },
                    DestinationAddress = item.YSIPAddress,
                    DeviceMeasurement = new byte[2],
                    Variable = Constants.EnvironmentStimulus
                };
                commands.Add(averagingCommnadUnitS2);
            }
            return commands;
        }

        /// <summary>
        /// Sends the commands one per ExecuteSetAsync call, in list order, so a cancel request can
        /// end the round between two sends; a null list sends nothing.
        /// </summary>
        private async Task RunCommands(IList<ICommandInfo> commnads)
        {
            if (commnads == null)
            {
                return;
            }
            foreach (var commnadItem in commnads)
            {
                // Cancelling rather than Canceled marks that the round was cut short; the worker
                // loop makes the final change to Canceled after this method returns.
                if (averagingModeExecutorState == AveragingModeExecutorState.CancelRequested)
                {
                    averagingModeExecutorState = AveragingModeExecutorState.Cancelling;
                    break;
                }

                await commandExecutor.ExecuteSetAsync(new List<ICommandInfo>() { commnadItem });
            }

        }
    }
}
