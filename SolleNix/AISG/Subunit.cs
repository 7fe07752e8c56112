/*
 * Holds one subunit's number, its list of Fields and its alarm bytes, and looks up a field by
 * number.
 */
using System;
using System.Collections.Generic;

namespace SolleNix.AISG {
    [Serializable]
    public class Subunit {
        private IList<Fields> _fields = new List<Fields>();
        private IList<byte> _alarms = new List<byte>();

        public Subunit() { }

        public Subunit(string subunitNr) {
            this.SubunitNr = subunitNr;
        }
        /// <summary>
        /// Deep-copies each field through the Fields copy constructor. Alarms are not copied, so
        /// the copy starts with an empty alarm list.
        /// </summary>
        public Subunit(Subunit src) {
            this.SubunitNr = src.SubunitNr;
            this.fields.Clear();
            foreach(SolleNix.AISG.Fields f in src.fields) {
                this.fields.Add(new Fields(f));
            }
        }

        public string SubunitNr { get; set; }

        public IList<SolleNix.AISG.Fields> fields { get { return _fields; } }

        public IList<byte> alarms { get { return _alarms; } }

        /// <summary>
        /// Returns the first field with that number, or null when there is none.
        /// </summary>
        public Fields getField(Fields.enumFieldNo fieldNo) {
            foreach(Fields f in _fields) {
                if(f.FieldNo == fieldNo) {
                    return f;
                }
            }
            return null;
        }
    }
}
