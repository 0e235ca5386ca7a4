/*
 * Polls every device in the live-data list for a quality-control score per calibration parameter,
 * stores each reply on the matching device, and rolls the scores up. PollForQCScore sends one
 * request per parameter with QCController_qcScoreEvent as the reply callback. That callback
 * records the score in the device's ParameterQcValues, keyed by parameter, then recomputes the
 * device's value and colour. After a fixed two-second wait, CalculateQCScore sets the shared
 * Utility score from whatever replies have been stored by then.
 */
using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Models;
using VelvoLio.Models.Domain.Enums;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
namespace VelvoLio.Controllers.Functionality
{
    public class QCController
    {
        private static QCController instance;
        private event EventHandler qcScoreEvent;
        List<int> qcCodes = new List<int>() { 18, 24, 80, 19, 9, 10, 79, 3, 6, 68, 74, 77, 36, 21, 95, 31, 26, 33, 58, 32, 59, 46, 55, 123, 39 };
        public Dictionary<byte[], int> QCScoreList { get; set; } = new Dictionary<byte[], int>();
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static QCController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new QCController();
                }
                return instance;
            }

        }
        public QCController()
        {
            qcScoreEvent += QCController_qcScoreEvent;
        }

        /// <summary>
        /// Ignores replies with no response or a response that is not a QCModel. Replies whose
        /// address matches no device in the list are dropped.
        /// </summary>
        private void QCController_qcScoreEvent(object sender, EventArgs e)
        {
            GenericDataModel responseModel = (GenericDataModel)e;
            if (responseModel.Response == null)
            {
                return;
            }
            QCModel qcModel = responseModel.Response as QCModel;
            if (qcModel == null)
            {
                return;
            }
            AddressDataParamListModel addModel = LiveDataController.Instance.DeviceTypeCodeList.FirstOrDefault((a) => a.IsSameAddress(qcModel.Address));
            if (addModel != null)
            {
                // The parameter bytes are read as a big-endian short and used as the key, so a
                // repeated reply for the same parameter overwrites the earlier score.
                AddOrUpdateQcValue(addModel.ParameterQcValues, qcModel.Parameter.ToShortFromBigEndian(), qcModel.QCScore);
                addModel.QCValue = GetSmartQcValue(addModel.ParameterQcValues);
                addModel.QCColor = Utility.Instance.GetQCScoreColor(GetSmartQcForDevice(addModel.ParameterQcValues));
            }
        }
        /// <summary>
        /// The worst score present wins: scores {2, 1, 2} give OkQCScore. An empty dictionary, or
        /// one holding only other values, gives None.
        /// </summary>
        private QCValue GetSmartQcForDevice(Dictionary<int, int> qcValues)
        {
            if (qcValues.ContainsValue(0))
                return QCValue.BadQCScore;
            else if (qcValues.ContainsValue(1))
                return QCValue.OkQCScore;
            else if (qcValues.ContainsValue(2))
                return QCValue.GreatQCScore;
            else
                return QCValue.None;
        }

        /// <summary>
        /// Uses the same worst-first order as GetSmartQcForDevice, but falls back to 0 rather than
        /// a separate "none" value.
        /// </summary>
        private int GetSmartQcValue(Dictionary<int, int> qcValues)
        {
            if (qcValues.ContainsValue(0))
                return 0;
            else if (qcValues.ContainsValue(1))
                return 1;
            else if (qcValues.ContainsValue(2))
                return 2;
            else
                return 0;
        }

        /// <summary>
        /// Applies the worst score found on any device. If no device holds a 0, 1 or 2, the result
        /// is -1.
        /// </summary>
        private void CalculateQCScore()
        {
            if (LiveDataController.Instance.DeviceTypeCodeList.Any(a => a.ParameterQcValues.ContainsValue(0)))
            {
                Utility.Instance.QCScore = 0;
            }
            else if (LiveDataController.Instance.DeviceTypeCodeList.Any(a => a.ParameterQcValues.ContainsValue(1)))
            {
                Utility.Instance.QCScore = 1;
            }
            else if (LiveDataController.Instance.DeviceTypeCodeList.Any(a => a.ParameterQcValues.ContainsValue(2)))
            {
                Utility.Instance.QCScore = 2;
            }
            else
                Utility.Instance.QCScore = -1;
        }
        public void PollForQCScore()
        {
            CalibController calibController = new CalibController();
            for (int i = 0; i < LiveDataController.Instance.DeviceTypeCodeList.Count; i++)
            {
                // Devices with no calibration parameters send no request.
                List<byte> parameters = calibController.GetCalibrationParameters(LiveDataController.Instance.DeviceTypeCodeList[i].CompositeModelInfo, null);
                if (parameters != null)
                    foreach (var param in parameters)
                    {
                        CommunicationController.Instance.CreateAndSendRequest<QCModel>(20, new int[] { 0, param }, new List<byte> { }, QCController_qcScoreEvent, LiveDataController.Instance.DeviceTypeCodeList[i].Address);
                    }
            }
            // Gives replies time to arrive before the totals are computed. Replies arriving later
            // update their device but not the overall score until the next poll.
            Thread.Sleep(2000);
            CalculateQCScore();
        }
        private void AddOrUpdateQcValue(Dictionary<int, int> qcValues, int parameter, int value)
        {
            // A null dictionary is skipped, so nothing is recorded for that device.
            if (qcValues == null)
                return;
            if (qcValues.ContainsKey(parameter))
            {
                qcValues.Remove(parameter);
            }
            qcValues[parameter] = value;
        }

    }
}
