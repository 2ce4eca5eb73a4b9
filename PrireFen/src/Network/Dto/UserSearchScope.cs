/*
 * Bit flags for where a user search looks, combinable, e.g. Phone | CardTrack = 5.
 */
using System;
using System.Runtime.Serialization;

namespace PrireFen.Network.Dto
{
    [DataContract(Name = "userSearchScope")]
    [Flags]
    internal enum UserSearchScope
    {
        Phone = 0x00000001,
        CardNumber = 0x00000002,
        CardTrack = 0x00000004
    }
}
