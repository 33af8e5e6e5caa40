/*
 * Holds an int as the number plus a random offset, and toInt subtracts the offset back. Each
 * operator unwraps both operands, computes with plain ints and wraps the result with a fresh
 * offset. The implicit conversions let it mix freely with int.
 */
using System;

public struct SafeInt
{
   private int offset;
   private int value;

   public SafeInt(int value=0)
   {
      Random random = new Random();

      // Next excludes its upper bound, so the offset is -1000..1000; 5 with offset 300 is stored
      // as 305, and toInt returns 5.
      offset = random.Next(-1000, 1001);

      this.value = value + offset;
   }

   public int toInt()
   {      
      return value - offset;   
   }

   public void Dispose()
   {      
      // With both fields zero, toInt returns 0 afterwards, as it does for default(SafeInt).
      offset = 0;
      value = 0;
   }

   public override string ToString()
   {
      return toInt().ToString();
   }

   /*
    * OPERATORS
    */

   public static SafeInt operator + (SafeInt f1, SafeInt f2)
   {
      return new SafeInt(f1.toInt() + f2.toInt());
   }

   public static SafeInt operator - (SafeInt f1, SafeInt f2)
   {
      return new SafeInt(f1.toInt() - f2.toInt());
   }

   public static SafeInt operator / (SafeInt f1, SafeInt f2)
   {
      return new SafeInt(f1.toInt() / f2.toInt());
   }

   public static SafeInt operator * (SafeInt f1, SafeInt f2)
   {
      return new SafeInt(f1.toInt() * f2.toInt());
   }

   public static SafeInt operator % (SafeInt f1, SafeInt f2)
   {
      return new SafeInt(f1.toInt() % f2.toInt());
   }

   public static SafeInt operator ++(SafeInt f1)
   {
      return new SafeInt( f1.toInt() + 1 );
   }

   public static SafeInt operator --(SafeInt f1)
   {
      return new SafeInt(f1.toInt() - 1);
   }

   public static implicit operator int(SafeInt i)
   {
      return i.toInt();
   }

   public static implicit operator SafeInt(int i)
   {
      return new SafeInt(i);
   }
}
