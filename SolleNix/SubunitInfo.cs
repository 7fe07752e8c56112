/*
 * Describes one subunit: address, ID and number strings, an alarm string, and one info object per
 * device family. The family objects are created up front, so each is non-null whatever the device
 * type. Subunit wraps that description with target field numbers and an outgoing message value.
 */
using SolleNix.AISG;
using System;

namespace SolleNix
{
    [Serializable]
    public class SubunitInfo
    {
        public string SubAddress { get; set; }
        public string SubunitID { get; set; }
        public string SubunitNr { get; set; }
        public string Alarm { get; set; }
        /// <summary>
        /// DUT.InitSubunits fills only the three identity strings and, for COMMRET, retInfo; the
        /// other family objects keep their defaults.
        /// </summary>
        public RETSubunitInfo retInfo { get; set; } = new RETSubunitInfo();
        public TMASubunitInfo tmaInfo { get; set; } = new TMASubunitInfo();
        public RAESubunitInfo raeInfo { get; set; } = new RAESubunitInfo();
        public GLSSubunitInfo glsInfo { get; set; } = new GLSSubunitInfo();
        public ASDSubunitInfo asdInfo { get; set; } = new ASDSubunitInfo();
        public BMInfo bmInfo { get; set; } = new BMInfo();
    }

    [Serializable]
    public class Subunit
    {
        private SubunitInfo _Information = new SubunitInfo();
        private AISG.AISGComm.aisg_msg_struct _msg_Out = new AISG.AISGComm.aisg_msg_struct();


        public SubunitInfo Information { get { return _Information; }set { _Information = value; } }
        public Fields.enumFieldNo TargetFieldNo { get; set; }
        public Fields.enumWeightingFactorFieldNo TargetWeightingFactorFieldNo { get; set; }
        public Fields.enum2DWeightingFactorFieldNo Target2DWeightingFactorFieldNo { get; set; }
        public AISG.AISGComm.aisg_msg_struct Msg_Out { get { return _msg_Out; } set { _msg_Out = value; } }
    }
}
