/*
 * Packages a service event as its event type, its target service type and a byte payload, and
 * GetObjectData writes all three. The parameterless constructor defaults to ServiceEventType.MAX
 * and ServiceType.SYSTEM with an empty stream. The stream-taking constructor builds a new
 * MemoryStream over the source's bytes, so the event and the caller's stream keep separate
 * positions.
 */
using System;
using System.IO;
using System.Diagnostics.Contracts;
using LanvaNix.Network;
using Solrotix;
using Bralefen.Types;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;

namespace Bralefen.User
{
    public class ServiceEvent : Serializable
    {
        public ServiceEventType serviceEventType { get; set; }
        protected ServiceType type { get; set; }
        protected MemoryStream buffer { get; set; }

        public ServiceEvent() 
            : this(ServiceEventType.MAX, ServiceType.SYSTEM) { }

        public ServiceEvent(ServiceEventType serviceEventType, ServiceType type)
        {
            this.serviceEventType = serviceEventType;
            this.type = type;
            this.buffer = new MemoryStream();
        }

        public ServiceEvent(ServiceEventType serviceEventType, ServiceType type, MemoryStream stream)
        {
            this.serviceEventType = serviceEventType;
            this.type = type;
            // Copies only the written length of the source, not the unused rest of its buffer.
            this.buffer = new MemoryStream(stream.ToArray());
        }
        
        #region Serialization

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(()=>this.serviceEventType);
            info.AddValue(()=>this.type);
            info.AddValue(()=>this.buffer);
        }
        
        #endregion
    }
}
