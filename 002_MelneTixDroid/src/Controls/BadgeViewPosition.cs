/*
 * Five badge placements numbered from one, so the default value zero names none.
 */
namespace MelneTix.Droid.Controls
{
    public enum BadgeViewPosition
    {
        TopLeft = 1,
        TopRight = 2,	
        BottomLeft = 3,
        BottomRight = 4,
        Center = 5
    }
}
