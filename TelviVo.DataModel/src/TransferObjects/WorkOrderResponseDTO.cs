namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A wrapper whose value property holds the answer to a work order request.
    /// </summary>
    public class WorkOrderResponseDTO
    {
        public string value { get; set; }
    }
}
