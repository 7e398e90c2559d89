/*
 * Groups up to four messages that share one IndexKey: a request, its response, and their malformed
 * Wrong variants. ModbusCommunicationData fills the slots. Clone deep-copies each non-null message
 * under the same key.
 */
namespace WelmeTia.Modbus
{
    public class ModbusRequestAndResponse : ICloneable
    {
        /// <summary>
        /// AddToStoredModbusMessages overwrites this with the message's key, replacing the fresh
        /// GUID.
        /// </summary>
        public Guid IndexKey = Guid.CreateVersion7();
        public ModbusMessage? Request;
        public ModbusMessage? Response;
        public ModbusMessage? WrongRequest;
        public ModbusMessage? WrongResponse;

        public object Clone()
        {
            return new ModbusRequestAndResponse()
            {
                IndexKey = this.IndexKey,
                Request = Request != null ? (ModbusMessage)Request.Clone() : Request,
                Response = Response != null ? (ModbusMessage)Response.Clone() : Response,
                WrongRequest = WrongRequest != null ? (ModbusMessage)WrongRequest.Clone() : WrongRequest,
                WrongResponse = WrongResponse != null ? (ModbusMessage)WrongResponse.Clone() : WrongResponse,
            };
        }
    }
}
