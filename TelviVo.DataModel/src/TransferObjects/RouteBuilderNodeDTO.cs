/*
 * Builds a route tree from two types that nest inside each other in turn, so the tree can go to
 * any depth. Each constructor starts its child list empty, so a leaf has an empty list, not null.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects {
    public class RouteBuilderNodeDTO {
        public RouteBuilderNodeDTO() {
            this.RouteBuilderNodeChildren = new List<RouteBuilderNodeAltDTO>();
        }

        public string Name { get; set; }
        public string Route { get; set; }
        public List<RouteBuilderNodeAltDTO> RouteBuilderNodeChildren { get; set; }
    }

    public class RouteBuilderNodeAltDTO {
        public RouteBuilderNodeAltDTO() {
            this.RouteBuilderNodeChildren = new List<RouteBuilderNodeDTO>();
        }

        public string Name { get; set; }
        public string Route { get; set; }
        public List<RouteBuilderNodeDTO> RouteBuilderNodeChildren { get; set; }
    }
}
