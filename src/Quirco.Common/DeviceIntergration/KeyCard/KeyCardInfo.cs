using System;
using System.Collections.Generic;

namespace Quirco.Common.DeviceIntergration.KeyCard
{
    public class KeyCardInfo
    {
        public string RoomNo { get; set; }
        public string GuestName { get; set; }
        public DateTime? DateTimeFrom { get; set; }
        public DateTime? DateTimeTo { get; set; }
        public IEnumerable<string> AccessAreas { get; set; }

        /// <summary>
        /// The card's serial number, set by the device once the card is written.
        /// </summary>
        public string CardId { get; set; }
    }
}
