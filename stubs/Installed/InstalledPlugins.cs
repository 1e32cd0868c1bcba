// Stand-in for the module plug-ins installed with the host: classes that carry the plug-in's
// HWSystemPlugin attributes, named after the DS numbers of the hardware they serve.
using torneTec.HostCoreServer.HWSystem.PSSC;

namespace torneTec.HostCoreServer.Installed
{
    [HWSystemPlugin("System plugin", "", 0, Name = "DS1000", Version = "1.0")]
    [HWSystemPlugin("System plugin", "", 0, Name = "DS1010", Version = "1.0")]
    public class SystemPlugin { }

    [HWSystemPlugin("Board plugin", "", 0, Name = "DS1601", Version = "1.2")]
    [HWSystemPlugin("Board plugin", "", 0, Name = "DS1621", Version = "1.2")]
    [HWSystemPlugin("Board plugin", "", 0, Name = "DS1651", Version = "1.1")]
    public class BoardPlugins { }

    [HWSystemPlugin("PSSCModule", "", 0, Name = "DS2101", Version = "2.0")]
    [HWSystemPlugin("Module block plugin", "", 0, Name = "DS2302", Version = "2.0")]
    public class ModulePlugins { }

    [HWSystemPlugin("Processor plugin", "", 0, Name = "DS1007", Version = "3.0")]
    [HWSystemPlugin("Processor plugin", "", 0, Name = "DS1552", Version = "3.0")]
    public class ProcessorPlugins { }

    [HWSystemPlugin("Connector plugin", "", 0, Name = "DS2811", Version = "1.0")]
    public class ConnectorPlugin { }

    [HWSystemPlugin("Monitoring plugin", "", 0, Name = "DS4121", Version = "1.0")]
    public class MonitoringPlugin { }
}
