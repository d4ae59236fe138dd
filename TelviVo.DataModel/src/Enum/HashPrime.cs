/*
 * Holds the multiplier 9967 that the entity GetHashCode overrides apply at each field step.
 */
namespace TelviVo.DataModel.Enum {
    public class HashPrime {
        public enum HashMultiplier : int {
            Multiplier = 9967
        }
    }
}
