using System;
using System.Runtime.InteropServices;

namespace BraviNor.alMfdf
{
    /// <summary>
    /// Base for all MIFARE DESFire application layers. Each subclass pins its own DataParams array into
    /// m_pDataParamsInt, and every call passes that pinned address to native code.
    /// </summary>
    public abstract class Generic
    {
        #region PROPERTIES
        /// <summary>
        /// Just needed to pin the data struct...
        /// </summary>
        protected GCHandle m_pDataParamsInt;

        /// <summary>
        /// Pointer to the component's data structure. Throws if the subclass has not allocated
        /// the pinned handle yet.
        /// </summary>
        public IntPtr m_pDataParams
        {
            get { return m_pDataParamsInt.AddrOfPinnedObject(); }
        }
        #endregion
    }
}
