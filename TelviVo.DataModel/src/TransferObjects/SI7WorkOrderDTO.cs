/*
 * Carries the fields of one work order as plain strings, including numeric-looking ones such as
 * customer numbers. No parsing or validation happens here, so format checks fall to whoever fills
 * or reads it.
 */
namespace TelviVo.DataModel.TransferObjects {
    public class SI7WorkOrderDTO {

        public string CustomerNumber { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string Area { get; set; }
        public string Space { get; set; }
        public string EquipmentGroup { get; set; }
        public string EquipmentStyle { get; set; }
        public string ProblemCode { get; set; }
        public string Text { get; set; }
        public string CustomerSiteNumber { get; set; }
        public string RestCustomerNumber { get; set; }
        public string CurrencyCode { get; set; }
    }
}
