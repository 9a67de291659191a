/*
 * Quality tiers Fast, Normal and Extra in the LootyDungeon namespace, with Fast at 0 as the
 * default.
 */
namespace LootyDungeon
{
    public enum QualityLevel
    {
        Fast, Normal, Extra
    }
}
