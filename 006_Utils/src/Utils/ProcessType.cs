/*
 * Manufacturing process kinds numbered from one; the default value zero names none.
 */
namespace Utils
{
    public enum ProcessType
    {
        SheetMetal = 1,
        Machining = 2,
        Print3D = 3,
    }
}
