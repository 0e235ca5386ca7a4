/*
 * Reads and changes a sonde's deployment state: whether logging is running, the stored deployment
 * template, starting and stopping logging, and writing a whole template back. Reads go through
 * CommunicationController with callbacks that store each reply in instance fields, so a getter
 * returns whatever its callback has written by the time it returns. Writes build YSIPCommandInfo
 * packets and await CommonController.ExecuteSetAsync. Applying a template first writes zeros to
 * the start-deployment variable, then sends the list from GetListOfSetCommandsForDeployment, then
 * an optional averaging-mode byte.
 */
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Controllers.Functionality;
using VelvoLio.Models;
using VelvoLio.Models.Domain.Common;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static VelvoLio.Common.ApplicationConstants;

namespace VelvoLio.Controllers
{
    public class DeploymentController
    {
        private EventHandler setHandler;
        private EventHandler getHandler;
        private EventHandler getTemplateHandler;
        private CommonController commonController;
        private static DeploymentController instance;
        /// <summary>
        /// Device and measurement pair sent with every sonde-level get and set here except the
        /// averaging-mode write.
        /// </summary>
        int[] sondeDeviceAndMeasurement = new int[] { 0, 1 };
        /// <summary>
        /// Pair used only for the averaging-mode write in ApplyDeploymentTemplateToSonde.
        /// </summary>
        int[] commonDeviceAndMeasurement = new int[] { (int)MeasurementDevice.None, (int)MeasurementCategory.None };
        SondeDeploymentStatus sondeDeploymentStatus;
        /// <summary>
        /// Replaced by a new model on each GetSondeDeploymentTemplate call, then filled one
        /// property per reply by deployment_get_template_handler.
        /// </summary>
        CreateDeployTemplateModel deployTemplateFromSonde;
        /// <summary>
        /// Written to the start-deployment variable to stop logging, both in StopDeployment and as
        /// the first step of applying a template.
        /// </summary>
        byte[] stopDeploymentData = new byte[] { 0, 0, 0, 0 };
        /// <summary>
        /// Created on first access and returned on every later one, so all callers of Instance
        /// share the status and template fields.
        /// </summary>
        public static DeploymentController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DeploymentController();
                }
                return instance;
            }
        }
        /// <summary>
        /// Sends one read of the start-deployment variable, then blocks the calling thread for 500
        /// ms so deployment_get_handler can set sondeDeploymentStatus. The result is whatever that
        /// field holds after the wait; with no reply yet, it is the value from an earlier call, or
        /// the field's default on the first.
        /// </summary>
        public SondeDeploymentStatus GetSondeDeploymentStatus(byte[] sondeAddress)
        {
            getHandler += new EventHandler(deployment_get_handler);
            CommunicationController.Instance.CreateAndSendRequest<string>((int)SondeDeploymentStatusParameter.StartDeployment,
               sondeDeviceAndMeasurement, new List<byte>(), new EventHandler(deployment_get_handler), sondeAddress);
            Thread.Sleep(500);

            return sondeDeploymentStatus;
        }

        /// <summary>
        /// Sends six reads, each answered through deployment_get_template_handler, and returns the
        /// new model with no wait after them. Its properties are set only as that handler runs for
        /// each reply; a property whose reply is empty keeps the model's default.
        /// </summary>
        public CreateDeployTemplateModel GetSondeDeploymentTemplate(byte[] sondeAddress)
        {
            deployTemplateFromSonde = new CreateDeployTemplateModel();
            getHandler += new EventHandler(deployment_get_template_handler);

            CommunicationController.Instance.CreateAndSendRequest<string>((int)DeploymentTemplateVariables.FolderName,
               sondeDeviceAndMeasurement, new List<byte>(), new EventHandler(deployment_get_template_handler), sondeAddress);

            CommunicationController.Instance.CreateAndSendRequest<string>((int)DeploymentTemplateVariables.LoggingInterval,
               sondeDeviceAndMeasurement, new List<byte>(), new EventHandler(deployment_get_template_handler), sondeAddress);

            CommunicationController.Instance.CreateAndSendRequest<string>((int)DeploymentTemplateVariables.SiteName,
                sondeDeviceAndMeasurement, new List<byte>(), new EventHandler(deployment_get_template_handler), sondeAddress);

            CommunicationController.Instance.CreateAndSendRequest<string>((int)DeploymentTemplateVariables.UserID,
                sondeDeviceAndMeasurement, new List<byte>(), new EventHandler(deployment_get_template_handler), sondeAddress);

            CommunicationController.Instance.CreateAndSendRequest<string>((int)DeploymentTemplateVariables.UserFilNamePrefix,
                sondeDeviceAndMeasurement, new List<byte>(), new EventHandler(deployment_get_template_handler), sondeAddress);

            CommunicationController.Instance.CreateAndSendRequest<string>((int)DeploymentTemplateVariables.AdditionalAverageTime,
               sondeDeviceAndMeasurement, new List<byte>(), new EventHandler(deployment_get_template_handler), sondeAddress);

            return deployTemplateFromSonde;
        }

        /// <summary>
        /// Rejects a null or non-4-byte address and any start date before 1970, then sends the
        /// start time as seconds from the epoch, cast to float and packed big-endian. True means
        /// the set finished without an exception, not that the sonde accepted it.
        /// </summary>
        public async Task<bool> StartDeployment(byte[] sondeAddress, DateTime whenToStart)
        {
            if (sondeAddress == null || sondeAddress.Length != 4 || whenToStart.Year < 1970)
            {
                return false;
            }
            var dataToStart = ((float)EpochDateUtility.GetElapsedSecondsFromEpoch(whenToStart)).ToBytesBigEndian();
            commonController = new CommonController();
            YSIPCommandInfo commandInfo = YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)SondeDeploymentStatusParameter.StartDeployment, dataToStart);
            await commonController.ExecuteSetAsync(new List<YSIPCommandInfo> { commandInfo }, null, sondeDeviceAndMeasurement);
            return true;
        }

        /// <summary>
        /// Stops logging by writing four zero bytes to the same variable that StartDeployment sets
        /// with a start time; false only for a null or non-4-byte address.
        /// </summary>
        public async Task<bool> StopDeployment(byte[] sondeAddress)
        {
            if (sondeAddress == null || sondeAddress.Length != 4)
            {
                return false;
            }
            commonController = new CommonController();
            YSIPCommandInfo commandInfo = YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)SondeDeploymentStatusParameter.StartDeployment, stopDeploymentData);
            await commonController.ExecuteSetAsync(new List<YSIPCommandInfo> { commandInfo }, null, sondeDeviceAndMeasurement);
            return true;
        }

        /// <summary>
        /// Worst-case duration of applying a template: three transactions plus one per template
        /// command, each costing DeviceLoadTransaction. Example: a mode-3 template without adaptive
        /// logging builds 9 commands, giving 12 × that constant. Building the list parses the
        /// template's strings, so malformed values throw here; only a null template returns 0.
        /// </summary>
        public int GetMaximumPossibleTimeToApplyTemplate(CreateDeployTemplateModel deployTemplateToApply, byte[] sondeAddress)
        {
            if (deployTemplateToApply == null)
            {
                return 0;
            }
            var commandList = GetListOfSetCommandsForDeployment(deployTemplateToApply, sondeAddress);
            return (3 + commandList.Count) * (int)ApplicationTimeConstants.DeviceLoadTransaction;
        }

        /// <summary>
        /// Applies a template in three steps: stop logging, send every command from
        /// GetListOfSetCommandsForDeployment, then set the averaging mode if WideAverageMode parses
        /// as a byte. Any exception from parsing or sending becomes false; steps already sent stay
        /// applied.
        /// </summary>
        public async Task<bool> ApplyDeploymentTemplateToSonde(CreateDeployTemplateModel deployTemplateToApply, byte[] sondeAddress)
        {
            if (deployTemplateToApply == null || sondeAddress == null || sondeAddress.Length != 4)
            {
                return false;
            }
            try
            {
                setHandler += new EventHandler(deployment_handler);
                commonController = new CommonController();
                YSIPCommandInfo commandInfo = YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)SondeDeploymentStatusParameter.StartDeployment, stopDeploymentData);
                // The list is built before the stop is sent, so a template whose strings fail to
                // parse returns false with the sonde's deployment untouched.
                var deploymentCommands = GetListOfSetCommandsForDeployment(deployTemplateToApply, sondeAddress);
                await commonController.ExecuteSetAsync(new List<YSIPCommandInfo> { commandInfo }, new EventHandler(deployment_handler), sondeDeviceAndMeasurement);
                await commonController.ExecuteSetAsync(deploymentCommands, new EventHandler(deployment_handler), sondeDeviceAndMeasurement);

                Byte avgModeValue;
                // WideAverageMode must be 0–255 to be sent; empty, non-numeric or larger text
                // skips this write without failing the method.
                if (!string.IsNullOrEmpty(deployTemplateToApply.WideAverageMode) && Byte.TryParse(deployTemplateToApply.WideAverageMode, out avgModeValue))
                {
                    YSIPCommandInfo command = YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)SondeDeploymentStatusParameter.AvgMode, new byte[] { avgModeValue });
                    await commonController.ExecuteSetAsync(new List<YSIPCommandInfo> { command }, new EventHandler(deployment_handler), commonDeviceAndMeasurement);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores one template reply into deployTemplateFromSonde, choosing the property by the
        /// variable of the request it answers; null or empty replies and other variables change
        /// nothing.
        /// </summary>
        void deployment_get_template_handler(object sender, EventArgs e)
        {
            var response = (GenericDataModel)e;
            if (response != null && response.Response != null && !string.IsNullOrEmpty(response.Response.ToString()))
            {
                switch (response.RequestPacket.Variable)
                {
                    case (int)DeploymentTemplateVariables.FolderName:
                        deployTemplateFromSonde.TemplateName = response.Response.ToString();
                        break;
                    case (int)DeploymentTemplateVariables.UserFilNamePrefix:
                        deployTemplateFromSonde.FileNamePrefix = response.Response.ToString();
                        break;
                    case (int)DeploymentTemplateVariables.SiteName:
                        deployTemplateFromSonde.SiteName = response.Response.ToString();
                        break;
                    case (int)DeploymentTemplateVariables.LoggingInterval:
                        // Seconds shown as H:MM:SS.fff, e.g. 3661.5 → "1:01:01.500"; whole days
                        // are not shown. The write path parses this form back to seconds.
                        TimeSpan loggingIntervalTime = TimeSpan.FromSeconds(Convert.ToDouble((response.Response.ToString())));
                        deployTemplateFromSonde.LoggingIntervalTime = string.Format("{0}:{1:D2}:{2:D2}.{3:D3}", loggingIntervalTime.Hours,
                            loggingIntervalTime.Minutes,
                            loggingIntervalTime.Seconds,
                            loggingIntervalTime.Milliseconds);
                        break;
                    case (int)DeploymentTemplateVariables.UserID:
                        deployTemplateFromSonde.UserName = response.Response.ToString();
                        break;
                    case (int)DeploymentTemplateVariables.AdditionalAverageTime:
                        // Rendered as minutes:seconds, e.g. 75 → "01:15".
                        TimeSpan timespanAverageTime = TimeSpan.FromSeconds(Convert.ToDouble((response.Response.ToString())));
                        // Hours are dropped too, so 3675 s also gives "01:15"; the write path
                        // prefixes "0:" to parse this form.
                        deployTemplateFromSonde.AdditionalAverageTime = string.Format("{0:D2}:{1:D2}", timespanAverageTime.Minutes,
                            timespanAverageTime.Seconds);
                        break;
                }
            }
        }

        /// <summary>
        /// Maps the start-deployment reply to a status: null or empty text gives NotDeployed,
        /// exactly "0" gives Stopped, any other text gives Started. A null argument keeps the
        /// previous status.
        /// </summary>
        void deployment_get_handler(object sender, EventArgs e)
        {
            var response = (GenericDataModel)e;
            if (response != null)
            {
                if (response.Response == null || string.IsNullOrEmpty(response.Response.ToString()))
                {
                    sondeDeploymentStatus = SondeDeploymentStatus.NotDeployed;
                }
                else if (response.Response.ToString().Equals("0"))
                {
                    sondeDeploymentStatus = SondeDeploymentStatus.Stopped;
                }
                else
                {
                    sondeDeploymentStatus = SondeDeploymentStatus.Started;
                }
            }
        }

        /// <summary>
        /// Every set in ApplyDeploymentTemplateToSonde uses this, so replies are ignored and
        /// success there means only that no exception occurred.
        /// </summary>
        void deployment_handler(object sender, EventArgs e)
        {
            //Empty handler
        }

        private enum DeploymentVariable
        {
            LoggingInterval = 247,
            UserFilNamePrefix = 192,
            SiteName = 252,
            UserID = 254,
            FolderName = 251,
            SondeOperatingMode = 250,
            AdditionalAverageTime = 202,
            SampleWipingInterval = 235,
            AvgMode = 41,
            BurstModeLoggingDuration = 194,
            AdaptiveLoggingParameters = 196,
            AdaptiveLoggingDuration = 197,
            AdaptiveLoggingInterval = 198,
            StartDeployment = 248
        };

        /// <summary>
        /// Turns a template into ordered set commands: five name and interval fields always, then
        /// logging-mode, averaging, wipe and adaptive entries depending on the template.
        /// TimeSpan.Parse, Convert.ToUInt16 and float.Parse throw on malformed text, and the
        /// exception reaches the caller.
        /// </summary>
        private List<YSIPCommandInfo> GetListOfSetCommandsForDeployment(CreateDeployTemplateModel deployTemplateToApply, byte[] sondeAddress)
        {

            var dataToApply = new List<YSIPCommandInfo>();
            // Folder, site and user text are sent as big-endian UTF-16, the file-name prefix as
            // ASCII.
            dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.FolderName, Common.Utility.Instance.GetBytesFromStringAsPerEndcoding(deployTemplateToApply.TemplateName, System.Text.Encoding.BigEndianUnicode)));
            // Parses H:MM:SS.fff text to seconds, e.g. "0:00:10.000" → 10f.
            float loggingInterval = (float)TimeSpan.Parse(deployTemplateToApply.LoggingIntervalTime).TotalSeconds;
            dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.LoggingInterval, loggingInterval.ToBytesBigEndian()));
            dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.UserFilNamePrefix, Common.Utility.Instance.GetBytesFromStringAsPerEndcoding(deployTemplateToApply.FileNamePrefix, System.Text.Encoding.ASCII)));
            dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.SiteName, Common.Utility.Instance.GetBytesFromStringAsPerEndcoding(deployTemplateToApply.SiteName, System.Text.Encoding.BigEndianUnicode)));
            dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.UserID, Common.Utility.Instance.GetBytesFromStringAsPerEndcoding(deployTemplateToApply.UserName, System.Text.Encoding.BigEndianUnicode)));

            int sondeLoggingModeSetValue = 2;
            // TryParse overwrites the initial 2 with LoggingMode's number; when the text is not an
            // integer, neither burst duration nor operating mode is written.
            if (int.TryParse(deployTemplateToApply.LoggingMode.ToString(), out sondeLoggingModeSetValue))
            {
                // Mode 3 forces the additional average time to 0 and sends the burst duration;
                // every other mode sends a burst duration of 0.
                if (deployTemplateToApply.LoggingMode.ToString().Equals("3"))
                {
                    int averageTimeFreqValue = 0;
                    dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.AdditionalAverageTime, averageTimeFreqValue.ToBytesBigEndian()));

                    // The "0:" prefix makes TimeSpan read two-part text as minutes and seconds,
                    // e.g. "01:15" → "0:01:15" → 75 seconds.
                    float value = (float)TimeSpan.Parse("0:" + deployTemplateToApply.BurstModeTime).TotalSeconds;
                    dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.BurstModeLoggingDuration, value.ToBytesBigEndian()));
                }
                else
                {
                    float value = 0f;
                    dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.BurstModeLoggingDuration, value.ToBytesBigEndian()));
                }
                dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.SondeOperatingMode, sondeLoggingModeSetValue.ToBytesBigEndian()));
            }

            // Skipped in mode 3, which already sent 0, so this variable goes out at most once;
            // same minutes:seconds parsing, truncated to whole seconds and sent as an int.
            if (!string.IsNullOrEmpty(deployTemplateToApply.AdditionalAverageTime) && !deployTemplateToApply.LoggingMode.ToString().Equals("3"))
            {
                int averageTimeFreqValue = (int)TimeSpan.Parse("0:" + deployTemplateToApply.AdditionalAverageTime).TotalSeconds;
                dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.AdditionalAverageTime, averageTimeFreqValue.ToBytesBigEndian()));
            }
            dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.SampleWipingInterval, deployTemplateToApply.SamplesWipe.ToBytesBigEndian()));

            // Adds the interval and duration only when their text is non-empty, and always two
            // parameter records, indexes 0 and 1.
            if (deployTemplateToApply.IsAdaptiveLoggingEnabled)
            {
                if (!string.IsNullOrEmpty(deployTemplateToApply.AdaptiveLoggingInterval))
                {
                    float adaptiveLogginInterval = (float)TimeSpan.Parse(deployTemplateToApply.AdaptiveLoggingInterval).TotalSeconds;
                    dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.AdaptiveLoggingInterval, adaptiveLogginInterval.ToBytesBigEndian()));
                }

                if (!string.IsNullOrEmpty(deployTemplateToApply.AdaptiveLoggingDuration))
                {
                    float adaptiveloggingDuration = (float)TimeSpan.Parse(deployTemplateToApply.AdaptiveLoggingDuration).TotalSeconds;
                    dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.AdaptiveLoggingDuration, adaptiveloggingDuration.ToBytesBigEndian()));
                }

                // Hexadecimal text, e.g. "1A" → 26, read as unsigned 16-bit then cast to Int16;
                // above 0x7FFF the value turns negative but keeps the same two bytes.
                var parameterCode = (Int16)Convert.ToUInt16(deployTemplateToApply.AdaptiveLoggingParameterCode1, 16);
                var mode = (Int16)Convert.ToUInt16(deployTemplateToApply.AdaptiveLoggingMode1, 16);
                // float.Parse follows the current culture, so the decimal separator depends on the
                // device's locale.
                var value = float.Parse((deployTemplateToApply.AdaptiveLoggingThreshold1));

                dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.AdaptiveLoggingParameters, PrepareAdaptiveLoggingParameterData(0, parameterCode, mode, value)));

                var parameterCode2 = (Int16)Convert.ToUInt16(deployTemplateToApply.AdaptiveLoggingParameterCode2, 16);
                var mode2 = (Int16)Convert.ToUInt16(deployTemplateToApply.AdaptiveLoggingMode2, 16);
                var value2 = float.Parse((deployTemplateToApply.AdaptiveLoggingThreshold2));

                dataToApply.Add(YSIPUtility.PrepareYSIPCommand(sondeAddress, (int)DeploymentTemplateVariables.AdaptiveLoggingParameters, PrepareAdaptiveLoggingParameterData(1, parameterCode2, mode2, value2)));
            }

            return dataToApply;
        }

        /// <summary>
        /// Packs one adaptive-logging record into 11 bytes: index at 0–1, byte 2 left 0, parameter
        /// code at 3–4, mode at 5–6, threshold float at 7–10. Example: index 1, code 26, mode 2 →
        /// 00 01 00 00 1A 00 02, then the threshold's four bytes.
        /// </summary>
        private byte[] PrepareAdaptiveLoggingParameterData(Int16 index, Int16 param, Int16 mode, float threshold)
        {
            var data = new byte[11];
            Array.Copy(index.ToBytesBigEndian(), 0, data, 0, 2);
            Array.Copy(param.ToBytesBigEndian(), 0, data, 3, 2);
            Array.Copy(mode.ToBytesBigEndian(), 0, data, 5, 2);
            Array.Copy(threshold.ToBytesBigEndian(), 0, data, 7, 4);
            return data;
        }
    }
}
