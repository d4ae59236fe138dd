/*
 * Declares a Document repository with no members of its own, so all behaviour comes from the
 * generic Repository base.
 */
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.Entities;
using PCLStorage;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace TelviVo.DataAccess.Repository
{
    public class DocumentRepository : Repository<Document>, IDocumentRepository
    {
    }
}
