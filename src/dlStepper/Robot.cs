/*
 * Binds a stepper driver that has no device-specific commands or enums. It only pins a one-element
 * DataParams_t array, fills it through the native init with a Bal.Generic pointer, and relies on
 * the inherited Generic calls, which pass m_pDataParams, for everything after Init.
 */
namespace BraviNor.dlStepper
{
    using System;
    using System.Runtime.InteropServices;
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Robot : Generic
    {
        // Defines
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlStepper_Robot_Init                 (ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalRegDataParams);
        
        // Dynamic DataParams storage
        private DataParams_t[]      m_DataParamsInt;
        private GCHandle            m_pDataParamsInt;

        // Public exported functions calling corrisponding native API function
        public Status_t    Init             (Bal.Generic pBal)                                                 { return (Status_t)phdlStepper_Robot_Init         (ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams); }

        // Constructor
        public Robot()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~Robot()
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
            // Returns a copy of the struct; assign a modified copy back through the setter.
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
        public override IntPtr          m_pDataParams           { get { return m_pDataParamsInt.AddrOfPinnedObject(); } }

        // Structs
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// With Pack = 1 the size is 2+8+1+2+2+4+2+2 = 23 bytes in a 64-bit process, or 19 in a
            /// 32-bit one, and this is the value Init passes as wSizeOfDataParams.
            /// </summary>
            public UInt16               wId;
            public IntPtr               pBalRegDataParams;

            public byte                 bInit;
            public UInt16               wMaxSpeed;
            public UInt16               wStepsWayRatio;
            public UInt32               dwMaxPosition;
            public UInt16               wMaxGetPositionRetrys;
            public UInt16               wWaitPositionTimeout;
        };
    }
}
