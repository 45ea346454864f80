/*
 * Binds the P40 public command set to a software implementation. The constructor pins one native
 * parameter block, and Init has the native library store in it the addresses of the palMifare, key
 * store, HAL, symmetric crypto and random-number components' blocks. All fields are private and
 * are written only on the native side; the commands in the base Generic class then reach the block
 * through its pinned address.
 */
using System;
using System.Runtime.InteropServices;
using BraviNor.CryptoSym;
using BraviNor.CryptoRng;
using BraviNor.Hal;
using BraviNor.KeyStore;
using BraviNor.palMifare;

namespace BraviNor.alP40CmdPub
{
    public class Sw : Generic
    {
        /// <summary>
        /// Sequential layout with Pack = 1 keeps this nested record at seven bytes inside
        /// DataParams_t: two 16-bit lengths followed by three single bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct phalP40CmdPub_Sw_CurrentApdu_t
        {

            private UInt16 wLc;

            /// UInt16
            private UInt16 wLe;

            /// uint8_t
            private byte bSw1;

            /// uint8_t
            private byte bSw2;

            /// uint8_t
            private byte bFlags;
        }

        /// <summary>
        /// Field order, types and Pack = 1 must match the native layout byte for byte, because the
        /// native library writes this block in place; the two fixed buffers hold 24 and 16 bytes
        /// inline.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            private UInt16 wId;

            /// pphalP40CmdPub_Sw_DataParams_t->pPalMifare
            private IntPtr pPalMifare;

            /// pphalP40CmdPub_Sw_DataParams_t->pKeyStore
            private IntPtr pKeyStore;

            /// pphalP40CmdPub_Sw_DataParams_t->pHal
            private IntPtr pHal;

            /// pphalP40CmdPub_Sw_DataParams_t->pCrypto
            private IntPtr pCryptoEnc;

            /// pphalP40CmdPub_Sw_DataParams_t->pCrypto
            private IntPtr pCryptoRng;

            /// uint8_t[24]
            private fixed byte bSessionKey[24];

            /// uint8_t[16]
            private fixed byte bIv[16];

            /// int16_t
            private Int16 wCrc;								/**< Defines the CRC type for Le. Allowed types: NO_CRC,CRC16,CRC32. */

            /// phalP40_Sw_CurrentApdu_t
            private phalP40CmdPub_Sw_CurrentApdu_t sCurrentApdu;
        }

        DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_Sw_Init(
            ref DataParams_t m_pDataParams,
            UInt16 wDataParamSize,
            IntPtr pPalMifareDataParams,
            IntPtr pKeyStoreDataParams,
            IntPtr pHalDataParams,
            IntPtr pCryptoDataParamsEnc,
            IntPtr pCryptoRngDataParams);


        /// <summary>
        /// Each argument is dereferenced without a check, so a null component throws
        /// NullReferenceException before the native call. Only the components' addresses go into
        /// the block, so those objects must stay alive while this one is used.
        /// </summary>
        public Status_t Init(
            BraviNor.palMifare.Generic pPalMifare,
            BraviNor.KeyStore.Generic pKeyStore,
            BraviNor.Hal.Generic pHal,
            CryptoSym.Generic pCryptoEnc,
            CryptoRng.Generic pCryptoRng)
        {

            return (Status_t)phalP40CmdPub_Sw_Init(
                            ref m_DataParamsInt[0],
                            (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                            pPalMifare.m_pDataParams,
                            pKeyStore.m_pDataParams,
                            pHal.m_pDataParams,
                            pCryptoEnc.m_pDataParams,
                            pCryptoRng.m_pDataParams);
        }

        public Sw() :
            base()
        {
            m_DataParamsInt = new DataParams_t[1];
            // The pinned array's address is what m_pDataParams hands to every command, so it must
            // not move while the native side holds it.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// For debug purposes only.
        /// </summary>
        public DataParams_t DataParams
        {
            get
            {
                return m_DataParamsInt[0];
            }
            set
            {
                m_DataParamsInt[0] = value;
            }
        }
    }
}
