/*
 * Converts distances between feet, miles, meters and kilometers. ConvertDistances picks a helper
 * by the source unit, and that helper picks a pairwise converter by the target unit. Each pairwise
 * converter rounds its result to a whole number with MidpointRounding.AwayFromZero. Several
 * converters chain others, so the intermediate value is already rounded before the next step. The
 * factors used are 5280 feet per mile, 3.28084 feet per meter and 1000 meters per kilometer.
 */
using System;
using TelviVo.DataModel.Enum;

namespace TelviVo.Services
{
    public static class DistanceConversionService
    {
        /// <summary>
        /// The first dispatch is on the source unit and the second on the target. For example,
        /// Miles to Meters runs ConvertFromMiles and then MilesToMeters.
        /// </summary>
        public static double ConvertDistances(UnitDistance convertFrom, UnitDistance convertTo, double distance)
        {
            switch (convertFrom)
            {
                case UnitDistance.Feet:
                    return ConvertFromFeet(convertTo, distance);
                case UnitDistance.Miles:
                    return ConvertFromMiles(convertTo, distance);
                case UnitDistance.Meters:
                    return ConvertFromMeters(convertTo, distance);
                case UnitDistance.Kilometers:
                    return ConvertFromKilometers(convertTo, distance);
                default:
                    return 0.0d;
            }
        }

        private static double ConvertFromFeet(UnitDistance newUnitDistance, double distance)
        {
            switch (newUnitDistance)
            {
                case UnitDistance.Miles:
                    return FeetToMiles(distance);
                case UnitDistance.Meters:
                    return FeetToMeters(distance);
                case UnitDistance.Kilometers:
                    return FeetToKilometers(distance);
                default:
                    return 0.0d;
            }
        }

        private static double ConvertFromMiles(UnitDistance newUnitDistance, double distance)
        {
            switch (newUnitDistance)
            {
                case UnitDistance.Feet:
                    return MilesToFeet(distance);
                case UnitDistance.Meters:
                    return MilesToMeters(distance);
                case UnitDistance.Kilometers:
                    return MilesToKilometers(distance);
                default:
                    return 0.0d;
            }
        }

        private static double ConvertFromMeters(UnitDistance newUnitDistance, double distance)
        {
            switch (newUnitDistance)
            {
                case UnitDistance.Feet:
                    return MetersToFeet(distance);
                case UnitDistance.Miles:
                    return MetersToMiles(distance);
                case UnitDistance.Kilometers:
                    return MetersToKilometers(distance);
                default:
                    return 0.0d;
            }
        }

        private static double ConvertFromKilometers(UnitDistance newUnitDistance, double distance)
        {
            switch (newUnitDistance)
            {
                case UnitDistance.Feet:
                    return KilometersToFeet(distance);
                case UnitDistance.Miles:
                    return KilometersToMiles(distance);
                case UnitDistance.Meters:
                    return KilometersToMeters(distance);
                default:
                    return 0.0d;
            }
        }

        /// <summary>
        /// Rounds to whole miles. 7920 ft gives exactly 1.5, which rounds away from zero to 2,
        /// while 2000 ft gives about 0.38 and returns 0.
        /// </summary>
        public static double FeetToMiles(double feet)
        {
            return Math.Round((double)feet / 5280d, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Divides by 3.28084 feet per meter and rounds, so 1000 ft, about 304.8 m, is returned as
        /// 305.
        /// </summary>
        public static double FeetToMeters(double feet)
        {
            return Math.Round((double)feet / 3.28084, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Works from the already rounded meters. 5000 ft becomes 1524 m, which is 1.524 km and is
        /// returned as 2.
        /// </summary>
        public static double FeetToKilometers(double feet)
        {
            return Math.Round(FeetToMeters(feet) / 1000.0, MidpointRounding.AwayFromZero);
        }

        public static double MilesToFeet(double miles)
        {
            return Math.Round((double)miles * 5280d, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Chains MilesToFeet and FeetToMeters, and each step rounds. 1 mile is 5280 ft, then about
        /// 1609.34 m, which is returned as 1609.
        /// </summary>
        public static double MilesToMeters(double miles)
        {
            return Math.Round((FeetToMeters(MilesToFeet(miles))), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Builds on the rounded meters, so 1 mile gives 1609 m, which is 1.609 km and is returned
        /// as 2.
        /// </summary>
        public static double MilesToKilometers(double miles)
        {
            return Math.Round(MilesToMeters(miles) / 1000.0, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 100 m times 3.28084 is 328.084 ft, which is returned as 328.
        /// </summary>
        public static double MetersToFeet(double meters)
        {
            return Math.Round((double)meters * 3.28084, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Goes through rounded feet. 1609 m is 5278.87 ft, rounded to 5279, and dividing by 5280
        /// gives about 0.9998, which rounds to 1.
        /// </summary>
        public static double MetersToMiles(double meters)
        {
            return Math.Round(MetersToFeet(meters) / 5280d, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 2500 m gives exactly 2.5, which AwayFromZero turns into 3; banker's rounding would give
        /// 2.
        /// </summary>
        public static double MetersToKilometers(double meters)
        {
            return Math.Round(meters / (double)1000, MidpointRounding.AwayFromZero);
        }

        public static double KilometersToFeet(double kilometers)
        {
            // Converts to meters first and then to feet. 2 km is 2000 m, which is 6561.68 ft and
            // is returned as 6562.
            return Math.Round((MetersToFeet(KilometersToMeters(kilometers))), MidpointRounding.AwayFromZero);
        }

        public static double KilometersToMiles(double kilometers)
        {
            // Goes through meters and rounded feet before dividing by 5280. 3 km is 3000 m, which
            // is 9842.52 ft rounded to 9843, then about 1.864 mi, returned as 2.
            return Math.Round(MetersToMiles(KilometersToMeters(kilometers)), MidpointRounding.AwayFromZero);
        }

        public static double KilometersToMeters(double kilometers)
        {
            return Math.Round((double)kilometers * 1000, MidpointRounding.AwayFromZero);
        }
    }
}
