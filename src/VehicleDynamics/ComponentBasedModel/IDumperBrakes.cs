/*
 * Lets components ask whether the dumper's front brakes are engaged.
 */
namespace VehicleDynamics.ComponentBasedModel
{
    public interface IDumperBrakes
    {
        bool FrontBrakesOn { get; }
    }
}
