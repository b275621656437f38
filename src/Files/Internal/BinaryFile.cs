/*
 * Named binary blob stored in a project file; only Name and Data are serialized, while State is
 * excluded.
 */
using ECUTesterSoftware.Data;
using Newtonsoft.Json;

namespace ECUTesterSoftware.Files.Internal
{
    public class BinaryFile
    {

        #region Properties

        public string Name { get; set; }
        public byte[] Data { get; set; }

        [JsonIgnore]
        public CurrentState State => CurrentState.State;

        #endregion
    }
}
