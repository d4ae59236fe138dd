/*
 * Carries a bookmark id paired with the module content id it marks.
 */
namespace TelviVo.DataModel.TransferObjects
{
	public class BookmarkDTO
	{
		public int BookmarkId { get; set; }
		public int ModuleContentId { get; set; }
	}
}
