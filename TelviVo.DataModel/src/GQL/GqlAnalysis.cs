/*
 * Collects module references, module-module references and module attributes gathered during a GQL
 * analysis. Each is kept both in an ordered list and in a by-name dictionary. AddReference
 * registers a reference under its module name, its module-module name and its own name.
 * AddAttribute and AddVisitedAttribute skip entries already present. The two visited lists are
 * created on first read, so callers never see null.
 */
using System.Collections.Generic;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.Interfaces.GQL;

namespace TelviVo.DataModel.GQL
{
    public class GqlAnalysis : IGqlAnalysis
    {
        public readonly List<GqlAnalysisReference> References;
        public readonly List<ModuleAttribute> Attributes;

        public readonly Dictionary<string, GqlAnalysisReference> ReferenceMap;
        public readonly Dictionary<string, ModuleAttribute> AttributeMap;

        private List<ModuleAttribute> _visitedAttributes = null;
        private List<ModuleModule> _visitedModuleModules = null;

        /// <summary>
        /// Created on first read and then reused, so callers can add to it without a null check.
        /// </summary>
        public List<ModuleAttribute> VisitedAttributes
        {
            get
            {
                if (_visitedAttributes == null)
                {
                    return _visitedAttributes = new List<ModuleAttribute>();
                }
                return _visitedAttributes;
            }
        }

        /// <summary>
        /// Created lazily in the same way, and every read returns the same list.
        /// </summary>
        public List<ModuleModule> VisitedModuleModules
        {
            get
            {
                if (_visitedModuleModules == null)
                {
                    return _visitedModuleModules = new List<ModuleModule>();
                }
                return _visitedModuleModules;
            }
        }

        public GqlAnalysis()
        {
            References = new List<GqlAnalysisReference>();
            Attributes = new List<ModuleAttribute>();
            ReferenceMap = new Dictionary<string, GqlAnalysisReference>();
            AttributeMap = new Dictionary<string, ModuleAttribute>();
        }

        /// <summary>
        /// Dictionary.Add throws when the key is already present. So a second reference with the
        /// same Module or ModuleModule name, or a ModuleModule named like its own Module, throws
        /// after the reference has already been appended to References.
        /// </summary>
        public void AddReference(GqlAnalysisReference reference)
        {
            string name = "";
            string nameModuleModule = "";
            
            References.Add(reference);
            if (reference.Module != null)
            {
                name = reference.Module.Name;
                ReferenceMap.Add(name, reference);
            }

            if (reference.ModuleModule != null)
            {
                nameModuleModule = reference.ModuleModule.Name;
                ReferenceMap.Add(nameModuleModule, reference);
            }

            // The reference's own name is added only when it differs from the module-module name
            // and is not yet a key. With Module "Site", no ModuleModule and Name "Site", the map
            // ends with the single key "Site".
            if (reference.Name != nameModuleModule && !ReferenceMap.ContainsKey(reference.Name))
            {
                ReferenceMap.Add(reference.Name, reference);
            }
        }

        public void AddAttribute(ModuleAttribute attr)
        {
            // The first attribute seen under a name keeps the map entry. A later attribute with
            // the same name still reaches the list if Contains does not match it.
            if(!AttributeMap.ContainsKey(attr.Name))
            {
                AttributeMap.Add(attr.Name, attr);
            }
            
            if(!Attributes.Contains(attr))
            {
                Attributes.Add(attr);
            }
        }

        public void AddVisitedAttribute(ModuleAttribute attr)
        {
            // Contains relies on ModuleAttribute's Equals, so an attribute is listed once no
            // matter how often it is visited.
            if(!VisitedAttributes.Contains(attr))
            {
                VisitedAttributes.Add(attr);    
            }
            
        }
    }
}
