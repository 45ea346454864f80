/*
 * Hands out and releases CIDs through the native CID manager, passing each call the address of a
 * parameter block that a derived class pins and the native Init fills. A derived class must pin
 * m_pDataParamsInt before any call here.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.CidManager
{
    public abstract class Generic
    {
        public const byte LAST_CID = 14;

        protected GCHandle m_pDataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phCidManager_GetFreeCid(
            IntPtr pDataParams,
            ref byte pCid);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phCidManager_FreeCid(
            IntPtr pDataParams,
            byte bCid);

        public Status_t GetFreeCid(out byte pCid)
        {
            // An out parameter must be assigned before it can be passed by ref, so pCid starts at
            // zero and stays zero if the native call writes nothing.
            pCid = 0;
            return (Status_t)phCidManager_GetFreeCid(
                m_pDataParams,
                ref pCid);
        }

        public Status_t FreeCid(byte bCid)
        {
            return (Status_t)phCidManager_FreeCid(
                m_pDataParams,
                bCid);
        }

        public IntPtr m_pDataParams
        {
            get
            {
                return m_pDataParamsInt.AddrOfPinnedObject();
            }
        }
    }
}
