/*
 * Wraps a native stepper driver in the same pattern as the oscilloscope wrappers, but keeps its
 * own pinned handle and overrides m_pDataParams, so reads through the base type return this
 * struct's address. Init passes the struct by reference with its size and the Bal object's
 * pointer, and Cmd_WaitUntilMoveFinished passes only the address. Config lists thirteen
 * identifiers from 0xE000 to 0xE00C, and PositionMode has seven values from 0 to 6.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace BraviNor.dlStepper
{
    /// <summary>
    /// AutoDual exposes the public members to COM clients through a generated dual class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Wachler : Generic
    {
        private const int IDN_SIZE = 128;

		#region Inner Types

        public enum PositionMode : uint
        {
            RUN        = 0x00,
            STOP       = 0x01,
            CAL        = 0x02,
            PWMCAL     = 0x03,
            AUTO       = 0x04,
            BSTOP      = 0x05,
            POS        = 0x06
        }

        public enum Config : ushort
        {
            MODE                 = 0xE000,
            REMOTE               = 0xE001,
            NUMBER_STEPS         = 0xE002,
            UP_DOWN_LEVEL        = 0xE003,
            POS_LEVEL            = 0xE004,
            DELAY                = 0xE005,
            POS_MIN              = 0xE006,
            POS_MAX              = 0xE007,
            COUNTER              = 0xE008,
            POSITION_Z           = 0xE009,
            PWM                  = 0xE00A,
            PWM_SPEED            = 0xE00B,
            PWM_CALIBRATION      = 0xE00C
        }

        #endregion

		#region Communication interface


        /// <summary>
        /// The private fields cannot be set from managed code, but they still hold their place in
        /// the layout so that later fields keep the native offsets. On 64-bit, bIdn begins at
        /// offset 33 and the struct is 161 bytes long.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct DataParams_t
        {
            public ushort wId;

            public IntPtr pBalRegDataParams;

            // DLStepper common
            public byte bInit;

            // DLStepper specific
            private float fMaxPositionDegree;
            private float fMinPositionDegree;
            private uint actPosition;
            private byte bNumSteps;
            private float fModeUpDownLevel;
            private float fModePosLevel;
            private byte bPwmSpeed;


            //!< holds the last device Idn-identification
            public IdnBuffer                           bIdn;

            /// <summary>
            /// Reserves IDN_SIZE (128) bytes, although only the first byte has a name.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size=IDN_SIZE),UnsafeValueType]
            public struct IdnBuffer { public byte FixedElementField; }

        }

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlStepper_Wachler_Init(
            ref DataParams_t        m_pDataParams,
            [In, MarshalAs(UnmanagedType.U2)] UInt16        wSizeOfDataParams,
            [In] System.IntPtr                  pBalRegDataParams);

        public Status_t Init(BraviNor.Bal.Generic pBal)
        {
            return (Status_t) phdlStepper_Wachler_Init(
                ref m_DataParamsInt[0],
                (ushort) Marshal.SizeOf(typeof(DataParams_t)),
                pBal.m_pDataParams);
        }


        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlStepper_Wachler_Cmd_WaitUntilMoveFinished(
            [In] System.IntPtr                  pDataParams);

        public Status_t Cmd_WaitUntilMoveFinished()
        {
            return (Status_t) phdlStepper_Wachler_Cmd_WaitUntilMoveFinished(
                m_pDataParams);
        }

        private	DataParams_t[]				m_DataParamsInt;
		/// <summary>
		/// This class's own pin, which the m_pDataParams override below reads.
		/// </summary>
		private	GCHandle					m_pDataParamsInt;

		public		DataParams_t				DataParams
        {
			get { return m_DataParamsInt[0];	}
			set { m_DataParamsInt[0] = value;   }
		}

		#endregion

		#region Constructor

		public Wachler()
		{
            m_DataParamsInt = new DataParams_t[1];
			// Pins the single-element array so the address given to native code stays fixed.
			m_pDataParamsInt= GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
		}

		~Wachler()
		{
			if(m_pDataParamsInt.IsAllocated)
				m_pDataParamsInt.Free();
		}

		#endregion

		#region Inner Properties

		public override IntPtr		 m_pDataParams
        {
			// Because this overrides the base property, base-typed code that reads m_pDataParams
			// gets the address of this struct.
			get{	return m_pDataParamsInt.AddrOfPinnedObject();	}
		}

		#endregion

        #region Helpers

        /// <summary>
        /// Scans at most maxLength bytes and stops at the first zero. For example, 'A','B',0 with
        /// maxLength 128 gives "AB" (length 2); with no zero, all maxLength bytes are used. Each
        /// byte becomes the char with the same code, so 0xE9 maps to U+00E9 rather than being
        /// decoded as UTF-8.
        /// </summary>
        private unsafe String ByteArrayToString(byte* arr,int maxLength)
        {
            char[] vResult = null;
            int    vLength    = maxLength;

            for(int i=0;i<maxLength;i++)
            {
                if(arr[i]==0) { vLength = i; break; }
            }

            vResult = new char[vLength];

            for(int i=0;i<vLength;i++)
            {
                vResult[i] = (char) arr[i];
            }

            return new String(vResult);
        }


        #endregion

    } // of   class Wachler

} // of namespace dlStepper
