/*
 * Three theme names, valued 0 to 2 in declared order.
 */
namespace TeamsImages
{
    public enum Theme
    {
        Office2010,
        Office2013,
        Windows8
    }
}
