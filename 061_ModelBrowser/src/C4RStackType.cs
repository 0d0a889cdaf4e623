/*
 * Enumerates four stack values; the first, dev, is the default.
 */
namespace ModelBrowser
{
    public enum C4RStackType
    {
        dev,
        stg,
        prod,
        local
    }
}
