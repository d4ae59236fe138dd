/*
 * SI7 work order contract with several parts. They are an email-based login that returns a string,
 * four levels of basic lookups where each level takes the ids chosen at the levels above it, and
 * equipment group, style and problem code lookups. It also has a visibility check and a call that
 * sends a work order.
 */
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviVo.DataAccess.Interfaces
{
    public interface ISI7WorkOrderRepository
    {
        bool SI7Visibility();

        Task<List<SI7_L1Basic>> SI7_GetL1Basics(string token, string email);

        Task<List<SI7_L2Basic>> SI7_GetL2Basics(string token, string email, int l1Basic);

        Task<List<SI7_L3Basic>> SI7_GetL3Basics(string token, string email, int l1Basic, int l2Basic);

        Task<List<SI7_L4Basic>> SI7_GetL4Basics(string token, string email, int l1Basic, int l2Basic, int l3Basic);

        Task<List<SI7_EquipmentGroup>> GetEquipmentGroups(string token);

        Task<List<SI7_EquipmentStyle>> GetEquipmentStyles(string token, int equipGroupNumber);

        /// <summary>
        /// Problem codes are keyed by an equipment style number, and styles by an equipment group
        /// number.
        /// </summary>
        Task<List<SI7_ProblemCode>> GetProblemCodes(string token, int equipStyleNumber);

        /// <summary>
        /// Sending is synchronous, unlike the lookups, and takes the fourth level and the problem
        /// code as strings while levels one to three are ints.
        /// </summary>
        GalralinResponseDTO SendSI7Workorder(string token, string email
            , int l1Basic, int l2Basic, int l3Basic, string l4Basic, string problemCode, string problemDetails, SI7WorkOrderDTO sI7WorkOrderDTO);

        Task<string> SI7_Login(string email);
    }
}
