/*
 * Wraps the native palI7816p4 calls for a parameter block that a derived class pins, returning
 * each native ushort as Status_t. Exchange copies received bytes out of native memory into a
 * managed array. The Config indexer builds on SetConfig and GetConfig but replaces the status
 * return with an exception.
 */
using System;
using System.Runtime.InteropServices;
namespace BraviNor.palI7816p4
{
    public abstract class Generic
    {
        protected GCHandle m_pDataParamsInt;
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI7816p4_Exchange(IntPtr pDataParams, ushort wOption, Byte[] pTxBuffer, ushort wTxLength, ref IntPtr ppRxBuffer, ref ushort pRxLength);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI7816p4_SetConfig(IntPtr pDataParams, ushort wConfig, ushort wValue);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI7816p4_GetConfig(IntPtr pDataParams, ushort wConfig, ref ushort pValue);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI7816p4_ResetProtocol(IntPtr pDataParams);
        public Status_t Exchange(int wOption, Byte[] pTxBuffer, out Byte[] pRxBuffer)
        {
            Status_t rStatus;
            ushort wLength=0;
            IntPtr pRxBuff = IntPtr.Zero;
            // pTxBuffer.Length is read directly, so a null transmit buffer is not accepted. The
            // call replaces wLength with the received length, and zero received bytes return null.
            rStatus = (Status_t)phpalI7816p4_Exchange(this.m_pDataParams, (ushort)wOption, pTxBuffer, (ushort)pTxBuffer.Length, ref pRxBuff, ref wLength);
            if (wLength > 0)
            {
                pRxBuffer = new byte[wLength];
                Marshal.Copy(pRxBuff, pRxBuffer, 0, wLength);
            }
            else
            {
                pRxBuffer = null;
            }
            return rStatus;
        }
        public Status_t SetConfig(Config wConfig, int wValue)
        {
            Status_t rStatus;
            // wValue is cast to ushort, so only its low 16 bits reach native code.
            rStatus = (Status_t)phpalI7816p4_SetConfig(this.m_pDataParams, (ushort)wConfig, (ushort)wValue);
            return rStatus;
        }
        public Status_t GetConfig(Config wConfig, out int pValue)
        {
            Status_t rStatus;
            ushort value=0;
            rStatus = (Status_t)phpalI7816p4_GetConfig(m_pDataParams, (ushort)wConfig, ref value);
            // The native ushort widens to int without loss.
            pValue = value;
            return rStatus;
        }
        public Status_t ResetProtocol()
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI7816p4_ResetProtocol(this.m_pDataParams);
            return rStatus;
        }
        public int this[Config wConfig]
        {
            set
            {
                Status_t rStatus = SetConfig(wConfig, value);
                // Any nonzero error code, read as a byte, becomes a System.Exception whose message
                // is the status text. Indexer users never receive the Status_t itself.
                if ((byte)(Error_Gen)rStatus.Error != 0)
                {
                    throw new System.Exception(  rStatus.ToString());
                }
            }
            get
            {
                int value;
                Status_t rStatus = GetConfig(wConfig, out value);
                if ((byte)(Error_Gen)rStatus.Error != 0)
                {
                    throw new System.Exception(rStatus.ToString());
                }
                return value;
            }
        }
        public IntPtr m_pDataParams
        {
            get { return (m_pDataParamsInt.AddrOfPinnedObject()); }
        }
    }
}
