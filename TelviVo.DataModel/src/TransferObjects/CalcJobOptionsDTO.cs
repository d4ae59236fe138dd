/*
 * Bundles what a calculation job needs: the requesting user, a job Guid, the module content it
 * targets and, when one attribute is in scope, that attribute's id and content, together with a
 * GraphQL analysis and node tree.
 */
using TelviVo.DataModel.Interfaces.AsyncEngine;
using System;
using TelviVo.DataModel.Interfaces.GQL;

namespace TelviVo.DataModel.TransferObjects
{
	public class CalcJobOptionsDTO : IJobOptions
	{
		public int UserId { get; set; }
		public Guid JobGuid { get; set; }
		public int ModuleContentId { get; set; }
		/// <summary>
		/// Null when the job covers the whole module content rather than one attribute.
		/// </summary>
		public int? ModuleAttributeId { get; set; }
		//this is the primary data entry map
		public ModuleContentHydratedDTO ModuleContent { get; set; }
		public ModuleAttributeContentDTO ModuleAttributeContent { get; set; }

        public IGqlAnalysis Analysis { get; set; }

        public IGqlNode Tree { get; set; }
    }
}
