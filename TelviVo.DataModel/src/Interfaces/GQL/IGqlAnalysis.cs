/*
 * Collects what analysing a GQL expression finds: references and attributes can be added, and
 * visited attributes and module-module links are read back as lists.
 */
using System.Collections.Generic;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.GQL;

namespace TelviVo.DataModel.Interfaces.GQL
{
    public interface IGqlAnalysis
    {
        void AddReference(GqlAnalysisReference reference);
        void AddAttribute(ModuleAttribute attr);
        void AddVisitedAttribute(ModuleAttribute attr);
        List<ModuleAttribute> VisitedAttributes { get; }
        List<ModuleModule> VisitedModuleModules { get; }
    }
}
