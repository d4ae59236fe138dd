namespace TelviVo.DataModel.MobileEntities
{
    /// <summary>
    /// A work order as the work order page fills it in and sends it.
    /// </summary>
    public class WorkOrderDTO
    {
        public string CustomerNumber { get; set; }
        public string Floor { get; set; }
        public string Area { get; set; }
        public string POC { get; set; }
        public string AltPOC { get; set; }
        public string Task { get; set; }
        public string Text { get; set; }
    }
}
