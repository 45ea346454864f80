using System;


namespace BraviNor.palI14443p4a
{
    /// <summary>
    /// ISO 14443-4A activation on top of the protocol layer; ActivateCard takes the same FSDI, CID,
    /// DRI and DSI arguments as Rats followed by Pps.
    /// </summary>
    public interface IPalI14443p4a
    {
        /* Send RATS request and update protocol parameters */
        Status_t Rats(Byte bFsdi, Byte bCid, out Byte[] pAts);

        /* Perform protocol parameter selection PPS and update PAL layer */
        Status_t Pps(Byte bDri, Byte bDsi);

        /* To activate card connected at logical index */
        Status_t ActivateCard(Byte bFsdi, Byte bCid, Byte bDri, Byte bDsi, out Byte[] pAts);

        /* Retrieve protocol Parameters as used by PICC */
        Status_t GetProtocolParams(out Byte pCidEnabled, out Byte pCid, out Byte pNadSupported, out Byte pFwi, out Byte pFsdi, out Byte pFsci);
    }
}
