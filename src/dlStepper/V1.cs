/*
 * Binds a stepper driver with the shared pattern: a pinned one-element DataParams_t array that the
 * native init fills using a Bal.Generic pointer, after which the inherited Generic calls act on it
 * through m_pDataParams. The struct holds ramp, speed, current and range settings in the exact
 * byte layout the native side expects.
 */
namespace BraviNor.dlStepper
{
    using System;
    using System.Runtime.InteropServices;
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class V1 : Generic
    {
        // Defines
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_V1_Init                       (ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalRegDataParams);


        // Dynamic DataParams storage
        private DataParams_t[]      m_DataParamsInt;
        private GCHandle            m_pDataParamsInt;

        // Public exported functions calling corrisponding native API function
        public Status_t    Init             (Bal.Generic pBal)                                                 { return (Status_t)phdlStepper_V1_Init            (ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams); }

        // Constructor
        public V1()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~V1()
        {
            // Frees the pin only when it was allocated.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        // Public Data
        public DataParams_t    DataParams
        {
            // Returns a copy; changes reach native code only when assigned back through the
            // setter.
            get
            {
                return m_DataParamsInt[0];
            }
            set
            {
                m_DataParamsInt[0] = value;
            }
        }


        // Abstract overrides (from abstract base class)
        public override IntPtr          m_pDataParams           { get{ return m_pDataParamsInt.AddrOfPinnedObject(); } }

        // Structs
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// With Pack = 1 the size is 2+8+1+1+2+1+1+2+2+2+2+1+1+1+4 = 31 bytes in a 64-bit
            /// process, or 27 in a 32-bit one.
            /// </summary>
            public UInt16               wId;
            public IntPtr               pBalRegDataParams;

            public byte                 bInit;
            public byte                 bState;
            public UInt16               wRamp_delay;
            public byte                 bRamp_on_of;
            public byte                 bDirection;
            public UInt16               wStart_Speed;
            public UInt16               wMax_Speed;
            public UInt16               wSteps_Way_Ratio;
            public UInt16               wDistance;
            public byte                 bMaxCurrent;
            public byte                 bStdby_Current;
            public byte                 bStdby_Current_Flag;
            public UInt32               dwMax_Position;
        };
    }
}
