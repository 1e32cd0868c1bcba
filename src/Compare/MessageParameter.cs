/*
 * Holds a snapshot of a message's module numbers, module name, message code and parameter
 * collection, taken by the internal constructor, and exposes the code and parameters through
 * IMessageParameters.
 */
using System;
using System.Collections.Generic;
using torneTec.HostCoreServer.HWSystem.Log;
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.HWSystem.Messages;

namespace torneTec.HostCoreServer.HWSystem.Compare
{
    [Serializable]
    public struct MessageParameter : IMessageParameters
    {
        private int mainModuleNumber;
        private int messageCode;
        private string moduleName;
        private System.Collections.ICollection parameters;
        private int subModuleNumber;

        internal MessageParameter(torneTec.HostCoreServer.HWSystem.Messages.BaseMessage message)
        {
            this.mainModuleNumber = message.MainModuleNumber;
            this.messageCode = message.MessageCode;
            this.moduleName = message.ModuleName;
            this.subModuleNumber = message.SubModuleNumber;
            this.parameters = message.Parameters;
        }

        public int MessageCode
        {
            get
            {
                return this.messageCode;
            }
        }

        public System.Collections.ICollection Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        /// <summary>
        /// Replaces the stored collection rather than appending to it; as this is a struct, only
        /// the instance it is called on sees the change, not earlier copies.
        /// </summary>
        public void AddParamters(System.Collections.ICollection parameters)
        {
            this.parameters = parameters;
        }

    }
}
