// Stand-in for host namespaces that the plug-in imports without using a type from them. A namespace
// without types does not reach other assemblies, so this file is compiled into the plug-in itself.
namespace torneTec.Hcs.HWSystem.PSSC.Configuration { }
namespace torneTec.Hcs.HWSystem.PSSC.HWConfig { }
namespace torneTec.Hcs.Translator { }
namespace torneTec.Hcs.Translator.Export { }
namespace torneTec.HostCoreServer.Translator.Export { }
namespace torneTec.HostCoreServer.Plugin { }
namespace torneTec.HostCoreServer.HWSystem.HWApplication { }
namespace torneTec.HostCoreServer.HWSystem.Version { }
namespace torneTec.HostCoreServer.HWSystem.Frame.SmartHil { }
namespace torneTec.HostCoreServer.IO { }
namespace torneTec.HostCoreServer.Transfer { }
