/*
 * Holds one sort criterion for a search: the module attribute to sort on, its field type, the
 * direction and a position. All four fields are readonly, so they are set only in the constructor
 * and cannot change afterwards.
 */
using TelviVo.DataModel.Enum;

namespace TelviVo.DataModel.TransferObjects
{
    public class SearchSortAttributeDTO
    {
        #region Public Fields

        /// <summary>
        /// The module attribute identifier
        /// </summary>
        public readonly int ModuleAttributeId;

        /// <summary>
        /// The sort descending
        /// </summary>
        public readonly bool SortDescending;

        /// <summary>
        /// The position
        /// </summary>
        public readonly int Position;

        public readonly FieldType SortFieldType;

        #endregion

        #region Constructors

        /// <summary>
        /// Only the field type is required. Any omitted argument defaults to attribute 0, ascending
        /// order (SortDescending false) and position 0.
        /// </summary>
        public SearchSortAttributeDTO(FieldType sortFieldType,  int moduleAttributeId = 0, 
            bool sortDescending = false, int position=0)
        {
            ModuleAttributeId = moduleAttributeId;
            SortDescending = sortDescending;
            Position = position;
            SortFieldType = sortFieldType;
        }

        #endregion
    }
}
