/*
 * Carries the id of one document linked to module content.
 */
namespace TelviVo.DataModel.TransferObjects
{
	public class DocumentsForModuleContentDTO
	{
		public int DocumentId { get; set; }
	}
}
