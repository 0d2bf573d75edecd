/*
 * Computes the haversine distance, using the Earth radius of the requested unit; any value other
 * than Kilometers uses miles.
 */
using System;

namespace GalteNix.Mobile.Helpers.DistanceCalculation
{
    public enum GeoCodeCalcMeasurement
    {
        Miles,
        Kilometers
    }

    /// <summary>
    /// Great-circle distance between two points by the haversine formula.
    /// </summary>
    public static class GeoCodeCalc
    {
        public const double EarthRadiusInMiles = 3956.0;
        public const double EarthRadiusInKilometers = 6367.0;

        public static double CalcDistance(double lat1, double lng1, double lat2, double lng2, GeoCodeCalcMeasurement measurement)
        {
            var radius = measurement == GeoCodeCalcMeasurement.Kilometers ? EarthRadiusInKilometers : EarthRadiusInMiles;
            var dLat = ToRadian(lat2 - lat1);
            var dLng = ToRadian(lng2 - lng1);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(ToRadian(lat1)) * Math.Cos(ToRadian(lat2)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            // Rounding can push sqrt(a) just above 1, where Asin returns NaN, so it is clamped.
            // One degree of latitude apart gives a≈7.6e-5, 2·asin(√a)≈0.01745 rad, and
            // 0.01745×3956≈69 miles.
            return radius * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        private static double ToRadian(double degrees) => degrees * Math.PI / 180;
    }
}
