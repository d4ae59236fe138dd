/*
 * Composite dictionary key made of a module content id and a survey id, compared by value.
 */
using System;

namespace TelviVo.DataModel.MobileEntities {
    public class StoreKey {
        public Int32 ModuleContentId { get; set; }
        public Int32 SurveyId { get; set; }

        #region OverRides

        public override bool Equals(object obj) {
            // Requires an exact type match, so an instance of a subclass never equals a StoreKey.
            if(obj == null || obj.GetType() != GetType()) {
                return false;
            }
            var key = (StoreKey)obj;
            return key.ModuleContentId == ModuleContentId && key.SurveyId == SurveyId;
        }

        /// <summary>
        /// Hash built from both ids, consistent with Equals.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                // ModuleContentId 2 and SurveyId 5 give 794 ^ 5 = 799. Changing either id while
                // the key sits in a dictionary leaves it in its old bucket.
                return (ModuleContentId * 397) ^ SurveyId;
            }
        }

        #endregion
    }
}
