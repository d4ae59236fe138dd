/*
 * Pairs a list of sidebars with a list of user groups. Both lists stay null until assigned.
 */
using TelviVo.DataModel.Entities;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class PermedSidebarDTO
    {
        public List<SidebarDTO> Sidebars { get; set; }

        public List<UserGroupDTO> UserGroups { get; set; }
    }
}
