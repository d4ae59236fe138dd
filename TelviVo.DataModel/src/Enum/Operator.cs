/*
 * Comparison operators for conditions, 1 to 12, covering equality, set membership, ordering, text
 * matching and null-or-empty checks.
 */
namespace TelviVo.DataModel.Enum
{
    public enum Operator
    {
        Equals = 1,
        NotEquals = 2,
        Any = 3,
        NotAny = 4,
        GreaterThan = 5,
        LessThan = 6,
        GreaterThanEqual = 7,
        LessThanEqual = 8,
        Contains = 9,
        NotLike = 10,
        Like = 11,
        IsNullOrEmpty = 12
    }
}
