// Stand-in game servers: the INVENTORY service's vitem attributes, named from data/vitems.json
// ({"vitem id": "name"}). Ids not in the table are left out of the answer.
using System.Collections.Generic;
using Bralefen;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Types;
using Bralefen.User.Inventory;

namespace StandIn
{
    public class InventoryService : IService
    {
        private readonly Host m_host;
        private readonly Dictionary<uint, string> m_names;

        public InventoryService(Host host)
        {
            m_host = host;
            m_names = host.LoadData<Dictionary<uint, string>>("vitems.json");
        }

        public ServiceType type
        {
            get { return ServiceType.INVENTORY; }
        }

        public void OnCommand(Connection user, Command command)
        {
            if ((byte)InventoryUserToServiceCommandType.VITEM_ATTRIBUTE != command.type)
            {
                return;
            }
            var attributes = new List<VitemAttribute>();
            foreach (uint id in command.ReadVector<uint>())
            {
                string name;
                if (m_names.TryGetValue(id, out name))
                {
                    attributes.Add(new VitemAttribute { id = id, name = name, stack = 1 });
                }
            }
            new SequenceCommandSender<VitemAttribute, EmptyType>(
                c => m_host.baseServer.SendFromService(user, ServiceType.INVENTORY, c),
                (byte)InventoryServiceToUserCommandType.VITEM_ATTRIBUTE).Send(attributes);
        }
    }
}
