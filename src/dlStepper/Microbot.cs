/*
 * Binds a stepper driver with the same pattern as the other Generic subclasses: a pinned
 * one-element DataParams_t array that Init fills using a Bal.Generic pointer, and that later
 * Generic calls reach through m_pDataParams. Its configuration set is small, with only the
 * position mode and active axis as 16-bit codes and the X, Y and Z positions as 32-bit codes.
 */
namespace BraviNor.dlStepper
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Microbot : Generic
    {
        // Defines
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_Microbot_Init                 (ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalRegDataParams);
        
        // Dynamic DataParams storage
        private DataParams_t[]      m_DataParamsInt;
        private GCHandle            m_pDataParamsInt;

        // Public exported functions calling corrisponding native API function
        public Status_t    Init             (Bal.Generic pBal)                                                 { return (Status_t)phdlStepper_Microbot_Init           (ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams); }

        // Constructor
        public Microbot()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~Microbot()
        {
            // Releases the pin only if the constructor got as far as allocating the handle.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        // Enum
        public enum ActiveAxis : ushort
        { 
            X                  = 1,
            Y                  = 2,
            Z                  = 3,
        } ;  
        /// <summary>
        /// Holds only the two 16-bit codes; positions are read and written through Config32, codes
        /// 57346 to 57348.
        /// </summary>
        public enum Config : ushort
        { 
            POSITION_MODE          = 57344,
            ACTIVE_AXIS            = 57345,
        };       
        public enum Config32 : ushort
        {
            POSITION_X             = 57346,
            POSITION_Y             = 57347,
            POSITION_Z             = 57348,
        };
        /// <summary>
        /// Runs 1 to 6 in order. The same names map to other numbers in DensoVS60 (START is 6
        /// there), so use the enum of the class in use.
        /// </summary>
        public enum PositionMode : Int32 
        { 
            SET_CURRENT_AS_ZERO    = 1,
            REMOTE                 = 2,
            LOCAL                  = 3,
            COLLECT                = 4,
            START                  = 5,
            START_NONBLOCKING      = 6,
        };

        // Public Data
        public DataParams_t    DataParams
        {
            // Returns a copy; write changes back through the setter.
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
            /// With Pack = 1 the size is 2+8+1+2+1+1+12+2 = 29 bytes in a 64-bit process, or 25
            /// bytes in a 32-bit one.
            /// </summary>
            public UInt16               wId;
            public IntPtr               pBalRegDataParams;

            public byte                 bInit;
            public UInt16               wStepsWayRatio;
            public byte                 bPositionMode;
            public byte                 bActiveAxis;
            public Int32                dwPositionX;
            public Int32                dwPositionY;
            public Int32                dwPositionZ;
            public Int16                wAngle;
        };
    }
}
