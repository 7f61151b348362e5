/*
 * A serializable exception that carries only the default message.
 */
using System;

namespace LanvaVan.Renteria {
   [Serializable]
   public class NoDataAvailableException : System.Exception {
      public NoDataAvailableException() : base() {
      }
   }
}
