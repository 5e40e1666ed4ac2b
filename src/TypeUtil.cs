using System;
using System.Runtime.CompilerServices;
using DaldeDor.Common.Models;
using DaldeDor.UI.Descriptors.Dynamic;



namespace DaldeDor.UI
{
    public partial class TypeUtil : ITypeUtil
    {
        /*
         메세지 기본 구성 
         - StartCode 
         - DateTime
         - PacketSize
         - TopicID
         - SendEquip
         - ReceiveEquip
         - SendSW
         
         */
        public int GetSendSW(dynamic sample)
        {
            return (int)sample.SendSW;
        }
    }
}
