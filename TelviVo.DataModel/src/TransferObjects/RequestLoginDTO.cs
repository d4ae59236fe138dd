/*
 * Collects a login request as seven free-text strings; nothing here requires, trims or validates
 * any of them.
 */
namespace TelviVo.DataModel.TransferObjects {
    public class RequestLoginDTO {
        public string RequestorName { get; set; }
        public string ManagerName { get; set; }
        public string Group { get; set; }
        public string Company { get; set; }
        public string BusinessReason { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
