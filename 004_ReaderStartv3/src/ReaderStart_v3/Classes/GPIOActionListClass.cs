using System.Collections.Generic;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
    public class GPIOActionListClass
    {
        public string Key { get; }
        public EnumGPIOActionList Value { get; }

        private GPIOActionListClass(EnumGPIOActionList gpioActionList)
        {
            Key = gpioActionList == EnumGPIOActionList.GPIOActionListNoAction
                ? Resources.NoActionList
                : $"{Resources.ActionList} {(byte)gpioActionList}";
            Value = gpioActionList;
        }

        /*
         * Generic area, do not edit unless you knoww what you are doing!
         */

        private bool Equals(GPIOActionListClass other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((GPIOActionListClass)obj);
        }

        public override int GetHashCode()
        {
            return (int)Value;
        }

        public static bool operator ==(GPIOActionListClass left, GPIOActionListClass right) => Equals(left, right);

        public static bool operator !=(GPIOActionListClass left, GPIOActionListClass right) => !Equals(left, right);

        /* 
         * End of generic area.
         */

        public static GPIOActionListClass GPIOActionListNoAction { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionListNoAction);
        public static GPIOActionListClass GPIOActionList0 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList0);
        public static GPIOActionListClass GPIOActionList1 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList1);
        public static GPIOActionListClass GPIOActionList2 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList2);
        public static GPIOActionListClass GPIOActionList3 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList3);
        public static GPIOActionListClass GPIOActionList4 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList4);
        public static GPIOActionListClass GPIOActionList5 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList5);
        public static GPIOActionListClass GPIOActionList6 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList6);
        public static GPIOActionListClass GPIOActionList7 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList7);
        public static GPIOActionListClass GPIOActionList8 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList8);
        public static GPIOActionListClass GPIOActionList9 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList9);
        public static GPIOActionListClass GPIOActionList10 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList10);
        public static GPIOActionListClass GPIOActionList11 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList11);
        public static GPIOActionListClass GPIOActionList12 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList12);
        public static GPIOActionListClass GPIOActionList13 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList13);
        public static GPIOActionListClass GPIOActionList14 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList14);
        public static GPIOActionListClass GPIOActionList15 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList15);
        public static GPIOActionListClass GPIOActionList16 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList16);
        public static GPIOActionListClass GPIOActionList17 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList17);
        public static GPIOActionListClass GPIOActionList18 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList18);
        public static GPIOActionListClass GPIOActionList19 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList19);
        public static GPIOActionListClass GPIOActionList20 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList20);
        public static GPIOActionListClass GPIOActionList21 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList21);
        public static GPIOActionListClass GPIOActionList22 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList22);
        public static GPIOActionListClass GPIOActionList23 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList23);
        public static GPIOActionListClass GPIOActionList24 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList24);
        public static GPIOActionListClass GPIOActionList25 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList25);
        public static GPIOActionListClass GPIOActionList26 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList26);
        public static GPIOActionListClass GPIOActionList27 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList27);
        public static GPIOActionListClass GPIOActionList28 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList28);
        public static GPIOActionListClass GPIOActionList29 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList29);
        public static GPIOActionListClass GPIOActionList30 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList30);
        public static GPIOActionListClass GPIOActionList31 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList31);
        public static GPIOActionListClass GPIOActionList32 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList32);
        public static GPIOActionListClass GPIOActionList33 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList33);
        public static GPIOActionListClass GPIOActionList34 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList34);
        public static GPIOActionListClass GPIOActionList35 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList35);
        public static GPIOActionListClass GPIOActionList36 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList36);
        public static GPIOActionListClass GPIOActionList37 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList37);
        public static GPIOActionListClass GPIOActionList38 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList38);
        public static GPIOActionListClass GPIOActionList39 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList39);
        public static GPIOActionListClass GPIOActionList40 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList40);
        public static GPIOActionListClass GPIOActionList41 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList41);
        public static GPIOActionListClass GPIOActionList42 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList42);
        public static GPIOActionListClass GPIOActionList43 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList43);
        public static GPIOActionListClass GPIOActionList44 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList44);
        public static GPIOActionListClass GPIOActionList45 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList45);
        public static GPIOActionListClass GPIOActionList46 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList46);
        public static GPIOActionListClass GPIOActionList47 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList47);
        public static GPIOActionListClass GPIOActionList48 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList48);
        public static GPIOActionListClass GPIOActionList49 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList49);
        public static GPIOActionListClass GPIOActionList50 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList50);
        public static GPIOActionListClass GPIOActionList51 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList51);
        public static GPIOActionListClass GPIOActionList52 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList52);
        public static GPIOActionListClass GPIOActionList53 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList53);
        public static GPIOActionListClass GPIOActionList54 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList54);
        public static GPIOActionListClass GPIOActionList55 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList55);
        public static GPIOActionListClass GPIOActionList56 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList56);
        public static GPIOActionListClass GPIOActionList57 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList57);
        public static GPIOActionListClass GPIOActionList58 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList58);
        public static GPIOActionListClass GPIOActionList59 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList59);
        public static GPIOActionListClass GPIOActionList60 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList60);
        public static GPIOActionListClass GPIOActionList61 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList61);
        public static GPIOActionListClass GPIOActionList62 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList62);
        public static GPIOActionListClass GPIOActionList63 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList63);
        public static GPIOActionListClass GPIOActionList64 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList64);
        public static GPIOActionListClass GPIOActionList65 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList65);
        public static GPIOActionListClass GPIOActionList66 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList66);
        public static GPIOActionListClass GPIOActionList67 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList67);
        public static GPIOActionListClass GPIOActionList68 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList68);
        public static GPIOActionListClass GPIOActionList69 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList69);
        public static GPIOActionListClass GPIOActionList70 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList70);
        public static GPIOActionListClass GPIOActionList71 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList71);
        public static GPIOActionListClass GPIOActionList72 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList72);
        public static GPIOActionListClass GPIOActionList73 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList73);
        public static GPIOActionListClass GPIOActionList74 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList74);
        public static GPIOActionListClass GPIOActionList75 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList75);
        public static GPIOActionListClass GPIOActionList76 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList76);
        public static GPIOActionListClass GPIOActionList77 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList77);
        public static GPIOActionListClass GPIOActionList78 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList78);
        public static GPIOActionListClass GPIOActionList79 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList79);
        public static GPIOActionListClass GPIOActionList80 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList80);
        public static GPIOActionListClass GPIOActionList81 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList81);
        public static GPIOActionListClass GPIOActionList82 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList82);
        public static GPIOActionListClass GPIOActionList83 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList83);
        public static GPIOActionListClass GPIOActionList84 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList84);
        public static GPIOActionListClass GPIOActionList85 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList85);
        public static GPIOActionListClass GPIOActionList86 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList86);
        public static GPIOActionListClass GPIOActionList87 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList87);
        public static GPIOActionListClass GPIOActionList88 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList88);
        public static GPIOActionListClass GPIOActionList89 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList89);
        public static GPIOActionListClass GPIOActionList90 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList90);
        public static GPIOActionListClass GPIOActionList91 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList91);
        public static GPIOActionListClass GPIOActionList92 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList92);
        public static GPIOActionListClass GPIOActionList93 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList93);
        public static GPIOActionListClass GPIOActionList94 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList94);
        public static GPIOActionListClass GPIOActionList95 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList95);
        public static GPIOActionListClass GPIOActionList96 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList96);
        public static GPIOActionListClass GPIOActionList97 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList97);
        public static GPIOActionListClass GPIOActionList98 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList98);
        public static GPIOActionListClass GPIOActionList99 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList99);
        public static GPIOActionListClass GPIOActionList100 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList100);
        public static GPIOActionListClass GPIOActionList101 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList101);
        public static GPIOActionListClass GPIOActionList102 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList102);
        public static GPIOActionListClass GPIOActionList103 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList103);
        public static GPIOActionListClass GPIOActionList104 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList104);
        public static GPIOActionListClass GPIOActionList105 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList105);
        public static GPIOActionListClass GPIOActionList106 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList106);
        public static GPIOActionListClass GPIOActionList107 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList107);
        public static GPIOActionListClass GPIOActionList108 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList108);
        public static GPIOActionListClass GPIOActionList109 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList109);
        public static GPIOActionListClass GPIOActionList110 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList110);
        public static GPIOActionListClass GPIOActionList111 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList111);
        public static GPIOActionListClass GPIOActionList112 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList112);
        public static GPIOActionListClass GPIOActionList113 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList113);
        public static GPIOActionListClass GPIOActionList114 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList114);
        public static GPIOActionListClass GPIOActionList115 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList115);
        public static GPIOActionListClass GPIOActionList116 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList116);
        public static GPIOActionListClass GPIOActionList117 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList117);
        public static GPIOActionListClass GPIOActionList118 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList118);
        public static GPIOActionListClass GPIOActionList119 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList119);
        public static GPIOActionListClass GPIOActionList120 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList120);
        public static GPIOActionListClass GPIOActionList121 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList121);
        public static GPIOActionListClass GPIOActionList122 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList122);
        public static GPIOActionListClass GPIOActionList123 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList123);
        public static GPIOActionListClass GPIOActionList124 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList124);
        public static GPIOActionListClass GPIOActionList125 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList125);
        public static GPIOActionListClass GPIOActionList126 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList126);
        public static GPIOActionListClass GPIOActionList127 { get; } = new GPIOActionListClass(EnumGPIOActionList.GPIOActionList127);

        public static List<GPIOActionListClass> ActionLists { get; } = new List<GPIOActionListClass>
        {
            GPIOActionList0,
            GPIOActionList1,
            GPIOActionList2,
            GPIOActionList3,
            GPIOActionList4,
            GPIOActionList5,
            GPIOActionList6,
            GPIOActionList7,
            GPIOActionList8,
            GPIOActionList9,
            GPIOActionList10,
            GPIOActionList11,
            GPIOActionList12,
            GPIOActionList13,
            GPIOActionList14,
            GPIOActionList15,
            GPIOActionList16,
            GPIOActionList17,
            GPIOActionList18,
            GPIOActionList19,
            GPIOActionList20,
            GPIOActionList21,
            GPIOActionList22,
            GPIOActionList23,
            GPIOActionList24,
            GPIOActionList25,
            GPIOActionList26,
            GPIOActionList27,
            GPIOActionList28,
            GPIOActionList29,
            GPIOActionList30,
            GPIOActionList31,
            GPIOActionList32,
            GPIOActionList33,
            GPIOActionList34,
            GPIOActionList35,
            GPIOActionList36,
            GPIOActionList37,
            GPIOActionList38,
            GPIOActionList39,
            GPIOActionList40,
            GPIOActionList41,
            GPIOActionList42,
            GPIOActionList43,
            GPIOActionList44,
            GPIOActionList45,
            GPIOActionList46,
            GPIOActionList47,
            GPIOActionList48,
            GPIOActionList49,
            GPIOActionList50,
            GPIOActionList51,
            GPIOActionList52,
            GPIOActionList53,
            GPIOActionList54,
            GPIOActionList55,
            GPIOActionList56,
            GPIOActionList57,
            GPIOActionList58,
            GPIOActionList59,
            GPIOActionList60,
            GPIOActionList61,
            GPIOActionList62,
            GPIOActionList63,
            GPIOActionList64,
            GPIOActionList65,
            GPIOActionList66,
            GPIOActionList67,
            GPIOActionList68,
            GPIOActionList69,
            GPIOActionList70,
            GPIOActionList71,
            GPIOActionList72,
            GPIOActionList73,
            GPIOActionList74,
            GPIOActionList75,
            GPIOActionList76,
            GPIOActionList77,
            GPIOActionList78,
            GPIOActionList79,
            GPIOActionList80,
            GPIOActionList81,
            GPIOActionList82,
            GPIOActionList83,
            GPIOActionList84,
            GPIOActionList85,
            GPIOActionList86,
            GPIOActionList87,
            GPIOActionList88,
            GPIOActionList89,
            GPIOActionList90,
            GPIOActionList91,
            GPIOActionList92,
            GPIOActionList93,
            GPIOActionList94,
            GPIOActionList95,
            GPIOActionList96,
            GPIOActionList97,
            GPIOActionList98,
            GPIOActionList99,
            GPIOActionList100,
            GPIOActionList101,
            GPIOActionList102,
            GPIOActionList103,
            GPIOActionList104,
            GPIOActionList105,
            GPIOActionList106,
            GPIOActionList107,
            GPIOActionList108,
            GPIOActionList109,
            GPIOActionList110,
            GPIOActionList111,
            GPIOActionList112,
            GPIOActionList113,
            GPIOActionList114,
            GPIOActionList115,
            GPIOActionList116,
            GPIOActionList117,
            GPIOActionList118,
            GPIOActionList119,
            GPIOActionList120,
            GPIOActionList121,
            GPIOActionList122,
            GPIOActionList123,
            GPIOActionList124,
            GPIOActionList125,
            GPIOActionList126,
            GPIOActionList127
        };

        public static List<GPIOActionListClass> ActionListsWithNoAction { get; } = new List<GPIOActionListClass>
        {
            GPIOActionListNoAction,
            GPIOActionList0,
            GPIOActionList1,
            GPIOActionList2,
            GPIOActionList3,
            GPIOActionList4,
            GPIOActionList5,
            GPIOActionList6,
            GPIOActionList7,
            GPIOActionList8,
            GPIOActionList9,
            GPIOActionList10,
            GPIOActionList11,
            GPIOActionList12,
            GPIOActionList13,
            GPIOActionList14,
            GPIOActionList15,
            GPIOActionList16,
            GPIOActionList17,
            GPIOActionList18,
            GPIOActionList19,
            GPIOActionList20,
            GPIOActionList21,
            GPIOActionList22,
            GPIOActionList23,
            GPIOActionList24,
            GPIOActionList25,
            GPIOActionList26,
            GPIOActionList27,
            GPIOActionList28,
            GPIOActionList29,
            GPIOActionList30,
            GPIOActionList31,
            GPIOActionList32,
            GPIOActionList33,
            GPIOActionList34,
            GPIOActionList35,
            GPIOActionList36,
            GPIOActionList37,
            GPIOActionList38,
            GPIOActionList39,
            GPIOActionList40,
            GPIOActionList41,
            GPIOActionList42,
            GPIOActionList43,
            GPIOActionList44,
            GPIOActionList45,
            GPIOActionList46,
            GPIOActionList47,
            GPIOActionList48,
            GPIOActionList49,
            GPIOActionList50,
            GPIOActionList51,
            GPIOActionList52,
            GPIOActionList53,
            GPIOActionList54,
            GPIOActionList55,
            GPIOActionList56,
            GPIOActionList57,
            GPIOActionList58,
            GPIOActionList59,
            GPIOActionList60,
            GPIOActionList61,
            GPIOActionList62,
            GPIOActionList63,
            GPIOActionList64,
            GPIOActionList65,
            GPIOActionList66,
            GPIOActionList67,
            GPIOActionList68,
            GPIOActionList69,
            GPIOActionList70,
            GPIOActionList71,
            GPIOActionList72,
            GPIOActionList73,
            GPIOActionList74,
            GPIOActionList75,
            GPIOActionList76,
            GPIOActionList77,
            GPIOActionList78,
            GPIOActionList79,
            GPIOActionList80,
            GPIOActionList81,
            GPIOActionList82,
            GPIOActionList83,
            GPIOActionList84,
            GPIOActionList85,
            GPIOActionList86,
            GPIOActionList87,
            GPIOActionList88,
            GPIOActionList89,
            GPIOActionList90,
            GPIOActionList91,
            GPIOActionList92,
            GPIOActionList93,
            GPIOActionList94,
            GPIOActionList95,
            GPIOActionList96,
            GPIOActionList97,
            GPIOActionList98,
            GPIOActionList99,
            GPIOActionList100,
            GPIOActionList101,
            GPIOActionList102,
            GPIOActionList103,
            GPIOActionList104,
            GPIOActionList105,
            GPIOActionList106,
            GPIOActionList107,
            GPIOActionList108,
            GPIOActionList109,
            GPIOActionList110,
            GPIOActionList111,
            GPIOActionList112,
            GPIOActionList113,
            GPIOActionList114,
            GPIOActionList115,
            GPIOActionList116,
            GPIOActionList117,
            GPIOActionList118,
            GPIOActionList119,
            GPIOActionList120,
            GPIOActionList121,
            GPIOActionList122,
            GPIOActionList123,
            GPIOActionList124,
            GPIOActionList125,
            GPIOActionList126,
            GPIOActionList127
        };

        public enum EnumGPIOActionList
        {
            GPIOActionList0 = 0,
            GPIOActionList1 = 1,
            GPIOActionList2 = 2,
            GPIOActionList3 = 3,
            GPIOActionList4 = 4,
            GPIOActionList5 = 5,
            GPIOActionList6 = 6,
            GPIOActionList7 = 7,
            GPIOActionList8 = 8,
            GPIOActionList9 = 9,
            GPIOActionList10 = 10,
            GPIOActionList11 = 11,
            GPIOActionList12 = 12,
            GPIOActionList13 = 13,
            GPIOActionList14 = 14,
            GPIOActionList15 = 15,
            GPIOActionList16 = 16,
            GPIOActionList17 = 17,
            GPIOActionList18 = 18,
            GPIOActionList19 = 19,
            GPIOActionList20 = 20,
            GPIOActionList21 = 21,
            GPIOActionList22 = 22,
            GPIOActionList23 = 23,
            GPIOActionList24 = 24,
            GPIOActionList25 = 25,
            GPIOActionList26 = 26,
            GPIOActionList27 = 27,
            GPIOActionList28 = 28,
            GPIOActionList29 = 29,
            GPIOActionList30 = 30,
            GPIOActionList31 = 31,
            GPIOActionList32 = 32,
            GPIOActionList33 = 33,
            GPIOActionList34 = 34,
            GPIOActionList35 = 35,
            GPIOActionList36 = 36,
            GPIOActionList37 = 37,
            GPIOActionList38 = 38,
            GPIOActionList39 = 39,
            GPIOActionList40 = 40,
            GPIOActionList41 = 41,
            GPIOActionList42 = 42,
            GPIOActionList43 = 43,
            GPIOActionList44 = 44,
            GPIOActionList45 = 45,
            GPIOActionList46 = 46,
            GPIOActionList47 = 47,
            GPIOActionList48 = 48,
            GPIOActionList49 = 49,
            GPIOActionList50 = 50,
            GPIOActionList51 = 51,
            GPIOActionList52 = 52,
            GPIOActionList53 = 53,
            GPIOActionList54 = 54,
            GPIOActionList55 = 55,
            GPIOActionList56 = 56,
            GPIOActionList57 = 57,
            GPIOActionList58 = 58,
            GPIOActionList59 = 59,
            GPIOActionList60 = 60,
            GPIOActionList61 = 61,
            GPIOActionList62 = 62,
            GPIOActionList63 = 63,
            GPIOActionList64 = 64,
            GPIOActionList65 = 65,
            GPIOActionList66 = 66,
            GPIOActionList67 = 67,
            GPIOActionList68 = 68,
            GPIOActionList69 = 69,
            GPIOActionList70 = 70,
            GPIOActionList71 = 71,
            GPIOActionList72 = 72,
            GPIOActionList73 = 73,
            GPIOActionList74 = 74,
            GPIOActionList75 = 75,
            GPIOActionList76 = 76,
            GPIOActionList77 = 77,
            GPIOActionList78 = 78,
            GPIOActionList79 = 79,
            GPIOActionList80 = 80,
            GPIOActionList81 = 81,
            GPIOActionList82 = 82,
            GPIOActionList83 = 83,
            GPIOActionList84 = 84,
            GPIOActionList85 = 85,
            GPIOActionList86 = 86,
            GPIOActionList87 = 87,
            GPIOActionList88 = 88,
            GPIOActionList89 = 89,
            GPIOActionList90 = 90,
            GPIOActionList91 = 91,
            GPIOActionList92 = 92,
            GPIOActionList93 = 93,
            GPIOActionList94 = 94,
            GPIOActionList95 = 95,
            GPIOActionList96 = 96,
            GPIOActionList97 = 97,
            GPIOActionList98 = 98,
            GPIOActionList99 = 99,
            GPIOActionList100 = 100,
            GPIOActionList101 = 101,
            GPIOActionList102 = 102,
            GPIOActionList103 = 103,
            GPIOActionList104 = 104,
            GPIOActionList105 = 105,
            GPIOActionList106 = 106,
            GPIOActionList107 = 107,
            GPIOActionList108 = 108,
            GPIOActionList109 = 109,
            GPIOActionList110 = 110,
            GPIOActionList111 = 111,
            GPIOActionList112 = 112,
            GPIOActionList113 = 113,
            GPIOActionList114 = 114,
            GPIOActionList115 = 115,
            GPIOActionList116 = 116,
            GPIOActionList117 = 117,
            GPIOActionList118 = 118,
            GPIOActionList119 = 119,
            GPIOActionList120 = 120,
            GPIOActionList121 = 121,
            GPIOActionList122 = 122,
            GPIOActionList123 = 123,
            GPIOActionList124 = 124,
            GPIOActionList125 = 125,
            GPIOActionList126 = 126,
            GPIOActionList127 = 127,
            GPIOActionListNoAction = 128
        }
    }
}
