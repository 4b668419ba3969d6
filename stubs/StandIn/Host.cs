// Stand-in game servers: holds the state every part shares (the data files, the accounts, one
// lock) and starts the servers.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Bralefen.Serialization;
using Bralefen.Types;

namespace StandIn
{
    public class Host
    {
        public static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
        };

        /// <summary>Every handler runs under this lock.</summary>
        public readonly object sync = new object();

        public Host(string dataDirectory)
        {
            Serializer.stringEncoding = SerializationStringEncoding.BIG5;
            this.dataDirectory = dataDirectory;
            accounts = LoadData<List<Account>>("accounts.json");
            baseServer = new BaseServer(this);
            servers = new List<Server> { baseServer };
            baseServer.Register(new TreasureChestService(this));
            baseServer.Register(new RankingGame(this));
            servers.Add(new VerifyServer(this, "verify"));
            servers.Add(new VerifyServer(this, "verify2"));
            servers.Add(new LegacyLoginServer(this));
            servers.Add(new LoginServer(this));
            finance = new FinanceService(this);
            baseServer.Register(finance);
            baseServer.Register(new ScratchCardService(finance));
            baseServer.Register(new InventoryService(this));
            baseServer.Register(new MessageService(this));
            baseServer.Register(new AdminService(this));
        }

        /// <summary>Starts every server on the port its name is given, or on a free one.</summary>
        public void Start(Dictionary<string, int> ports)
        {
            foreach (Server server in servers)
            {
                int port;
                server.Start(ports != null && ports.TryGetValue(server.name, out port) ? port : 0);
            }
        }

        public Server FindServer(string name)
        {
            return servers.Find(server => server.name == name);
        }

        public string dataDirectory { get; private set; }
        public List<Account> accounts { get; private set; }
        public BaseServer baseServer { get; private set; }
        public FinanceService finance { get; private set; }
        public List<Server> servers { get; private set; }

        public T LoadData<T>(string fileName)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dataDirectory, fileName)), jsonOptions);
        }

        public Account FindAccount(string userName)
        {
            return accounts.Find(account => account.userName == userName);
        }

        public Account FindAccount(AccountId accountId)
        {
            return accounts.Find(account => account.accountId == accountId.id);
        }
    }
}
