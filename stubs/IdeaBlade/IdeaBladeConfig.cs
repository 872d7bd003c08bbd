// Stand-in for IdeaBlade DevForce's configuration and trace helpers (IdeaBlade.Util). The first RdbKey's
// Connection is the path of the store data file (default: App.config appSettings "StoreDataFile");
// the remoting settings are kept as given, since no remote server exists and every key reaches that file.
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;

namespace IdeaBlade.Util
{
    public class IdeaBladeConfig
    {
        public static IdeaBladeConfig Instance { get; } = new IdeaBladeConfig();

        public List<RdbKey> RdbKeys { get; } = new List<RdbKey> { new RdbKey { Connection = ConfigurationManager.AppSettings["StoreDataFile"] ?? "Data/StoreData.xml" } };

        public RemotingSettings Remoting { get; } = new RemotingSettings();
    }

    public class RdbKey
    {
        public string Connection { get; set; }
    }

    public class RemotingSettings
    {
        public string RemoteBaseUrl { get; set; }

        public bool RemotePersistenceEnabled { get; set; }

        public int ServerPort { get; set; }
    }

    public static class TraceFns
    {
        public static void WriteLineIf(bool condition, string message) => Trace.WriteLineIf(condition, message);
    }
}
