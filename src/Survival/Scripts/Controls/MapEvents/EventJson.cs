/*
 * Serializable map event record of six single-letter fields of mixed types.
 */
using System;

namespace Survival.MapEvents
{
   [Serializable]
   public struct EventJson
   {
      public string   U;
      public bool     S;
      public long     T;
      public string[] R;
      public int[]    Q;
      public int      D;
   }
}
