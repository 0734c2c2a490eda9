/*
 * Serializable chest slot holding a status cell and a stored chest; assigning through the chest
 * property notifies the changed stream, while writes to _chest stay silent.
 */
using System;
using Newtonsoft.Json;
using MsgPack.Serialization;

	[Serializable]
	public class ChestSlot {
        [MessagePackMember(0)]
        public Cell<ChestSlotStatus> status;

        public ChestSlot() {
        }



        [MessagePackMember(1)]
        public ChestStored _chest;

        [JsonIgnore]
        public EmptyStream changed = new EmptyStream();

        [JsonIgnore]
        public ChestStored chest
        {
            get { return _chest; }
            set {
                _chest = value;
                changed.Send();
            }
        }
    }
