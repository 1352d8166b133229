 /*
  * Holds a device, its connection type and a driver array for one connection. The parameterless
  * constructor only allocates a one-slot driver array, while the other sets the device and type
  * and leaves DevDrivers null.
  */
 using Termostat.Common.Interfaces;

 using Termostat.Interfaces;

namespace Termostat.Drivers
{
    public class MConnection : IConnection
    {
        public MConnection()
        {
            DevDrivers = new IDriver[1];
        }

        public MConnection(IDev _DEV, Common.Interfaces.ConnectionType _TypeOfConnetion)
        {

            DEV = _DEV;
            TypeOfConnetion = _TypeOfConnetion;
        }
        public IDev DEV
        {
            get;
            set;
        }
        public Termostat.Common.Interfaces.ConnectionType TypeOfConnetion
        {
            get;
            set;
        }
        public IDriver[] DevDrivers { get; set; }
    }
}
