/*
 * Extends ModuleContentDTO with a set of attribute contents that the parameterless constructor
 * always starts empty.
 */
using TelviVo.DataModel.Entities;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects {
    public class RelatedModuleContentFullDTO : ModuleContentDTO {
        #region Public Properties
        public virtual ICollection<ModuleAttributeContentDTO> AttributeContents { get; set; }
        #endregion

        #region Constructors
        public RelatedModuleContentFullDTO() {
            // A HashSet, so the same instance added twice appears once and order isn't guaranteed.
            this.AttributeContents = new HashSet<ModuleAttributeContentDTO>();
        }
        #endregion
    }
}
