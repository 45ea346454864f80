/*
 * Key-type and UID-personalisation codes; UIDF3 0x60 equals UIDF1 | UIDF2.
 */
namespace BraviNor.alMfc {
    public enum KeyType : byte { A = 0x0A, B = 0x0B };
    public enum PersonalizeUID : byte { UIDF0 = 0x00, UIDF1 = 0x40, UIDF2 = 0x20, UIDF3 = 0x60 };
}
