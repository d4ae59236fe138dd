/*
 * Plain record of one data change: transaction kind, table, column, optional row id, old and new
 * text values, and creator and time. It defines no behaviour or equality.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    
    public partial class Audit
    {
        public int AuditId { get; set; }
        public string TransactionType { get; set; }
        public string TableAltered { get; set; }
        public string ColumnName { get; set; }
        public Nullable<int> RowId { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public int CreatedByUserId { get; set; }
    }
}
