/*
 * Holds a slot number with the serial and label of the token in it, filled directly or from
 * Pkcs11Interop slot or token info. ToString joins all three for the log lines in Token11.
 */
using System;

namespace quavirio.vhsm.Hsm
{
    public class Slot11 : ISlot11
    {
        public ulong Num { get; set; }
        public String Label { get; set; }
        public String Serial { get; set; }

        public Slot11(ulong slot, String serial, String label)
        {
            this.Num = slot;
            this.Serial = serial;
            this.Label = label;
        }

        /// <summary>
        /// When tokenInfo is null, only Num is set and Serial and Label stay null.
        /// </summary>
        public Slot11(ulong slot, Net.Pkcs11Interop.HighLevelAPI.ITokenInfo tokenInfo)
        {
            this.Num = slot;
            if (tokenInfo != null)
            {
                this.Serial = tokenInfo.SerialNumber;
                this.Label = tokenInfo.Label;
            }
        }

        /// <summary>
        /// Reads the slot's own token info, so the null handling of the constructor above applies.
        /// </summary>
        public Slot11(Net.Pkcs11Interop.HighLevelAPI.ISlot slot)
            : this(slot.SlotId, slot.GetTokenInfo())
        {
        }

        public Slot11()
        {
        }

        public override string ToString()
        {
            return string.Format("(Slot:{0}; Serial:{1}; Label:{2})", Num, Serial, Label);
        }
    }
}
