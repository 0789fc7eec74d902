/*
 * Eight directions and orientations, Up to Portrait, valued 0 to 7.
 */
namespace RenleZa
{
    public enum DirectionType
    {
        Up,
        Down,
        Left,
        Right,
        Horizontal,
        Vertical,
        Landscape,
        Portrait
    }
}
