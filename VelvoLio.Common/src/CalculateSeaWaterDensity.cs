using System;

namespace VelvoLio.Common
{
    /// <summary>
    /// Seawater density from the UNESCO 1980 equation of state (EOS-80), minus 1000 kg/m³.
    /// Salinity in psu, temperature in °C, pressure in bar above the surface.
    /// </summary>
    public class CalculateSeaWaterDensity
    {
        private static CalculateSeaWaterDensity instance;

        public static CalculateSeaWaterDensity Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CalculateSeaWaterDensity();
                }
                return instance;
            }
        }

        /// <summary>
        /// Sigma: density at the given pressure, minus 1000.
        /// </summary>
        public double CalculateSeawaterSigma(double salinity, double temperature, double pressure)
        {
            double t = temperature;
            double s = salinity;
            double s15 = s * Math.Sqrt(s);
            double pureWater = 19652.21 + t * (148.4206 + t * (-2.327105 + t * (1.360477e-2 - t * 5.155288e-5)));
            double k0 = pureWater + s * (54.6746 + t * (-0.603459 + t * (1.09987e-2 - t * 6.1670e-5)))
                + s15 * (7.944e-2 + t * (1.6483e-2 - t * 5.3009e-4));
            double a = 3.239908 + t * (1.43713e-3 + t * (1.16092e-4 - t * 5.77905e-7))
                + s * (2.2838e-3 + t * (-1.0981e-5 - t * 1.6078e-6)) + s15 * 1.91075e-4;
            double b = 8.50935e-5 + t * (-6.12293e-6 + t * 5.2787e-8)
                + s * (-9.9348e-7 + t * (2.0816e-8 + t * 9.1697e-10));
            double bulkModulus = k0 + pressure * (a + pressure * b);
            return Density(s, t) / (1 - pressure / bulkModulus) - 1000;
        }

        /// <summary>
        /// Sigma-t: density at the surface, minus 1000.
        /// </summary>
        public double CalculateSeawaterSigmaT(double salinity, double temperature)
        {
            return Density(salinity, temperature) - 1000;
        }

        private double Density(double s, double t)
        {
            double pureWater = 999.842594 + t * (6.793952e-2 + t * (-9.095290e-3 + t * (1.001685e-4 + t * (-1.120083e-6 + t * 6.536332e-9))));
            double a = 8.24493e-1 + t * (-4.0899e-3 + t * (7.6438e-5 + t * (-8.2467e-7 + t * 5.3875e-9)));
            double b = -5.72466e-3 + t * (1.0227e-4 - t * 1.6546e-6);
            return pureWater + s * a + s * Math.Sqrt(s) * b + 4.8314e-4 * s * s;
        }
    }
}
