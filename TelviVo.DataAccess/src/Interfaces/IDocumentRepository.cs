using TelviVo.DataModel.Entities;

namespace TelviVo.DataAccess.Interfaces
{
    /// <summary>
    /// Documents through the generic repository members only.
    /// </summary>
    public interface IDocumentRepository : IRepository<Document>
    {
    }
}
