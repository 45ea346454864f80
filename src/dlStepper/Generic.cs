/*
 * Abstract base for all the stepper drivers. It binds the device-independent native calls for
 * moving, positioning, reading and writing configuration and initialising, and sends each one the
 * pointer from the abstract m_pDataParams property. The same method therefore works for whichever
 * derived class supplies its pinned parameter struct. Every result is the native UInt16 status
 * cast to Status_t.
 */
namespace BraviNor.dlStepper
{
    using System;
    using System.Runtime.InteropServices;
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public abstract class Generic
    {
        // Defines
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_SetConfig                       (IntPtr pDataParams, UInt16 wConfig, UInt16 wValue);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_SetConfig32                     (IntPtr pDataParams, UInt16 wConfig, UInt32 dwValue);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_GetConfig                       (IntPtr pDataParams, UInt16 wConfig, ref UInt16 pValue);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_GetConfig32                     (IntPtr pDataParams, UInt16 wConfig, ref UInt32 pValue);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_MoveSteps                       (IntPtr pDataParams, UInt16 wSpeed, byte bDirection, UInt32 wSteps, byte bBlocking);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_MoveDistance                    (IntPtr pDataParams, UInt16 wSpeed, byte bDirection, UInt32 wDistance, byte bBlocking);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_GoToPosition                    (IntPtr pDataParams, UInt16 wSpeed, UInt32 wPosition, byte bBlocking);
        [DllImport("ObsariaRdLib.dll")]  private static extern UInt16 phdlStepper_Initialize                      (IntPtr pDataParams);

        // Abstract member
        public abstract IntPtr m_pDataParams { get; }

        // Function definitions
        public Status_t    MoveSteps                   (UInt16 wSpeed, byte bDirection, UInt32 wSteps, byte bBlocking)    { return (Status_t)phdlStepper_MoveSteps                   (m_pDataParams, wSpeed, bDirection, wSteps, bBlocking); }
        /// <summary>
        /// The step count and distance are UInt32 and the direction is a separate byte, so the
        /// magnitude is never signed.
        /// </summary>
        public Status_t    MoveDistance                (UInt16 wSpeed, byte bDirection, UInt32 wDistance, byte bBlocking) { return (Status_t)phdlStepper_MoveDistance                (m_pDataParams, wSpeed, bDirection, wDistance, bBlocking); }
        /// <summary>
        /// Takes an absolute UInt32 target and no direction byte.
        /// </summary>
        public Status_t    GoToPosition                (UInt16 wSpeed, UInt32 wPosition, byte bBlocking)                  { return (Status_t)phdlStepper_GoToPosition                (m_pDataParams, wSpeed, wPosition, bBlocking); }
        /// <summary>
        /// SetConfig carries 16-bit values and SetConfig32 carries 32-bit ones. The derived classes
        /// list the matching codes in their Config and Config32 enums.
        /// </summary>
        public Status_t    SetConfig                   (UInt16 wConfig, UInt16 wValue)                                    { return (Status_t)phdlStepper_SetConfig                   (m_pDataParams, wConfig, wValue); }
        public Status_t    SetConfig32                 (UInt16 wConfig, UInt32 dwValue)                                   { return (Status_t)phdlStepper_SetConfig32                 (m_pDataParams, wConfig, dwValue); }
        /// <summary>
        /// pValue is set to 0 first because an out parameter must be assigned before it can be
        /// passed on by ref. If the native call does not write it, the caller reads 0.
        /// </summary>
        public Status_t    GetConfig                   (UInt16 wConfig, out UInt16 pValue)                                { pValue = 0; return (Status_t)phdlStepper_GetConfig       (m_pDataParams, wConfig, ref pValue); }
        public Status_t    GetConfig32                 (UInt16 wConfig, out UInt32 pValue)                                { pValue = 0; return (Status_t)phdlStepper_GetConfig32     (m_pDataParams, wConfig, ref pValue); }
        public Status_t    Initialize                  ()                                                                 { return (Status_t)phdlStepper_Initialize                  (m_pDataParams); }
    }
}
