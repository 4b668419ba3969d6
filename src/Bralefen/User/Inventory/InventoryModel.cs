/*
 * Caches attributes of virtual items from the inventory service. RequestVitemAttributes sends the
 * ids in a VITEM_ATTRIBUTE command through a service client that was registered on the user client
 * at construction. OnCommand passes each VITEM_ATTRIBUTE reply to a sequence receiver. When
 * Receive returns true, the collected attributes are copied into the dictionary, the receiver is
 * reset and the OnVitemAttributesReceived event is raised.
 */
using System.Collections.Generic;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Types;

namespace Bralefen.User.Inventory
{
    /// <summary>
    /// Keeps the attributes of virtual items that the inventory service sent, by item id.
    /// </summary>
    public class InventoryModel
    {
        public delegate void EventVitemAttributesReceived();
        /// <summary>
        /// The event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventVitemAttributesReceived OnVitemAttributesReceived = () => { };

        private IServiceClientForUser m_serviceClient;
        private SequenceCommandReceiver<VitemAttribute, EmptyType> m_attributesReceiver = new SequenceCommandReceiver<VitemAttribute, EmptyType>();
        private Dictionary<uint, VitemAttribute> m_vitemAttributes = new Dictionary<uint, VitemAttribute>();

        public InventoryModel(IUserClient userClient)
        {
            m_serviceClient = userClient.CreateServiceClient(ServiceType.INVENTORY, OnCommand);
        }

        /// <summary>
        /// Null while the item's attributes have not arrived.
        /// </summary>
        public VitemAttribute FindVitemAttribute(uint vitemId)
        {
            VitemAttribute attribute = null;
            m_vitemAttributes.TryGetValue(vitemId, out attribute);
            return attribute;
        }

        public void RequestVitemAttributes(List<uint> vitemIds)
        {
            Command command = new Command((byte)InventoryUserToServiceCommandType.VITEM_ATTRIBUTE);
            command.WriteVector(vitemIds);
            m_serviceClient.SendCommand(command);
        }

        private void OnCommand(Command command)
        {
            // Other command types are ignored, and while Receive returns false nothing is stored
            // and no event is raised.
            if ((byte)InventoryServiceToUserCommandType.VITEM_ATTRIBUTE != command.type || !m_attributesReceiver.Receive(command))
            {
                return;
            }
            List<VitemAttribute> attributes = new List<VitemAttribute>();
            m_attributesReceiver.AssignTo(attributes);
            m_attributesReceiver.Reset();

            foreach (VitemAttribute attribute in attributes)
            {
                // Entries are assigned by id, so a repeated id overwrites the older attribute and
                // the last one received is kept.
                m_vitemAttributes[attribute.id] = attribute;
            }
            OnVitemAttributesReceived();
        }
    }
}
