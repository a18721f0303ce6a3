// Stand-in for the maker's Persisti assembly (Ixvera.IFace.Persisti): the persist server, kept in this process.
// String values (never null) by path, secret values apart from plain ones, one store shared by every connection.
using System.Collections.Concurrent;

namespace Ixvera.IFace.Persisti
{
    public interface IPersist
    {
        IServerSession RegisterClient(string clientName);
    }

    public interface IServerSession
    {
        string GetStringAttributeByPathUnconverted(string path, out bool exists);
        string GetStringAttributeByPathUnconvertedSecret(string path, out bool exists);
        bool SetStringAttributeByPathUnconverted(string path, string value);
        bool SetStringAttributeByPathUnconvertedSecret(string path, string value);
    }

    public static class PersistConnector
    {
        public static IPersist Connect()
        {
            return new PersistServer();
        }
    }

    class PersistServer : IPersist, IServerSession
    {
        static readonly ConcurrentDictionary<string, string> sPlain = new ConcurrentDictionary<string, string>();
        static readonly ConcurrentDictionary<string, string> sSecret = new ConcurrentDictionary<string, string>();

        public IServerSession RegisterClient(string clientName)
        {
            return this;
        }

        public string GetStringAttributeByPathUnconverted(string path, out bool exists)
        {
            exists = sPlain.TryGetValue(path, out var value);
            return value;
        }

        public string GetStringAttributeByPathUnconvertedSecret(string path, out bool exists)
        {
            exists = sSecret.TryGetValue(path, out var value);
            return value;
        }

        public bool SetStringAttributeByPathUnconverted(string path, string value)
        {
            if (value == null) return false;
            sPlain[path] = value;
            return true;
        }

        public bool SetStringAttributeByPathUnconvertedSecret(string path, string value)
        {
            if (value == null) return false;
            sSecret[path] = value;
            return true;
        }
    }
}
