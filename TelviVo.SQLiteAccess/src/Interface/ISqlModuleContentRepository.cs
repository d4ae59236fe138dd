/*
 * Module content contract. Reads return either a ModuleContent row for a single id or lists of
 * hydrated DTOs. Writes take hydrated DTOs or related-content DTOs. Deletes work by module ids, by
 * one content id, or against a list of content ids.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlModuleContentRepository : ISQLiteDatabaseBase
    {
        void DeleteModuleContentByModuleIds(List<int> moduleIds);

        List<ModuleContentHydratedDTO> GetModuleContentForUser();

        ModuleContent GetByModuleContentId(int moduleContentId);

        bool ModuleContentIsCached(int moduleContentId);

        List<ModuleContentHydratedDTO> GetByModuleContentIds(List<int> moduleContentIds);

        void SaveRelationShips(List<ModuleModuleRelatedModuleContentDTO> relatedModuleContentIds);

        List<ModuleContentHydratedDTO> GetRelatedModuleContentForModuleContentId(int moduleContentId, int moduleModuleId);

        /// <summary>
        /// isCached defaults to false, so callers may omit it.
        /// </summary>
        void AddModuleContents(List<ModuleContentHydratedDTO> moduleContents, bool isCached = false);

        void DeleteModuleContentsNotInList(List<int> moduleContentIds);

        void LoadSearchAttributes(List<ModuleContentHydratedDTO> moduleContents);

        void DeleteModuleContent(int moduleContentId);
    }
}
