/*
 * Direction values, with zero as the empty default, then Left and Top.
 */
namespace LanleVio.common
{
    public enum ControlDirection
    {
        emtpy = 0,

        Left = 1,

        Top = 2,
    }
}
