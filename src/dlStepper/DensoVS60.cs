/*
 * Wraps the native stepper-driver calls for this arm-type device behind the shared Generic
 * interface. The constructor pins a one-element DataParams_t array. Init fills that element
 * through the native init call. Every Cmd_ wrapper and every inherited Generic method then passes
 * the pinned address from m_pDataParams, so all calls act on the state Init stored. Spline paths
 * are chosen by a byte index, and that index is passed to the add-point, execute, inverse-execute
 * and clear calls. The nested structs mirror the native memory layout byte for byte, so their
 * field order and types must stay in step with it.
 */
namespace BraviNor.dlStepper
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class DensoVS60 : Generic
    {   
        // Defines
        private const UInt16        MAX_IP_LENGTH                               = 16;
        /// <summary>
        /// Gives 10*4 = 40 device slots. DevicesArrayBuffer reserves 40*8 = 320 bytes for them, one
        /// UInt64 per slot.
        /// </summary>
        private const UInt16        IO_DEVICE_MAX_NUMBER                        = 10*4;

        /// <summary>
        /// Unlike the command imports, which receive the raw pinned address, Init receives the
        /// struct by reference plus its size. DataParams_t holds only blittable fields, so the
        /// marshaller passes a pointer to the array element itself rather than a copy. That is the
        /// same storage m_pDataParams later exposes.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Init                (ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams);

        // These DLL-functions handle the Denso RC8-remotes spline execute function related commands
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Cmd_GoDownUntilContact     (IntPtr pDataParams, Int32 dwMinZPoint, UInt16 dwRobotSpeed);
        /// <summary>
        /// Blocking and other flags travel as single bytes and are passed through unchanged, so
        /// what a given value means is decided on the native side.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Cmd_SplineExecuteMove      (IntPtr pDataParams, byte bPathIndex, byte bBlocking);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Cmd_SplineClearPath        (IntPtr pDataParams, byte bPathIndex);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Cmd_SplineExecuteMoveInverse (IntPtr pDataParams, byte bPathIndex, byte bBlocking);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Cmd_SplineAddPathPoint       (IntPtr pDataParams, byte bPathIndex, Int32 dwPositionX, Int32 dwPositionY, Int32 dwPositionZ);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Cmd_WaitUntilMoveFinished    (IntPtr pDataParams);

        // These DLL-functions are used to prepare the Denso RC8-remote
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Cmd_SetPort                  (IntPtr pDataParams, byte[] PortName);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Cmd_SetToolDef               (IntPtr pDataParams, double x, double y, double z, double rx, double ry, double rz, UInt16 wtoolNumber);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Cmd_PickupCard               (IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_DensoVS60_Cmd_DropCard                 (IntPtr pDataParams);

        // Dynamic DataParams storage
        private DataParams_t[]      m_DataParamsInt;
        /// <summary>
        /// Keeps the array pinned between calls, which the native side needs because each command
        /// receives only this address. It is freed in the finalizer, after which m_pDataParams no
        /// longer points at valid storage.
        /// </summary>
        private GCHandle            m_pDataParamsInt;

        // Public exported functions calling corrisponding native API function
        // For Statuscodes refer to the Denso RC8-Documentation
        public Status_t    Init                      ()                                                 { return (Status_t)phdlStepper_DensoVS60_Init                   (ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t))); }

        // Wrapper functions for Denso RC8-Remote spline execute commands
        public Status_t    Cmd_GoDownUntilContact    (Int32 dwMinZPoint, UInt16 dwRobotSpeed)           { return (Status_t)phdlStepper_DensoVS60_Cmd_GoDownUntilContact (m_pDataParams, dwMinZPoint, dwRobotSpeed); }
        /// <summary>
        /// Each wrapper forwards its arguments unchanged with m_pDataParams in front and casts the
        /// native UInt16 result to Status_t. None of them checks state, so a call made before Init
        /// hands native code the all-default struct.
        /// </summary>
        public Status_t    Cmd_SplineExecuteMove     (byte bPathIndex, byte bBlocking)                  { return (Status_t)phdlStepper_DensoVS60_Cmd_SplineExecuteMove  (m_pDataParams, bPathIndex, bBlocking); }
        public Status_t    Cmd_SplineClearPath       (byte bPathIndex)                                  { return (Status_t)phdlStepper_DensoVS60_Cmd_SplineClearPath    (m_pDataParams, bPathIndex); }
        public Status_t    Cmd_SplineExecuteMoveInverse(byte bPathIndex, byte bBlocking)                { return (Status_t)phdlStepper_DensoVS60_Cmd_SplineExecuteMoveInverse    (m_pDataParams, bPathIndex, bBlocking); }
        /// <summary>
        /// Path coordinates are Int32, matching the Int32 position fields of
        /// DataParams_t_XY_coord_t.
        /// </summary>
        public Status_t    Cmd_SplineAddPathPoint    (byte bPathIndex, Int32 dwPositionX, Int32 dwPositionY, Int32 dwPositionZ)                  { return (Status_t)phdlStepper_DensoVS60_Cmd_SplineAddPathPoint (m_pDataParams, bPathIndex, dwPositionX, dwPositionY, dwPositionZ); }
        public Status_t    Cmd_WaitUntilMoveFinished ()                                                 { return (Status_t)phdlStepper_DensoVS60_Cmd_WaitUntilMoveFinished (m_pDataParams); }

        // Wrapper functions for needed Denso RC8 header/setup commands: Porting, Tooldefinitions and Picking/Dropping
        public Status_t    Cmd_SetPort               (string PortName)  
        {   
            // Allocates one extra byte for the terminator: "COM3" (4 chars) becomes the 5 bytes
            // 'C','O','M','3',0. The per-char cast keeps only the low 8 bits, so characters above
            // U+00FF lose their high byte. A null PortName throws NullReferenceException here,
            // before any native call.
            byte[] arry = new byte[PortName.Length + 1];
				    GCHandle pinnedArray;

            // Convert to ASCII without native C translation char
            for (int i = 0; i<PortName.Length; i++) arry[i] = (byte)PortName[i];
            // Append NT byte
            arry[PortName.Length] = 0;
				    pinnedArray = GCHandle.Alloc (arry, GCHandleType.Pinned);
      
            // The array is marshalled only for the duration of this call, and the native side
            // finds its end by the trailing zero.
            return (Status_t)phdlStepper_DensoVS60_Cmd_SetPort               (m_pDataParams, arry); 
        }

        /// <summary>
        /// Passes six doubles and the tool number straight through, with no range check on this
        /// side.
        /// </summary>
        public Status_t    Cmd_SetToolDef            (double x, double y, double z, double rx, double ry, double rz, UInt16 wtoolNumber)                {   return (Status_t)phdlStepper_DensoVS60_Cmd_SetToolDef           (m_pDataParams, x, y, z, rx, ry, rz, wtoolNumber); }
        public Status_t    Cmd_PickupCard            ()                                                 { return (Status_t)phdlStepper_DensoVS60_Cmd_PickupCard         (m_pDataParams); }
        public Status_t    Cmd_DropCard              ()                                                 { return (Status_t)phdlStepper_DensoVS60_Cmd_DropCard           (m_pDataParams); }


        /// <summary>
        /// Values jump from 9 (J2) to 16 (J3), so they are not a dense 1..n range. An axis code
        /// cannot be computed from a joint index by adding an offset.
        /// </summary>
        public enum ActiveAxis : ushort
        { 
            // Universal applicable axis
            X                  = 1,
            Y                  = 2,
            Z                  = 3,
            // Denso specific axis
            RX                 = 4,
            RY                 = 5,
            RZ                 = 6,
            FIG                = 7,
            J1                 = 8,
            J2                 = 9,
            J3                 = 16,
            J4                 = 17,
            J5                 = 18,
            J6                 = 19,
            J7                 = 20,
            J8                 = 21,
        } ;  
        /// <summary>
        /// Backed by ushort, so a member casts directly to the UInt16 wConfig of SetConfig and
        /// GetConfig. The codes run 57344 to 57348 and then 57364 to 57367.
        /// </summary>
        public enum Config : ushort
        { 
            POSITION_MODE          = 57344,
            ACTIVE_AXIS            = 57345,
            ACTIVATE_LASER         = 57346,
            ACTIVATE_PUMP          = 57347,
            CHECK_HEAD_SENSOR      = 57348,
            ACTIVE_ROTATION        = 57364,
            ROBOT_SPEED            = 57365,
            ROBOT_ACCELERATION     = 57366,
            CORRECT_COLLECT        = 57367,
        }; 
        /// <summary>
        /// POSITION_* codes run 57349 to 57363 and OFFSET_* codes run 57364 to 57378. The values
        /// 57364 to 57367 also occur in Config, and those go through the 16-bit native functions
        /// while these go through the 32-bit ones.
        /// </summary>
        public enum Config32 : ushort
        {
            // x,y,z, are Obsaria internal default config
            POSITION_X             = 57349,
            POSITION_Y             = 57350,
            POSITION_Z             = 57351,

            // Denso specific configs
            POSITION_RX            = 57352,
            POSITION_RY            = 57353,
            POSITION_RZ            = 57354,
            POSITION_FIG           = 57355,
            POSITION_J1            = 57356,
            POSITION_J2            = 57357,
            POSITION_J3            = 57358,
            POSITION_J4            = 57359,
            POSITION_J5            = 57360,
            POSITION_J6            = 57361,
            POSITION_J7            = 57362,
            POSITION_J8            = 57363,

            OFFSET_X             = 57364,
            OFFSET_Y             = 57365,
            OFFSET_Z             = 57366,

            // Denso specific configs
            OFFSET_RX            = 57367,
            OFFSET_RY            = 57368,
            OFFSET_RZ            = 57369,
            OFFSET_FIG           = 57370,
            OFFSET_J1            = 57371,
            OFFSET_J2            = 57372,
            OFFSET_J3            = 57373,
            OFFSET_J4            = 57374,
            OFFSET_J5            = 57375,
            OFFSET_J6            = 57376,
            OFFSET_J7            = 57377,
            OFFSET_J8            = 57378,
        };
        /// <summary>
        /// Backed by int, so passing a mode as the UInt16 wValue of SetConfig needs an explicit
        /// cast. All values from 1 to 8 fit.
        /// </summary>
        public enum PositionMode : int 
        { 
            SET_CURRENT_AS_ZERO    = 1,
            SET_CLEAR_ZERO_OFFSET      = 2,
            REMOTE                 = 3,
            LOCAL                  = 4,
            COLLECT                = 5,
            START                  = 6,
            START_NONBLOCKING      = 7,
            HALT_MOVE              = 8,
        }; 
   
        // Structs
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// Pack = 1 removes all padding, so each field sits directly after the previous one.
            /// Changing a type or the order shifts every later offset and the size that Init
            /// passes.
            /// </summary>
            public UInt16               wId;
            public byte                 bInit;
            public UInt16               wStepsWayRatio;
            public byte                 bPositionMode;          // The current position mode
            public byte                 bPositionModeCorrect;
            public byte                 bActiveAxis;
            public byte                 bActiveAxisType;
            public byte                 bArmTaken;
            public byte                 bActiveRotation;
            public UInt16               wRobotSpeed;
            public byte                 bRobotAcceeration;

            /// <summary>
            /// Size = MAX_IP_LENGTH makes this one-byte struct occupy 16 bytes, forming an inline
            /// fixed buffer. Only the first byte has a field name, so the other 15 are reached by
            /// address.
            /// </summary>
            [StructLayout(LayoutKind.Sequential,Size=MAX_IP_LENGTH), CompilerGenerated, UnsafeValueType]
            public struct PortNameBuffer
            {
                public byte FixedElementField;
            }

            public PortNameBuffer             pPortName;

            // Native pointers, set by phdlStepper_DensoVS60_Init()
            public IntPtr               pEngine;
            public IntPtr               pController;
            public IntPtr               pWorkspaces;
            public IntPtr               pWorkspace;
            public IntPtr               pArm;

            /// <summary>
            /// Size = 40*8 = 320 bytes gives room for 40 UInt64 entries inline. As with
            /// PortNameBuffer, only the first element is named.
            /// </summary>
            [StructLayout(LayoutKind.Sequential,Size=IO_DEVICE_MAX_NUMBER*8), CompilerGenerated, UnsafeValueType]
            public struct DevicesArrayBuffer
            {
                public UInt64 FixedElementField;
            }

            public DevicesArrayBuffer             pDevicesArray;

            // Target positions
            public DataParams_t_XY_coord_t       structTargetXy;
            public DataParams_t_Joint_coord_t       structTargetJoint;
        };

        /// <summary>
        /// Six Int32 pose values and an Int16 figure (26 bytes) are followed by a 56-byte block of
        /// double offsets, 82 bytes in all with Pack = 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t_XY_coord_t
        {
            public Int32 dwPositionX;
            public Int32 dwPositionY;
            public Int32 dwPositionZ;
            public Int32 dwPositionRx;
            public Int32 dwPositionRy;
            public Int32 dwPositionRz;
            public Int16 wFigure;

            public DataParams_t_Offset_XY_coord_t offsetCoords;
        }

        /// <summary>
        /// Seven doubles, 56 bytes. Here wFigure is a Double, unlike the Int16 wFigure of the
        /// enclosing struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t_Offset_XY_coord_t
        {
            public Double dwPositionX;
            public Double dwPositionY;
            public Double dwPositionZ;
            public Double dwPositionRx;
            public Double dwPositionRy;
            public Double dwPositionRz;
            public Double wFigure;
        }

        /// <summary>
        /// Eight Int32 joint values (32 bytes) plus 64 bytes of double offsets, 96 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t_Joint_coord_t
        {
            public Int32 dwPositionJ1;
            public Int32 dwPositionJ2;
            public Int32 dwPositionJ3;
            public Int32 dwPositionJ4;
            public Int32 dwPositionJ5;
            public Int32 dwPositionJ6;
            public Int32 dwPositionJ7;
            public Int32 dwPositionJ8;

            public DataParams_t_Offset_Joint_coord_t offsetCoords;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t_Offset_Joint_coord_t
        {
            public Double dwPositionJ1;
            public Double dwPositionJ2;
            public Double dwPositionJ3;
            public Double dwPositionJ4;
            public Double dwPositionJ5;
            public Double dwPositionJ6;
            public Double dwPositionJ7;
            public Double dwPositionJ8;
        }

        // Public Data
        public DataParams_t    DataParams
        {
            // Returns a copy, because DataParams_t is a value type. Editing a field of the
            // returned value changes nothing that native code sees; modify a copy and assign it
            // back through the setter.
            get
            {
                return m_DataParamsInt[0];
            }
            set
            {
                // Overwrites the pinned element in place, so the address native code holds stays
                // valid and sees the new contents at once.
                m_DataParamsInt[0] = value;
            }
        }


        // Abstract overrides (from abstract base class)
        public override IntPtr          m_pDataParams           { get{ return m_pDataParamsInt.AddrOfPinnedObject(); } }

        // Constructor
        public DensoVS60()
        {
            // Uses a one-element array because GCHandle can pin an array of blittable structs,
            // giving element 0 an address the garbage collector will not move.
            m_DataParamsInt = new DataParams_t[1];
            // Stays pinned for the object's whole lifetime. AddrOfPinnedObject then yields element
            // 0's address for m_pDataParams.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~DensoVS60()
        {
            // The IsAllocated check skips Free for a handle that was never allocated, for example
            // when the constructor threw before Alloc.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
    }
}
