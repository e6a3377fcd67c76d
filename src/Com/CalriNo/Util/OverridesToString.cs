/*
 * Exposes a string through the GetToString property for implementers.
 */
namespace Com.CalriNo.Util
{
    internal interface OverridesToString
    {
        string GetToString { get; }
    }
}
