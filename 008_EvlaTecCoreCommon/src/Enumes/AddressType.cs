/*
 * Two kinds of address: loading (0) and delivery (1), with implicit values.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum AddressType
    {
        Loading,
        Delivery
    }
}
