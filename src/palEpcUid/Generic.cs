using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BraviNor.palEpcUid
{
    /// <summary>
    /// EPC UID Protocol layer Abstraction
    /// </summary>
    public abstract class Generic
    {
        // Maximum Size of EPC UID (bytes)
        public const byte EPC_LENGTH = (byte)12;
        // Maximum Size of IDD (bytes)
        public const byte IDD_LENGTH = (byte)19;
        // Length of Destroycode (bytes)
        public const byte DESTROYCODE_LENGTH = (byte)3;


        /// <summary>
        /// Pinned handle to the derived class's DataParams array; its address is passed to every
        /// native call.
        /// </summary>
        protected GCHandle m_pDataParamsInt;


        #region Methods

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalEpcUid_ActivateCard(IntPtr pDataParams, byte bTagType, byte bNumSlots
                    , byte[] pMask, byte bMaskBitLength, byte bHash
                    , byte[] pRxBuffer, ref byte pRxLength, ref byte pMoreCardsAvailable);
        /// <summary>
        /// This function generates an Activation of the UID Labels in the field of a Reader by using one of the Singulation Algorithms.
        /// </summary>
        /// <param name="bTagType">The Tag Type</param>
        /// <param name="bNumSlots">The number of Slots of the Singulation Algorithms.</param>
        /// <param name="pMask">The Mask to be send with the Command</param>
        /// <param name="bMaskBitLength">The Length of the Mask (in bit &lt; 8*Length of &lt; Mask)</param>
        /// <param name="bHash">show Hash should be used.</param>
        /// <param name="pRxBuffer">Buffer where the response from the Label is written into.</param>
        /// <param name="pMoreCardsAvailable">0, if more cards are in the field &lt; 0, if no more cards are in the field</param>
        public Status_t ActivateCard(LabelType bTagType, NumSlots bNumSlots, byte[] pMask, byte bMaskBitLength
                    , byte bHash, out byte[] pRxBuffer, out byte pMoreCardsAvailable)
        {
            Status_t status;
            byte bRxLength = 0;

            // The native side writes the label response into this buffer, so it must be at least
            // IDD_LENGTH (19) bytes.
            pRxBuffer = new byte[IDD_LENGTH];
            pMoreCardsAvailable = 0;

            status = (Status_t)phpalEpcUid_ActivateCard(m_pDataParams, (byte)bTagType, (byte)bNumSlots, pMask, bMaskBitLength
                            , bHash, pRxBuffer, ref bRxLength, ref pMoreCardsAvailable);
            // Only the error part of the status is compared, so any component bits in the status
            // do not count as failure.
            if (((Error_Gen)status.Error).Equals(Error_Gen.SUCCESS))
            {
                // Trimmed to the length actually received; on failure the buffer is null, not
                // empty.
                Array.Resize(ref pRxBuffer, bRxLength);
            }
            else
            {
                // The Epc wrappers return null on failure, whereas most Sli15693 wrappers return
                // empty arrays.
                pRxBuffer = null;
            }

            return status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalEpcUid_BeginRound(IntPtr pDataParams, byte bTagType, byte bNumSlots,
                    byte[] pMask, byte bMaskBitLength, byte bHash, byte[] pRxBuffer, ref byte pRxLength);
        /// <summary>
        /// This function starts a Full Singulation Round using one of the Singulation Algorithms.
        /// </summary>
        /// <param name="bTagType">The Tag Type</param>
        /// <param name="bNumSlots">The number of Slots of the Singulation Algorithms.</param>
        /// <param name="pMask">The Mask to be send with the Command</param>
        /// <param name="bMaskBitLength">The Length of the Mask (in bit &lt; 8*Length of &lt; Mask)</param>
        /// <param name="bHash">show Hash should be used.</param>
        /// <param name="pRxBuffer">Buffer where the response from the Label is written into.</param>
        public Status_t BeginRound(LabelType bTagType, NumSlots bNumSlots, byte[] pMask, byte bMaskBitLength, byte bHash, out byte[] pRxBuffer)
        {
            Status_t status;
            byte bRxLength = 0;

            // Sized for the longest response, IDD_LENGTH (19) bytes.
            pRxBuffer = new byte[IDD_LENGTH];

            status = (Status_t)phpalEpcUid_BeginRound(m_pDataParams, (byte)bTagType, (byte)bNumSlots
                                , pMask, bMaskBitLength, bHash, pRxBuffer, ref bRxLength);
            // Same check as ActivateCard: only the error part of the status decides between the
            // trimmed buffer and null.
            if (((Error_Gen)status.Error).Equals(Error_Gen.SUCCESS))
            {
                Array.Resize(ref pRxBuffer, bRxLength);
            }
            else
            {
                pRxBuffer = null;
            }

            return status;

        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalEpcUid_CloseSlot(IntPtr pDataParams, byte bOption
                    , byte[] pRxBuffer, ref byte pRxLength);
        /// <summary>
        /// This function closes the Slot ant the Label has to respond with its Data.
        /// </summary>
        /// <param name="bOption">RFU, 0 &lt; Default</param>
        /// <param name="pRxBuffer">Buffer where the response from the Label is written into.</param>
        public Status_t CloseSlot(CloseSlotOption bOption, out byte[] pRxBuffer)
        {
            Status_t status;
            byte bRxLength = 0;

            // A closed slot returns label data of up to IDD_LENGTH bytes.
            pRxBuffer = new byte[IDD_LENGTH];

            status = (Status_t)phpalEpcUid_CloseSlot(m_pDataParams, (byte)bOption, pRxBuffer, ref bRxLength);
            if (((Error_Gen)status.Error).Equals(Error_Gen.SUCCESS))
            {
                Array.Resize(ref pRxBuffer, bRxLength);
            }
            else
            {
                pRxBuffer = null;
            }

            return status;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalEpcUid_FixSlot(IntPtr pDataParams, byte bTagType
                    , byte[] pMask, byte bMaskBitLength);
        /// <summary>
        /// This function forces a Label to select his according to his LabelType and the Mask.
        /// </summary>
        /// <param name="bTagType">The Tag Type</param>
        /// <param name="pMask">The Mask to be send with the Command</param>
        /// <param name="bMaskBitLength">The Length of the Mask (in bit &lt; 8*Length of &lt; Mask)</param>
        public Status_t FixSlot(LabelType bTagType, byte[] pMask, byte bMaskBitLength)
        {
            return (Status_t)phpalEpcUid_FixSlot(m_pDataParams, (byte)bTagType, pMask, bMaskBitLength);
        }


        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalEpcUid_Write(IntPtr pDataParams, byte bTagType
                    , byte bBlockNo, byte bData);
        /// <summary>
        /// Write one Byte to the Label.
        /// </summary>
        public Status_t Write(LabelType bTagType, byte bBlockNo, byte bData)
        {
            return (Status_t)phpalEpcUid_Write(m_pDataParams, (byte)bTagType, bBlockNo, bData);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalEpcUid_Destroy(IntPtr pDataParams, byte bTagType
            , byte[] pData, byte bDataLength, byte[] pDestroyCode);
        /// <summary>
        /// Destory the Label by using a special ACTIVATE-Request.
        /// </summary>
        ///<param name="pData">Buffer with the data to be sent.</param>
        public Status_t Destroy(LabelType bTagType, byte[] pData, byte[] pDestroyCode)
        {
            // A null pData is sent with length 0; a length above 255 would wrap in the byte cast.
            // pDestroyCode is passed unchanged with no length, so it must hold DESTROYCODE_LENGTH
            // (3) bytes.
            return (Status_t)phpalEpcUid_Destroy(m_pDataParams, (byte)bTagType, pData, (byte)(pData == null ? 0 : pData.Length)
                         ,pDestroyCode);

        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalEpcUid_GetSerialNo(IntPtr pDataParams, byte[] pRxBuffer, ref byte pRxLength);
        /// <summary>
        /// Returns the unique ID of the UID Label.
        /// </summary>
        /// <param name="pRxBuffer">Buffer where the response from the card will be stored.</param>
        public Status_t GetSerialNo(out byte[] pRxBuffer)
        {
            Status_t status;
            byte bRxLength = 0;

            // The serial buffer is sized for IDD_LENGTH (19), not EPC_LENGTH (12), so the full
            // label response fits.
            pRxBuffer = new byte[IDD_LENGTH];

            status = (Status_t)phpalEpcUid_GetSerialNo(m_pDataParams, pRxBuffer, ref bRxLength);
            if (((Error_Gen)status.Error).Equals(Error_Gen.SUCCESS))
            {
                Array.Resize(ref pRxBuffer, bRxLength);
            }
            else
            {
                pRxBuffer = null;
            }

            return status;
        }

        #endregion methods

        #region Properties

        public IntPtr m_pDataParams
        {
            get { return m_pDataParamsInt.AddrOfPinnedObject(); }
        }

        #endregion Properties
    }
}
