using System;
using System.Collections.Generic;

namespace VelvoLio.Common
{
    /// <summary>
    /// Converts readings from the parameter's default unit (Utility.ParameterDefaultUnits) to a
    /// selected unit, and gives the number of decimals to show.
    /// </summary>
    public class UnitConversionUtility
    {
        private const float MmHgPerAtm = 760f;
        private const float BarPerPsi = 0.0689476f;
        private const float PsiPerAtm = 14.6959f;

        private static UnitConversionUtility instance;

        /// <summary>
        /// Decimals of parameters whose unit never changes their scale; the others keep four
        /// significant digits.
        /// </summary>
        private readonly Dictionary<int, short> parameterDecimals = new Dictionary<int, short>()
        {
            {3, 2}, {4, 1}, {6, 1}, {9, 1}, {10, 2}, {14, 2}, {19, 2}, {21, 2}, {22, 2}, {65, 1}, {79, 1}
        };

        public static UnitConversionUtility Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UnitConversionUtility();
                }
                return instance;
            }
        }

        /// <summary>
        /// The value is in the parameter's default unit: °C, mmHg, μs/cm, ohms-cm, mg/L, psia or m.
        /// Units that differ only in name (psu and ppt, FNU and NTU, QSU and ppb) keep the value.
        /// </summary>
        public float GetUnitConversionValue(int parameterCode, float value, string selectedUnit)
        {
            switch (selectedUnit)
            {
                case UnitConstants.temperatureFarenhite:
                    return value * 9f / 5f + 32f;
                case UnitConstants.temperatureKelvin:
                    return value + 273.15f;
                case UnitConstants.barometerMBar:
                    return value * 1013.25f / MmHgPerAtm;
                case UnitConstants.batometerInHg:
                    return value / 25.4f;
                case UnitConstants.barometerPSI:
                    return value * PsiPerAtm / MmHgPerAtm;
                case UnitConstants.barometerKPA:
                    return value * 101.325f / MmHgPerAtm;
                case UnitConstants.barometerATM:
                    return value / MmHgPerAtm;
                case UnitConstants.conductivityMSCM:
                case UnitConstants.resistivityKOhm:
                case UnitConstants.tdsGm:
                    return value / 1000f;
                case UnitConstants.resistivityMOhm:
                case UnitConstants.tdsKg:
                    return value / 1000000f;
                case UnitConstants.pressureDep:
                    return ConvertPressurePSIToBAR(value);
                case UnitConstants.pressureBarg:
                    return ConvertPressurePSIToBAR(value - PsiPerAtm);
                case UnitConstants.pressureFeet:
                    return value * 3.28084f;
                default:
                    return value;
            }
        }

        public short GetNumberOfDecimalsPointForSensorParameter(int parameterCode, float value, string unit)
        {
            short decimals;
            if (parameterDecimals.TryGetValue(parameterCode, out decimals))
            {
                return decimals;
            }
            float magnitude = Math.Abs(value);
            return (short)(magnitude >= 1000 ? 0 : magnitude >= 100 ? 1 : magnitude >= 10 ? 2 : 3);
        }

        /// <summary>
        /// Resistivity from a conductivity in μs/cm, in the given resistivity unit; infinite for
        /// a conductivity of 0.
        /// </summary>
        public float ConvertResistivity(float conductivity, string unit)
        {
            return GetUnitConversionValue(0, 1000000f / conductivity, unit);
        }

        public float ConvertPressurePSIToBAR(float pressure)
        {
            return pressure * BarPerPsi;
        }

        /// <summary>
        /// DO % saturation referred to the local barometric pressure (mmHg) instead of 760 mmHg.
        /// </summary>
        public float GetDOLocalB(float doSaturation, float barometricPressure)
        {
            return doSaturation * MmHgPerAtm / barometricPressure;
        }
    }
}
