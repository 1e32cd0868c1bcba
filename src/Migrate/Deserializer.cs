/*
 * Turns topology data into an ITopology through a dynamically created IMigrate component. The
 * stream overload copies the data into a temporary file and passes its name to the filename
 * overload. The filename overload imports the file and returns the imported Topology's
 * RealTopology. When no component can be created, it logs a warning and returns null.
 */
namespace torneTec.HostCoreServer.HWSystem.Migrate
{
    using System.IO;
    using torneTec.HostCoreServer.HWSystem.Frame;
    using torneTec.HostCoreServer.HWSystem.Log;
    using torneTec.HostCoreServer.SystemConfiguration;

    [Serializer(System="RapidPro", Serializer = "Migrate")]
    public class Deserializer : IDeserializer
    {
        private readonly ILogger logger = LoggerFactory.GetLogger(typeof(Deserializer));

        public ILogger Logger
        {
            get { return this.logger; }
        }

        public ITopology Deserialize(Stream stream)
        {
            // The migrate component reads from a file, so the stream is first copied to a temp
            // file, which is deleted after the import.
            string tmpfile = System.IO.Path.GetTempFileName();
            // The using block closes the temporary file before the import opens it by name.
            using (var copyStreamer = File.Open(tmpfile, FileMode.OpenOrCreate))
            {
                CopyStream(stream, copyStreamer);
            }
            var topology = this.Deserialize(tmpfile);
            File.Delete(tmpfile);
            return topology;
        }

        public ITopology Deserialize(string filename)
        {
            var migrateComponent = AssemblyLoader.CreateObject<IMigrate>(null, new object[0]);
            ITopology topology;

            if (migrateComponent != null)
            {
				Logger.Debug("Migrating Topology");
                // The import result is cast to Topology, and its RealTopology is what callers get
                // back.
                var dscTopology = migrateComponent.ImportTopology(filename) as Topology;
                topology = dscTopology.RealTopology;
            }
            else
            {
                topology = null;
                Logger.Warn("Migrate component was not loaded");
            }

            return topology;
        }

        private static void CopyStream(Stream source, Stream dest)
        {
            // Rewinds the source to its start, so the source must be seekable, then copies it in
            // 50000-byte chunks until Read returns 0; the last pass writes zero bytes.
            byte[] data = new byte[50000];
            source.Seek(0, SeekOrigin.Begin);
            int readcnt;
            do
            {
                readcnt = source.Read(data, 0, data.Length);
                dest.Write(data, 0, readcnt);
            } while (readcnt > 0);
        }
    }
}
