/*
 * Enumerates the wrap modes ONCE, LOOP and PINGPONG, valued 0 to 2.
 */
namespace Xft
{
    public enum WRAP_TYPE
    {
        ONCE,
        LOOP,
        PINGPONG
    }
}
