/*
 * Languages that DetectCulture maps thread cultures onto; values run 0 to 11 in declaration order.
 */
namespace Blendgine.Core
{
    public enum Culture
    {
        English,
        Spanish,
        German,
        Swedish,
        French,
        Russian,
        Korean,
        Dutch,
        Italian,
        Chinese,
        Japanese,
        Portuguese
    }
}
