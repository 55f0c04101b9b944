/*
 * Five anchor positions, numbered from one: left, top, right, bottom and center.
 */
namespace Assets.common
{
    public enum ANCHOR
    {
        LEFT = 1,
        TOP = 2,
        RIGHT = 3,
        BOTTOM = 4,
        CENTER = 5
    }
}
