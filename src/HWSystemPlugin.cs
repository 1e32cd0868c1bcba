/*
 * Holds the fixed description of one discovered plugin. Version, type name, domains and key prefix
 * are set once in the constructor. The plugin type object starts null and is assigned later
 * through Type.
 */
using System;
using torneTec.HostCoreServer.Plugins;

namespace torneTec.HostCoreServer.HWSystem
{
    public class HWSystemPlugin : ICfgDeskPlugin
    {

        string version;
        string type;
        string keyPrefix;
        string[] domains;
        ICfgDeskPluginType parent;
       
        public HWSystemPlugin(string version, string type, string[] domains, string keyPrefix)
        {
            this.version = version;
            this.type = type;
            this.keyPrefix = keyPrefix;
            this.domains = domains;
            this.parent = null;
        }

        public string[] Domains
        {
            get { return domains; }
        }

        public string KeyPrefix
        {
            get { return keyPrefix; }
        }

        public string ProductVersion
        {
            get { return version; }
        }

        /// <summary>
        /// Backed by the parent field. It stays null unless set, which is what happens in
        /// RapidProPluginProvider for type strings it does not recognise.
        /// </summary>
        public ICfgDeskPluginType Type
        {
            get 
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        } 
    }
}
