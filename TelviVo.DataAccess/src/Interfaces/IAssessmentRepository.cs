/*
 * Adds loading of user assessments and a latest-published-id lookup per master assessment to the
 * generic Assessment repository.
 */
using System.Threading.Tasks;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IAssessmentRepository : IRepository<Assessment>
    {
        void LoadUserAssessments();
        Task<int> GetMostRecentPublishedAssessmentId(int masterAssessmentId);
    }
}
