/*
 * Wraps a third native oscilloscope driver whose only own call is Init. Measurement and
 * configuration go through the inherited base class calls, which pass the address of the
 * DataParams_t pinned here. The struct copies the native layout field by field, including
 * fixed-length per-channel arrays built from sized inner structs. The constructor pins the struct
 * and the finalizer releases it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace BraviNor.dlOsci
{
    public class PicoScope6000 : Generic
    {
		#region Inner Types

        /// <summary>
        /// Sets the length of every per-channel array in DataParams_t. Changing it changes the size
        /// sent to Init, so it must match the native definition.
        /// </summary>
        private const int MAX_CHANNELS = 5;

        public enum SelChannel : byte
        {
            F                           = 0x80
        }

        #endregion

		#region Communication interface


        /// <summary>
        /// Field order is memory order under Pack=1. The nested struct types declared inside take
        /// no space; only fields do.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct DataParams_t
        {
            public ushort wId;

            public IntPtr pBalRegDataParams;

            // Oscilloscope common
            public ushort  wAdditionalInfo;
            public ushort  wFieldStrengthMultiplier;
            public ushort  wCurrentTriggerMode;
            public ushort  wTriggerAutoTriggerMilliseconds;
            public ushort  wAverageFact;
            public ushort  wRangeMin;
            public ushort  wRangeMax;
            public byte    bMeasurementOptions;

            public UInt32  dwLastSamplingTimebase;
            public byte    bNumberOfChannels;

            public ushort  wBandwidthMHz;

            public ushort  wMaxMemoryMS;
            public ushort  wSamplingRateMSs;
            public byte    bAWG;

            public byte    bSelectedChannel;
            
            /// <summary>
            /// Each of these byte buffers occupies MAX_CHANNELS bytes, one per channel. With 5
            /// channels, the five buffers before wChannelProbeGain take 25 bytes together.
            /// </summary>
            public ChannelEnabledBuffer      bChannelEnabled;
            
            public ChannelCouplingBuffer      bChannelCoupling;
            
            public ChannelImpedanceBuffer      bChannelImpedance; 
            
            public ChannelBWLimitBuffer      bChannelBWLimit;
            
            public ChannelInvertBuffer      bChannelInvert;

            public ChannelProbeGainBuffer      wChannelProbeGain;
            /// <summary>
            /// Size = MAX_CHANNELS * 2 reserves room for 5 ushorts, which is 10 bytes, although
            /// only one field is declared. Only that first element has a name; the others can be
            /// reached through a pointer or by the native code.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = MAX_CHANNELS * 2), UnsafeValueType]
            public struct ChannelProbeGainBuffer { public ushort FixedElementField; }
            
            public ChannelRangeIndexBuffer bChannelRangeIndex;

            /// <summary>
            /// Under Pack=1 these Int64 fields sit at whatever offset the earlier fields leave,
            /// without alignment padding.
            /// </summary>
            public Int64 qwTimebaseRangeNs;
            public Int64 qwTimebasePositionNs;
            public Int64 qwSamplePointsTarget;

            public byte  bTriggerType;

            public byte  bTriggerSource;

            public byte  bTriggerEdgeSlope;

            public Int64 qwTriggerLevelmV;

            #region Inner Structures


            /// <summary>
            /// The Size attribute stretches each struct past its single byte field to MAX_CHANNELS
            /// bytes, so Marshal.SizeOf and the pinned memory cover every channel.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = MAX_CHANNELS), UnsafeValueType]
            public struct ChannelBWLimitBuffer { public byte FixedElementField; }
            [StructLayout(LayoutKind.Sequential, Size = MAX_CHANNELS), UnsafeValueType]
            public struct ChannelCouplingBuffer { public byte FixedElementField; }
            [StructLayout(LayoutKind.Sequential, Size = MAX_CHANNELS), UnsafeValueType]
            public struct ChannelEnabledBuffer { public byte FixedElementField; }
            [StructLayout(LayoutKind.Sequential, Size = MAX_CHANNELS), UnsafeValueType]
            public struct ChannelImpedanceBuffer { public byte FixedElementField; }
            [StructLayout(LayoutKind.Sequential, Size = MAX_CHANNELS), UnsafeValueType]
            public struct ChannelInvertBuffer { public byte FixedElementField; }
            [StructLayout(LayoutKind.Sequential, Size = MAX_CHANNELS), UnsafeValueType]
            public struct ChannelRangeIndexBuffer { public byte FixedElementField; }
            #endregion Inner Structures
        }


        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_PicoScope6000_Init(
			/** [In] Pointer to this layer's parameter structure */
			ref DataParams_t m_pDataParams,
			/** [In] Specifies the size of the data parameter structure */
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wSizeOfDataParams,
			/** [In] Pointer to BAL data structure */
			[In] System.IntPtr pBalRegDataParams);

        public Status_t Init(BraviNor.Bal.Generic pBal)
        {
            // Sends the struct by reference along with its marshalled size, which includes all the
            // per-channel buffers, and the Bal object's pointer.
            return (Status_t) phdlOsci_PicoScope6000_Init(
                ref m_DataParamsInt[0],
                (ushort) Marshal.SizeOf(typeof(DataParams_t)),
                pBal.m_pDataParams);
        }

        /* ********************************************** */



        private	DataParams_t[]				m_DataParamsInt;

		public		DataParams_t				DataParams
        {
			get { return m_DataParamsInt[0];	}
			// Writes the whole struct into the pinned element, so the address already given to the
			// native side sees the new values.
			set { m_DataParamsInt[0] = value;   }
		}

		#endregion

		#region Constructor

		public PicoScope6000()
		{
            m_DataParamsInt = new DataParams_t[1];
			// Pinning keeps the address stable for the inherited calls that pass m_pDataParams.
			m_pDataParamsInt= GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
		}

		~PicoScope6000()
		{
			// Releases the pin only if it was allocated.
			if(m_pDataParamsInt.IsAllocated)
				m_pDataParamsInt.Free();
		}

		#endregion
    }
}
