/*
 * Binds a stepper driver whose native state lives in a pinned one-element DataParams_t array, as
 * in the other Generic subclasses. Init passes this struct, its size and the parameter pointer of
 * a Bal.Generic object to the native init. After that, the inherited Generic calls drive motion
 * and configuration through m_pDataParams. The enums give the axis numbers, the 16-bit and 32-bit
 * configuration codes and the position-mode values.
 */
namespace BraviNor.dlStepper
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class HighZ : Generic
    {
        // Defines
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_HighZ_Init                 (ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalRegDataParams);
        
        // Dynamic DataParams storage
        private DataParams_t[]      m_DataParamsInt;
        /// <summary>
        /// Pins the array for the object's lifetime and is freed by the finalizer.
        /// </summary>
        private GCHandle            m_pDataParamsInt;

        // Public exported functions calling corrisponding native API function
        public Status_t    Init             (Bal.Generic pBal)                                                 { return (Status_t)phdlStepper_HighZ_Init              (ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams); }

        // Constructor
        public HighZ()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~HighZ()
        {
            // Skips Free when the handle was never allocated.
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
        /// The codes are 57344 and 57345, then 57355 to 57364. The gap 57346 to 57354 belongs to
        /// Config32, so together the two enums cover 57344 to 57364 without overlap.
        /// </summary>
        public enum Config : ushort
        { 
            POSITION_MODE          = 57344,
            ACTIVE_AXIS            = 57345,
            RAMP_DELAY_MIN         = 57355,
            RAMP_DELAY_MAX         = 57356,
            ROBOT_SPEED            = 57357,
            RAMP_SPEED             = 57358,
            DISTANCE_PER_TURN_X    = 57359,
            DISTANCE_PER_TURN_Y    = 57360,
            DISTANCE_PER_TURN_Z    = 57361,
            STEPS_PER_TURN_X       = 57362,
            STEPS_PER_TURN_Y       = 57363,
            STEPS_PER_TURN_Z       = 57364,
        };       
        public enum Config32 : ushort
        {
            POSITION_X             = 57346,
            POSITION_Y             = 57347,
            POSITION_Z             = 57348,
            MAX_X                  = 57349,
            MAX_Y                  = 57350,
            MAX_Z                  = 57351,
            PADDING_X              = 57352,
            PADDING_Y              = 57353,
            PADDING_Z              = 57354,
        };
        /// <summary>
        /// Values are not in declaration order: CLEAR_CURRENT_ZERO is 7, and 3 and 6 are unused.
        /// The numbers also differ from the other drivers, since START is 5 here but 6 in
        /// DensoVS60.
        /// </summary>
        public enum PositionMode : int 
        { 
            SET_CURRENT_AS_ZERO    = 1,
            CLEAR_CURRENT_ZERO     = 7,
            REMOTE                 = 2,
            COLLECT                = 4,
            START                  = 5,
        };

        // Public Data
        public DataParams_t    DataParams
        {
            // Returns a copy of the value-type struct. To change what native code sees, assign the
            // whole modified struct back through the setter.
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
            /// With Pack = 1 the size is 2+8+1+1+6+6+12+6+1+12+4+1+1+12 = 73 bytes in a 64-bit
            /// process. It is 69 bytes in a 32-bit one, where the IntPtr takes 4 bytes, so the size
            /// Init passes depends on the process bitness.
            /// </summary>
            public UInt16               wId;
            public IntPtr               pBalRegDataParams;

            public byte                 bInit;
            public byte                 bPowerIsOn;
            
            /// <summary>
            /// Size = 6 reserves room for three UInt16 values inline; only the first has a field
            /// name.
            /// </summary>
            [StructLayout(LayoutKind.Sequential,Size=6), CompilerGenerated, UnsafeValueType]
            public struct MicrometerPerTurnBuffer
            {
                public UInt16   FixedElementField;
            }

            public MicrometerPerTurnBuffer             wMicrometerPerTurn;

            /// <summary>
            /// Same 6-byte inline layout as MicrometerPerTurnBuffer, with three UInt16 slots of
            /// which only the first is named.
            /// </summary>
            [StructLayout(LayoutKind.Sequential,Size=6), CompilerGenerated, UnsafeValueType]
            public struct StepsPerTurnBuffer
            {
                public UInt16   FixedElementField;
            }

            public StepsPerTurnBuffer             wStepsPerTurn;
            public UInt32               dwMaxRangeX;
            public UInt32               dwMaxRangeY;
            public UInt32               dwMaxRangeZ;
            public UInt16               wRampDelayMin;
            public UInt16               wRampDelayMax;
            public UInt16               wRampSpeed;
            public byte                 bRampEnabled;
            public Int32                dwPaddingX;
            public Int32                dwPaddingY;
            public Int32                dwPaddingZ;
            public UInt32               dwDriveTimeout;

            public byte                 bPositionMode;
            public byte                 bActiveAxis;
            public Int32                dwPositionX;
            public Int32                dwPositionY;
            public Int32                dwPositionZ;
        };
    }
}
