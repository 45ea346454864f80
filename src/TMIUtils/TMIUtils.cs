using System;
using System.Runtime.InteropServices;

namespace BraviNor
{
    /// <summary>
    /// Transaction MAC input (TMI) collection utility. The application layers that keep a
    /// transaction MAC (alMfdfLight, alMfdfEVx, alMfpEVx, alMifarePrimeNtag) take one in Init.
    /// </summary>
    public class TMIUtils
    {
        #region PROPERTIES
        /// <summary>
        /// Just needed to pin the data struct...
        /// </summary>
        protected GCHandle m_pDataParamsInt;

        /// <summary>
        /// Pointer to the TMI utility's data structure.
        /// </summary>
        public IntPtr m_pDataParams
        {
            get { return m_pDataParamsInt.AddrOfPinnedObject(); }
        }
        #endregion
    }
}
