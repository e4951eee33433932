/*
 * Computes great-circle distance between two latitude/longitude points using the haversine
 * formula. Position is a mutable pair of degree values. Distance converts the degree differences
 * to radians, builds the haversine term, and scales the central angle by an earth radius chosen
 * from the requested unit.
 */
using System;

namespace Renvedor.Mobile.Helpers
{
    public class Position
    {
        public double Latitude;
        public double Longitude;


        public Position() { }
        public Position(double dLatitude, double dLongitude)
        {
            Latitude = dLatitude;
            Longitude = dLongitude;
        }


    }

    public class Haversine
    {
        public double Distance(Position pPosition1, Position pPosition2, DistanceType dtDistanceType)
        {
            double dRadius;

            // 3960 is the earth's radius in miles. Any other DistanceType value uses 6371, the
            // radius in kilometres.
            if (dtDistanceType == DistanceType.Miles)
            {
                dRadius = 3960;
            }
            else
            {
                dRadius = 6371;
            }

            double dLatitude = ToRadian(pPosition2.Latitude - pPosition1.Latitude);
            double dLongitude = ToRadian(pPosition2.Longitude - pPosition1.Longitude);
            double dExpressionA = (Math.Sin(dLatitude / 2) * Math.Sin(dLatitude / 2)) + (Math.Cos(ToRadian(pPosition1.Latitude))) * (Math.Cos(ToRadian(pPosition2.Latitude))) * (Math.Sin(dLongitude / 2) * Math.Sin(dLongitude / 2));
            // Math.Min clamps the square root to 1, because rounding can push it slightly above 1,
            // which would make Asin return NaN.
            double dExpressionC = 2 * Math.Asin(Math.Min(1, Math.Sqrt(dExpressionA)));

            return dRadius * dExpressionC;
        }

        private double ToRadian(double dValue)
        {
            return (Math.PI / 180) * dValue;
        }
    }
}
