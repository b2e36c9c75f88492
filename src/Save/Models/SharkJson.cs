/*
 * Serializable save record holding only a bite counter.
 */
using System;

namespace Save.Models
{
    [Serializable]
    public class SharkJson
    {
        public int BitesCount;
    }
}
