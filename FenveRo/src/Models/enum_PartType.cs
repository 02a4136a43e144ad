/*
 * Defines the kinds of project part as an enum with explicit values running from 0 to 12.
 */
namespace FenveRo.Models
{
    /// <summary>
    /// The kinds of project parts.
    /// </summary>
    public enum enum_PartType
    {
        /// <summary>
        /// Each member has an explicit value, so its number stays fixed even if members are
        /// reordered.
        /// </summary>
        CUT = 0,
        BEND = 1,
        WELD = 2,
        FITTING = 3,
        FLANGE = 4,
        FLANGEBLIND = 5,
        ELBOW = 6,
        TEE = 7,
        UNION = 8,
        VALVE = 9,
        REDUCER = 10,
        PLATE = 11,
        POLYGON = 12,
    }
}
