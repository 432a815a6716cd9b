/*
 * MvvmCross messenger message carrying an edited VehicleDto, still named NewVehicle, alongside the
 * object that published it.
 */
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Sales.Dto;

namespace MelneTix.Core.Messages
{
    public class VehicleUpdatedMessage : MvxMessage
    {
        public VehicleUpdatedMessage(object sender, VehicleDto newVehicle) : base(sender)
        {
            NewVehicle = newVehicle;
        }

        public VehicleDto NewVehicle { get; }
    }
}
