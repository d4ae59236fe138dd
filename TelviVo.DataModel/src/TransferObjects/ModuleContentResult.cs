/*
 * Wraps a list of ModuleContent entities under a lowercase value property that starts empty rather
 * than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
	public class ModuleContentResult
	{
		public ModuleContentResult()
		{
			value = new List<ModuleContent>();
		}

		public List<ModuleContent> value { get; set; }
	}
}
