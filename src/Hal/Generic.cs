using System;
using System.Runtime.InteropServices;

namespace BraviNor.Hal
{
    /// <summary>
    /// Base for all reader hardware abstraction layers (HAL). Each subclass pins its own
    /// DataParams array into m_pDataParamsInt, and every call passes that pinned address to
    /// native code.
    /// </summary>
    public abstract class Generic
    {
        #region DLLIMPORTS
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SetConfig(IntPtr pDataParams, ushort wConfig, ushort wValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_GetConfig(IntPtr pDataParams, ushort wConfig, ref ushort pValue);
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Just needed to pin the data struct...
        /// </summary>
        protected GCHandle m_pDataParamsInt;

        /// <summary>
        /// Pointer to the HAL's data structure. Throws if the subclass has not allocated the
        /// pinned handle yet.
        /// </summary>
        public IntPtr m_pDataParams
        {
            get { return m_pDataParamsInt.AddrOfPinnedObject(); }
        }
        #endregion

        #region Wrapper Functions
        /// <summary>
        /// Sets a configuration value of the reader. The native value is 16 bits wide, so
        /// larger values wrap.
        /// </summary>
        /// <param name="wConfig">configuration option</param>
        /// <param name="wValue">value to set</param>
        /// <returns>status information</returns>
        public Status_t SetConfig(Config wConfig, int wValue)
        {
            return (Status_t)phhalHw_SetConfig(m_pDataParams, (ushort)wConfig, (ushort)wValue);
        }

        /// <summary>
        /// Reads a configuration value of the reader.
        /// </summary>
        /// <param name="wConfig">configuration option</param>
        /// <param name="pValue">the value read</param>
        /// <returns>status information</returns>
        public Status_t GetConfig(Config wConfig, out int pValue)
        {
            ushort wValue = 0;
            Status_t status = (Status_t)phhalHw_GetConfig(m_pDataParams, (ushort)wConfig, ref wValue);
            pValue = wValue;
            return status;
        }
        #endregion
    }
}
