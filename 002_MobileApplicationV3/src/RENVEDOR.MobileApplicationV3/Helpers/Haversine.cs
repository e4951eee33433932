/*
 * Great-circle distance between two latitude/longitude points by the haversine formula, in miles
 * or kilometres.
 */
using System;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public enum DistanceType
    {
        Miles,
        Kilometers
    }

    public enum DistanceFromLocationType
    {
        Current,
        Reference
    }

    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public Position() { }

        /// <summary>
        /// Altitude is accepted but not stored.
        /// </summary>
        public Position(double latitude, double longitude, double altitude = 0)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    public class Haversine
    {
        public double Distance(Position position1, Position position2, DistanceType distanceType)
        {
            // Earth radius: 3960 for miles, 6371 for kilometres.
            double radius = distanceType == DistanceType.Miles ? 3960 : 6371;

            double latitude = ToRadian(position2.Latitude - position1.Latitude);
            double longitude = ToRadian(position2.Longitude - position1.Longitude);
            // For (0,0) to (0,1) in kilometres: the longitude difference is 0.017453 rad and
            // expressionA is about 7.615e-5.
            double expressionA = (Math.Sin(latitude / 2) * Math.Sin(latitude / 2)) + Math.Cos(ToRadian(position1.Latitude)) * Math.Cos(ToRadian(position2.Latitude)) * (Math.Sin(longitude / 2) * Math.Sin(longitude / 2));
            // Min clamps rounding above 1 so Asin never returns NaN; the example gives 0.017453,
            // times 6371 is about 111.19 km.
            double expressionC = 2 * Math.Asin(Math.Min(1, Math.Sqrt(expressionA)));

            return radius * expressionC;
        }

        private double ToRadian(double value)
        {
            // Degrees to radians; 180 gives π.
            return (Math.PI / 180) * value;
        }
    }
}
