using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Elderen.Extensions
{
   /// <summary>
   /// Only the decrypted text leaves this method, as an ordinary managed string.
   /// </summary>
   public static class SecureStringExtensions
   {
      /// <summary>
      /// Turns this SecureString into a regular String.
      /// </summary>
      /// <returns>A String representation of the SecureString.</returns>
      public static String ToUnsecureString( this SecureString ss )
      {
         if( ss == null )
         {
            throw new ArgumentNullException( "ss" );
         }
         String Result;
         IntPtr Ptr = IntPtr.Zero;

         try
         {
            Ptr = Marshal.SecureStringToBSTR( ss );
            Result = Marshal.PtrToStringBSTR( Ptr );
         }
         finally
         {
            // Runs even when reading the BSTR back throws, wiping the unmanaged plain-text copy
            // before freeing it.
            Marshal.ZeroFreeBSTR( Ptr );
         }
         return Result;
      }
   }
}
