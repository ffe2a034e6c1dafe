/*
 * Device operating systems with fixed values: Android 0 and iOS 1.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum DeviceOS
    {
        Android = 0,
        iOS = 1
    }
}
