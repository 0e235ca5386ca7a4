using System.Collections.Generic;
using System.Linq;
using VelvoLio.Models.Domain.Enums;

namespace VelvoLio.CalibrationEngine.Utility
{
    public static class QCScoreUtility
    {
        /// <summary>
        /// The device's score is its worst parameter score, folded pairwise as
        /// Utility.GetConsolidateQC does; Unknown when there is none.
        /// </summary>
        public static QCValue GetDeviceQCScore(IEnumerable<QCValue> qcScores)
        {
            return qcScores.Any() ? qcScores.Aggregate(VelvoLio.Common.Utility.Instance.GetConsolidateQC) : QCValue.Unknown;
        }
    }
}
