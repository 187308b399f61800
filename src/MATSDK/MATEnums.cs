/*
 * Enums for MobileAppTracking: ad gender, with UNKNOWN as the default 0, and banner placement at
 * bottom or top centre.
 */
namespace MATSDK
{
    public enum MATAdGender
    {
        /// <summary>
        /// Unknown Gender
        /// </summary>
        UNKNOWN,

        /// <summary>
        /// Male gender
        /// </summary>
        MALE,

        /// <summary>
        /// Female gender
        /// </summary>
        FEMALE
    };

    public enum MATBannerPosition
    {
        BOTTOM_CENTER,
        TOP_CENTER
    };
}
