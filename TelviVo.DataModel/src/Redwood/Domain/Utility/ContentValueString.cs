/*
 * Holds a list of strings together with a System.Type for them.
 */
using System;
using System.Collections.Generic;

namespace Redwood.Domain.Utility
{
    public class ContentValueString
    {
        public IList<string> ValueStrings {get; set;}
        public Type ValueType { get; set; }
    }
}
