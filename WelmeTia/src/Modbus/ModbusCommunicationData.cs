/*
 * Tracks the Modbus traffic of one link. It keeps six endianness and address-offset settings:
 * slave and master, each for data body, address and total number. It also holds a FIFO queue of
 * live messages and a dictionary of request/response sessions keyed by GUID. EnqueueAMessage feeds
 * both stores at once. The queue is drained with DequeueAMessage, while sessions stay available to
 * PeekMessage until ClearAllCommunicationSessions empties them. Both collections are concurrent,
 * so producers and consumers may run on different threads.
 */
using System.Collections.Concurrent;
using WelmeTia.Utilities;

namespace WelmeTia.Modbus
{
    public class ModbusCommunicationData
    {

        /// <summary>
        /// Counts stored sessions, not messages waiting in the live queue. A session holding both a
        /// request and its response counts once.
        /// </summary>
        public int Count => StoredModbusSessions.Count;

        /// <summary>
        /// The six settings are readonly references created once. The constructor and the Set
        /// methods copy values into these existing objects instead of replacing them, so code that
        /// kept a reference sees later changes.
        /// </summary>
        public readonly ModbusEndiannessAndAddressOffset SlaveDataBodyEndianness 
            = new();
        public readonly ModbusEndiannessAndAddressOffset SlaveDataAddressEndianness 
            = new();
        public readonly ModbusEndiannessAndAddressOffset SlaveDataTotalNumberEndianness
            = new();


        public readonly ModbusEndiannessAndAddressOffset MasterDataBodyEndianness 
            = new();
        public readonly ModbusEndiannessAndAddressOffset MasterDataAddressEndianness 
            = new();
        public readonly ModbusEndiannessAndAddressOffset MasterDataTotalNumberEndianness
            = new();

        /// <summary>
        /// Messages in arrival order, consumed by DequeueAMessage. ClearAllCommunicationSessions
        /// does not touch it.
        /// </summary>
        protected readonly ConcurrentQueue<ModbusMessage> LiveModbusMessageQueue 
            = new();

        /// <summary>
        /// One entry per IndexKey, pairing a request with its response or their Wrong variants. It
        /// is filled only through AddToStoredModbusMessages.
        /// </summary>
        protected readonly ConcurrentDictionary<Guid, ModbusRequestAndResponse> StoredModbusSessions 
            = new();


        public ModbusCommunicationData()
        {
        }

        /// <summary>
        /// A null argument leaves that setting at the defaults from
        /// ModbusEndiannessAndAddressOffset's constructor: all offsets Standard and BothBigEndian.
        /// </summary>
        public ModbusCommunicationData(ModbusEndiannessAndAddressOffset slaveDataBodyEndianness, ModbusEndiannessAndAddressOffset masterDataBodyEndianness, ModbusEndiannessAndAddressOffset slaveDataAddressEndianness, ModbusEndiannessAndAddressOffset masterDataAddressEndianness, ModbusEndiannessAndAddressOffset slaveDataTotalNumberEndianness, ModbusEndiannessAndAddressOffset masterDataTotalNumberEndianness)
        {
            if (slaveDataBodyEndianness is not null)
                SlaveDataBodyEndianness.CopyFrom(slaveDataBodyEndianness);
            if (masterDataBodyEndianness is not null)
                MasterDataBodyEndianness.CopyFrom(masterDataBodyEndianness);

            if (slaveDataAddressEndianness is not null)
                SlaveDataAddressEndianness.CopyFrom(slaveDataAddressEndianness);
            if (masterDataAddressEndianness is not null)
                MasterDataAddressEndianness.CopyFrom(masterDataAddressEndianness);

            if (slaveDataTotalNumberEndianness is not null)
                SlaveDataTotalNumberEndianness.CopyFrom(slaveDataTotalNumberEndianness);
            if (masterDataTotalNumberEndianness is not null)
                MasterDataTotalNumberEndianness.CopyFrom(masterDataTotalNumberEndianness);
        }

        /// <summary>
        /// Files a message into the session under indexKey according to its parsed MessageType, and
        /// ignores a null message. Requests and WrongRequests start a new session. Responses and
        /// WrongResponses join an existing session with the same key or start one of their own.
        /// ModbusMessage gives each instance a fresh GUID, so a response lands beside its request
        /// only when the caller has set both to the same IndexKey.
        /// </summary>
        public void AddToStoredModbusMessages(Guid indexKey, ModbusMessage message)
        {
            if (message is null)
                return;
            try
            {
                ModbusRequestAndResponse? session;
                if (message.Message.MessageType == ModbusMessage.ModbusMessageType.Request)
                {
                    session = new ModbusRequestAndResponse();
                    session.IndexKey = indexKey;
                    session.Request = message;

                    // TryAdd returns false when the key is already present. A request arriving
                    // after its response was stored under the same key is then dropped, and the
                    // existing session stays unchanged.
                    StoredModbusSessions.TryAdd(indexKey, session);
                    return;
                }

                if (message.Message.MessageType == ModbusMessage.ModbusMessageType.Response)
                {
                    var foundMatch = StoredModbusSessions.TryGetValue(indexKey, out session);

                    if (foundMatch && session != null)
                    {
                        session.Response = message;
                        return;
                    }

                    // No session with this key exists yet, for example because the request was
                    // never stored or the sessions were cleared, so the response is stored alone.
                    session = new ModbusRequestAndResponse();
                    session.IndexKey = indexKey;
                    session.Response = message;

                    StoredModbusSessions.TryAdd(indexKey, session);
                    return;
                }

                if (message.Message.MessageType == ModbusMessage.ModbusMessageType.WrongRequest)
                {

                    session = new ModbusRequestAndResponse();
                    session.IndexKey = indexKey;
                    session.WrongRequest = message;

                    StoredModbusSessions.TryAdd(indexKey, session);
                    return;
                }

                //for WrongResponse:
                {
                    // Paired like a Response above, but placed in the WrongResponse slot of the
                    // session.
                    var foundMatch = StoredModbusSessions.TryGetValue(indexKey, out session);

                    if (foundMatch && session != null)
                    {
                        session.WrongResponse = message;
                        return;
                    }


                    session = new ModbusRequestAndResponse();
                    session.IndexKey = indexKey;
                    session.WrongResponse = message;

                    StoredModbusSessions.TryAdd(indexKey, session);
                }
            }
            catch (OverflowException ex)
            {
                DebugTools.HandleException(ex);
            }
            catch (ArgumentException ex)
            {
                DebugTools.HandleException(ex);
            }
        }

        /// <summary>
        /// Queues the message for live consumers and records it in its session under the message's
        /// own IndexKey.
        /// </summary>
        public void EnqueueAMessage(ModbusMessage message)
        {
            LiveModbusMessageQueue.Enqueue(message);
            AddToStoredModbusMessages(message.IndexKey, message);
        }

        /// <summary>
        /// Returns false on an empty queue. Message is then set to null, because TryDequeue writes
        /// its out argument either way.
        /// </summary>
        public bool DequeueAMessage(ref ModbusMessage Message)
        {
            return LiveModbusMessageQueue.TryDequeue(out Message);
        }

        /// <summary>
        /// Null is ignored. Otherwise the values are copied, so later changes to the argument do
        /// not affect the stored setting.
        /// </summary>
        public void SetSlaveDataBodyEndianness(ModbusEndiannessAndAddressOffset Endianness)
        {
            if (Endianness is not null)
                SlaveDataBodyEndianness.CopyFrom(Endianness);
        }
        public void SetSlaveDataAddressEndianness(ModbusEndiannessAndAddressOffset Endianness)
        {
            if (Endianness is not null)
                SlaveDataAddressEndianness.CopyFrom(Endianness);
        }
        public void SetSlaveDataTotalNumberEndianness(ModbusEndiannessAndAddressOffset Endianness)
        {
            if (Endianness is not null)
                SlaveDataTotalNumberEndianness.CopyFrom(Endianness);
        }

        /// <summary>
        /// Master settings are updated the same way as the slave ones above.
        /// </summary>
        public void SetMasteDataBodyEndianness(ModbusEndiannessAndAddressOffset Endianness)
        {
            if (Endianness is not null)
                MasterDataBodyEndianness.CopyFrom(Endianness);
        }
        public void SetMasteDataAddressEndianness(ModbusEndiannessAndAddressOffset Endianness)
        {
            if (Endianness is not null)
                MasterDataAddressEndianness.CopyFrom(Endianness);
        }
        public void SetMasteDataTotalNumberEndianness(ModbusEndiannessAndAddressOffset Endianness)
        {
            if (Endianness is not null)
                MasterDataTotalNumberEndianness.CopyFrom(Endianness);
        }

        /// <summary>
        /// Returns the stored session object itself, not a copy, so changes made through it alter
        /// the stored session; Clone gives an independent copy. Returns null when the key is
        /// unknown.
        /// </summary>
        public ModbusRequestAndResponse? PeekMessage(Guid index)
        {
            if (StoredModbusSessions.TryGetValue(index, out var storedMessages))
                return storedMessages;
            return null;
        }

        /// <summary>
        /// Removes every session but leaves the live queue and all six settings as they are.
        /// </summary>
        public void ClearAllCommunicationSessions()
        {
            StoredModbusSessions.Clear();
        }
    }
}
