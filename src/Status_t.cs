using System;

namespace BraviNor
{
    /// <summary>
    /// The native 16-bit status: the higher byte is the Error_CompCode of the component that
    /// answered, the lower byte the error code (Error_Gen, Error_Comm, Error_Param or the
    /// component's own Error enum). A new Status_t is success (0).
    /// </summary>
    public class Status_t
    {
        private readonly ushort m_wStatus;

        public Status_t()
        {
            m_wStatus = 0;
        }

        public Status_t(ushort wStatus)
        {
            m_wStatus = wStatus;
        }

        public Status_t(Error_CompCode eComp, Error_Param eError)
            : this(eComp, (byte)eError)
        {
        }

        public Status_t(Error_CompCode eComp, Error_Comm eError)
            : this(eComp, (byte)eError)
        {
        }

        /// <summary>
        /// For the components' own Error enums (Hal.Sam.Error, Hal.SamAV3.Error ...).
        /// </summary>
        public Status_t(Error_CompCode eComp, Enum eError)
            : this(eComp, Convert.ToByte(eError))
        {
        }

        private Status_t(Error_CompCode eComp, byte bError)
        {
            m_wStatus = (ushort)(((byte)eComp << 8) | bError);
        }

        public static implicit operator Status_t(ushort wStatus)
        {
            return new Status_t(wStatus);
        }

        public static implicit operator ushort(Status_t oStatus)
        {
            return oStatus.m_wStatus;
        }

        /// <summary>
        /// The error code (lower byte), whatever enum it belongs to.
        /// </summary>
        public Error_Gen Error
        {
            get { return (Error_Gen)(m_wStatus & 0xFF); }
        }

        public bool Equals(Status_t oStatus)
        {
            return !ReferenceEquals(oStatus, null) && m_wStatus == oStatus.m_wStatus;
        }

        /// <summary>
        /// Compares the error code (lower byte) with the value of an error enum.
        /// </summary>
        public bool Equals(Enum eError)
        {
            return eError != null && (m_wStatus & 0xFF) == Convert.ToInt32(eError);
        }

        public override bool Equals(object obj)
        {
            if (obj is Status_t) return Equals((Status_t)obj);
            if (obj is Enum) return Equals((Enum)obj);
            return false;
        }

        public override int GetHashCode()
        {
            return m_wStatus;
        }

        public static bool operator ==(Status_t a, Status_t b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Status_t a, Status_t b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Names the component and the error, e.g. "HAL: INVALID_PARAMETER (0x0221)".
        /// </summary>
        public override string ToString()
        {
            byte bComp = (byte)(m_wStatus >> 8);
            string strComp = Enum.IsDefined(typeof(Error_CompCode), bComp) ? ((Error_CompCode)bComp).ToString() : string.Format("0x{0:X2}", bComp);
            byte bError = (byte)(m_wStatus & 0xFF);
            string strError;
            if (Enum.IsDefined(typeof(Error_Gen), bError)) strError = ((Error_Gen)bError).ToString();
            else if (Enum.IsDefined(typeof(Error_Param), bError)) strError = ((Error_Param)bError).ToString();
            else if (Enum.IsDefined(typeof(Error_Comm), bError)) strError = ((Error_Comm)bError).ToString();
            else strError = string.Format("0x{0:X2}", bError);
            return string.Format("{0}: {1} (0x{2:X4})", strComp, strError, m_wStatus);
        }
    }
}
