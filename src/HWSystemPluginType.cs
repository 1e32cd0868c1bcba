/*
 * Describes one plugin category by a key the caller supplies. The domain is fixed to "HWSystem"
 * and Parent starts null until it is set.
 */
using torneTec.HostCoreServer.Plugins;

namespace torneTec.HostCoreServer.HWSystem
{
    public class HWSystemPluginType : ICfgDeskPluginType
    {
        private ICfgDeskPluginType parent;
        private string domain;
        private string key;

        /// <summary>
        /// Only the key varies between instances; RapidProPluginProvider creates one per category,
        /// such as "PluginType_BoardPlugin".
        /// </summary>
        public HWSystemPluginType(string key)
        {
            this.domain = "HWSystem";
            this.parent = null;
            this.key = key;
        }

        public ICfgDeskPluginType Parent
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


        public string Domain
        {
            get { return domain; }
        }


        public string Key
        {
            get { return key; }
        }  
    }
}
