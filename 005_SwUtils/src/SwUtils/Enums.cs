/*
 * Declares three option sets for machine directions: the source of a direction, the output kind,
 * and an output filter.
 */
namespace SwUtils
{
    public enum MachineDirections_DirectionSources
    {
        X,
        Y,
        Z,
        Face,
        Manual
    }

    public enum MachineDirections_OutputTypes
    {
        Faces,
        Points,
    }

    public enum MachineDirections_OutputFilters
    {
        Trapped,
        Free
    }
}
