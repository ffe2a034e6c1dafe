/*
 * User activity kinds with fixed values from 0 to 8; no member has the value 6.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum UserActivityType
    {
        InVehicle = 0,
        OnBicycle = 1,
        OnFoot = 2,
        Still = 3,
        Unknown = 4,
        Tilting = 5,
        Walking = 7,
        Running = 8
    }
}
