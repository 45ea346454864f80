using System;

namespace BraviNor.alP40CmdPub
{
    public enum Error : Byte
    {
        /// <summary>
        /// These codes use the same names as alP40CmdPriv.Error but different values (FORMAT is
        /// 0x80 here and 0x82 there), so they must not be mixed.
        /// </summary>
        FORMAT = 0x80,    /* The PDU was incorrectly formatted */
        PARAM = 0x81,    /* A parameter value is unacceptable */
        NOT_AUTHORIZED = 0x82,    /* Command not allowed */
        INTERNAL = 0x83,    /* Execution failure */
        COMMAND = 0x84,    /* SEN Aloha internal command failure */
        UNKNOWN = 0x85,    /* Error not identified */
    }

    public enum KeyType : Byte
    {
        CardMaster = 0x00,
        App1 = 0x01,
        App2 = 0x02,
        Originality = 0x03,
    }

    public enum LcSwitch : Byte
    {
        /// <summary>
        /// Each value names a pair of lifecycle states, from and to, rather than a single target
        /// state.
        /// </summary>
        AppMgmtToPreRelease = 0x00,
        AppMgmtToRelease = 0x01,
        PreReleaseToRelease = 0x02,
    }

    public enum Application : Byte
    {
        App1 = 0x01,
        App2 = 0x02,
    }

    public enum FastTestType : Byte
    {
        /// <summary>
        /// Zero is the only defined test type.
        /// </summary>
        All = 0x00,
    }
}
