/*
 * Shape of one incoming message: the handler name and its optional JSON data.
 */
using Newtonsoft.Json.Linq;

namespace Bridge
{
    public sealed class IpcMessage
    {
        public string Handler { get; set; }

        public JObject Data { get; set; }
    }
}
