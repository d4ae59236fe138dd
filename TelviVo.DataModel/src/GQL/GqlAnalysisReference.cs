/*
 * One named reference in a GQL analysis, pointing at a Module and/or a ModuleModule. It keeps its
 * attributes in a list, a by-name map and an id-to-name map.
 */
using System.Collections.Generic;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.GQL
{
    public class GqlAnalysisReference
    {
        public string Name;
        public Module Module;
        public ModuleModule ModuleModule;

        public readonly List<ModuleAttribute> Attributes;
        public readonly Dictionary<string, ModuleAttribute> AttributeMap;
        public readonly Dictionary<int, string> AttributeNameMap;

        public GqlAnalysisReference()
        {
            Attributes = new List<ModuleAttribute>();
            AttributeMap = new Dictionary<string, ModuleAttribute>();
            AttributeNameMap = new Dictionary<int, string>();
        }

        /// <summary>
        /// The three collections stay in step only for new names and ids. A repeated Name or
        /// ModuleAttributeId makes Dictionary.Add throw after the list add has already run.
        /// </summary>
        public void AddAttribute(ModuleAttribute moduleAttribute)
        {
            Attributes.Add(moduleAttribute);
            AttributeMap.Add(moduleAttribute.Name, moduleAttribute);
            AttributeNameMap.Add(moduleAttribute.ModuleAttributeId, moduleAttribute.Name);
        }
    }
}
