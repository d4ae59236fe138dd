/*
 * Contract for a GQL node: its expression source text and its GqlType kind.
 */
using System;
using TelviVo.DataModel.Enum;

namespace TelviVo.DataModel.Interfaces.GQL
{
    public interface IGqlNode
    {
        string ExpressionString { get; set; }
        GqlType Type { get; set; }
    }
}
