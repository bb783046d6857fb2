/*
 * Tags an ID string with which of three identifier kinds it holds.
 */
using System;
using UnityEngine;

namespace SRPG
{
    [Serializable]
    public struct TargetID
    {
        public IDType Type;
        public string ID;
        public enum IDType
        {
            ObjectID,
            UnitID,
            ActorID
        }
    }
}
